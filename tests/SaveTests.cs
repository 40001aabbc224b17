/*
 * Round-trips one player's save through SaveManager. InitSaveFile returns true when it sets up a
 * save for the current user and false when the current save already fits. CloudSave writes the
 * save and then calls back, and setting currentSave to null forces the next InitSaveFile to load
 * it again. The components created first supply the session, auth mode, app and cards that
 * SaveManager reads.
 */
using Game;
using Saves;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void SaveFileRoundTripPerPlayer()
    {
        var session = new GameObject("session").AddComponent<Session>();
        new GameObject("firebase").AddComponent<FirebaseHelper>().mode = AuthMode.Soroban;
        new GameObject("app").AddComponent<AppManager>();
        var cards = new GameObject("cards").AddComponent<CardsManager>();
        session.Token = "token";
        session.Login = "ann@example.com";
        session.UserName = "Ann";

        Assert.True(SaveManager.InitSaveFile());
        // A second call for the same user finds the save already current.
        Assert.False(SaveManager.InitSaveFile());
        var save = SaveManager.currentSave;
        save.lastWorldIndex = 2;
        save.GetLevel(1).collectItems["bead1"] = true;
        save.GetLevel(1).playerPos = new Vector3(1, 2, 3);
        save.ApplyCards();
        cards.playerCards[1] = new[] { true, false };
        bool saved = false;
        SaveManager.CloudSave(() => saved = true);
        SaveManager.currentSave = null;

        Assert.True(saved);
        Assert.True(SaveManager.InitSaveFile());
        save = SaveManager.currentSave;
        var level = save.GetLevelForCard(new Card { index = 1 });
        Assert.Equal(2, save.lastWorldIndex);
        Assert.Equal("Dungeon", level.name);
        Assert.True(level.collectItems["bead1"]);
        Assert.Equal(new Vector3(1, 2, 3), level.playerPos);
        Assert.Equal(new[] { true, false }, save.playerCards[1]);
        // No level was saved for card 2, so the lookup gives null.
        Assert.Null(save.GetLevelForCard(new Card { index = 2 }));

        // A different user name gets a fresh save, with lastWorldIndex back at 0.
        session.UserName = "Bob";
        Assert.True(SaveManager.InitSaveFile());
        Assert.Equal(0, SaveManager.currentSave.lastWorldIndex);
    }
}
