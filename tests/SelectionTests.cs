using UnityEngine;
using Xunit;

/// <summary>A7-A9: the Soroban scene's game selection, choosing a mode, the game settings.</summary>
public class SelectionTests : HostTest
{
    [Fact]
    public void WithNoLevelChosenTheSchoolSceneOpensOnTheStandardGames()
    {
        string screen = Do("press UIGreetings.OnStartBtn", "press FirebaseHelper.OnLogin", "wait 1");
        Assert.Equal("Soroban", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Contains("[gameTypePanel]", screen);
        Assert.Contains("SpeedValue: 10", screen);
        Assert.True(Object.FindObjectOfType<GameSelectionItem>().gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
