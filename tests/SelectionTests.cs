/*
 * Tests the Soroban scene's game list, the mode panel that each item opens, and the GameSettings
 * values behind its controls. Users come in as a guest through AsGuest or as a teacher with
 * settings access through AsDan. Some tests instead set Session fields and then call
 * ToggleStandard to re-evaluate availability. Private state is read through reflection:
 * GameSelectionItem's available flag and ManualStarter's gameClass. Settings always points at
 * DisplayController's current GameSettings, so each assertion sees the values that the preceding
 * presses just changed.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A7-A9: the Soroban scene's game selection, choosing a mode, the game settings.</summary>
public class SelectionTests : HostTest
{
    /// <summary>
    /// Start, choose guest, log in, then wait for the scene.
    /// </summary>
    static readonly string[] AsGuest =
        { "press UIGreetings.OnStartBtn", "press UIUserTypePanel.OnGuest", "press FirebaseHelper.OnLogin", "wait 1" };

    /// <summary>Dan: a teacher (standard games, settings access) at topic 14.</summary>
    string AsDan() => SignIn("lee", "wait 1", "toggle Profile(Clone) on", "wait 1", "press FirebaseHelper.OnLogin", "wait 1");

    static GameSettings Settings => DisplayController.I.gameSettings;

    /// <summary>
    /// Builds an array of the same command repeated n times, to pass to Do.
    /// </summary>
    static string[] Repeat(string command, int times) => Enumerable.Repeat(command, times).ToArray();

    /// <summary>
    /// Reads the private available field of the item named after the game type; Single throws
    /// unless exactly one item has that name.
    /// </summary>
    static bool Available(GameType type) => (bool)typeof(GameSelectionItem).GetField("available", BindingFlags.Instance | BindingFlags.NonPublic)
        .GetValue(Object.FindObjectsOfType<GameSelectionItem>().Single(item => item.name == type.ToString()));

    [Fact]
    public void SignedInTheSchoolOpensOnTheStandardGamesLockedByTopic()
    {
        string screen = AsDan();
        Assert.Equal("Soroban", SceneManager.GetActiveScene().name);
        Assert.Contains("[gameTypePanel]", screen);
        Assert.Contains("UserName: Dan Lee", screen);
        Assert.Contains("api/getTopicDigits", Output.ToString());
        // Multiply is locked at this topic. After the 2 s wait clears the warning, Plus opens its
        // panel.
        Assert.Contains("This game is not available yet", Do("click Multiply"));
        Assert.Contains("[sorobanPanel]", Do("wait 2", "click Plus"));
        // Nothing logged an error during the flow.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ClickingAnItemOpensItsModeAndTheMarkerLeadsBack()
    {
        Do(AsGuest);
        string screen = Do("click PlusMinus", "wait 1");
        Assert.Contains("[sorobanPanel]", screen);
        Assert.DoesNotContain("[gameTypePanel]", screen);
        // Opening a mode moves the camera to PreGame and makes sorobanPanel the starter with
        // SorobanStandardGame as the game class.
        Assert.Equal(SceneCameraPlace.PreGame, SceneCamera.Instance.CurrentCameraPlace);
        Assert.Same(UIPrimeController.I.sorobanPanel, DisplayController.I.ManualStarter.Starter);
        Assert.Equal(typeof(SorobanStandardGame), typeof(ManualStarter).GetField("gameClass", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(DisplayController.I.ManualStarter));
        Assert.NotNull(GameObject.Find("PlusMinusMarker"));

        screen = Do("click PlusMinusMarker");
        Assert.Contains("[gameTypePanel]", screen);
        Assert.DoesNotContain("[sorobanPanel]", screen);
        // Going back through the marker removes the marker.
        Assert.Null(GameObject.Find("PlusMinusMarker"));

        // While a game plays, the marker's collider is disabled: a click on it is not taken.
        screen = Do("click PlusMinus", "wait 1", "press ManualStarter.OnStartButton", "wait 1", "click PlusMinusMarker");
        Assert.Contains("[sorobanGamePanel]", screen);
        Assert.DoesNotContain("[gameTypePanel]", screen);
    }

    [Fact]
    public void EachSettingChangesItsValueAndLabel()
    {
        AsDan();
        Do("click PlusMinus", "wait 1");
        string screen = Do("press GameSettings.OnCapacityPress 1", "press GameSettings.UpdateSpeed True", "press GameSettings.UpdateActions True",
            "press GameSettings.UpdateMultGameCount 1", "press UISorobanPanel.OnRepeat", "press Theme5:UIThemeBtn.OnClick",
            "press UIThemesManager.OnRandomBtn", "press UIThemesManager.OnOneStringBtn", "press UIThemesManager.OnShowGlyphsBtn",
            "toggle rounding on", "toggle hundred on", "press GameSettings.UpdateShowTime 2.5", "press GameSettings.UpdateGameTime 2");
        Assert.Contains("Capacity: Two digits", screen);
        Assert.Contains("SpeedValue: 7", screen);
        Assert.Contains("ActionsValue: 3", screen);
        Assert.Contains("GameCount: 2", screen);
        Assert.Contains("Repeat: off", screen);
        // Choosing Theme5 leaves only theme 5 selected: its button turns white and the others turn
        // grey.
        Assert.Equal(new[] { 5 }, Settings.ThemeIds);
        Assert.True(Settings.RandomNumbers && Settings.OneString && Settings.ShowGlyphs);
        Assert.Equal(("rounding", "hundred"), (Settings.OptypeStr, Settings.OpnumStr));
        Assert.Equal((2.5f, 60f), (Settings.ShowTime, Settings.GameTime));
        Assert.Equal(Color.white, GameObject.Find("Theme5").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(Color.grey, GameObject.Find("Theme0").GetComponent<UnityEngine.UI.Image>().color);
    }

    [Fact]
    public void ItemsFollowTopicAndHomeworkProgress()
    {
        Do(AsGuest);
        // Changing maxTopicId alone does nothing until ToggleStandard re-evaluates the items. At
        // topic 12 the first games are open, and Multiply and Olympic are closed.
        Session.I.maxTopicId = 12;
        GameSelection.I.ToggleStandard(true);
        Assert.True(Available(GameType.PlusMinus) && Available(GameType.Plus) && Available(GameType.GuessNumber));
        Assert.False(Available(GameType.Multiply) || Available(GameType.Olympic));
        // With homework id 5 and topic 53, Minus is closed and Multiply is open.
        Session.I.MaxHomeworkId = 5;
        Session.I.maxTopicId = 53;
        GameSelection.I.ToggleStandard(true);
        Assert.False(Available(GameType.Minus));
        Assert.True(Available(GameType.Multiply));
    }

    [Fact]
    public void GuestsAndUsersWithoutSettingsAccessGetLimits()
    {
        Do(AsGuest);
        Do("click PlusMinus", "wait 1");
        // For a guest, capacity option 1 toggles: the first press gives two digits and the second
        // goes back to one.
        Assert.Contains("Capacity: Two digits", Do("press GameSettings.OnCapacityPress 1"));
        Assert.Contains("Capacity: One digit", Do("press GameSettings.OnCapacityPress 1"));
        // Five steps up stop at 3 actions, and a guest keeps theme 3 with random numbers off.
        Assert.Contains("ActionsValue: 3", Do(Repeat("press GameSettings.UpdateActions True", 5)));
        Assert.Equal(new[] { 3 }, Settings.ThemeIds);
        Assert.False(Settings.RandomNumbers);

        // SetUserCredentials switches to a signed-in student, and the limits lift after the mode
        // is reopened. Capacity reaches four digits, and actions reach 20 after stepping through
        // the whole of actionsArray.
        Session.I.SetUserCredentials(new AuthUser { token = "t", name = "Kim", role = "student", hw_type = "", franch_email = "", status = 7 });
        Do("press UISorobanPanel.OnQuit", "click PlusMinus", "wait 1");
        Assert.Contains("Capacity: Four digits", Do("press GameSettings.OnCapacityPress 3"));
        Assert.Contains("ActionsValue: 20", Do(Repeat("press GameSettings.UpdateActions True", SorobanUtility.actionsArray.Length)));
        // The theme becomes the last index of the PlusMinus topics, random numbers are on and no
        // Themes object is shown.
        Assert.Equal(new[] { SorobanUtility.TOPIC_SIZE[(int)GameType.PlusMinus] - 1 }, Settings.ThemeIds);
        Assert.True(Settings.RandomNumbers);
        Assert.Null(GameObject.Find("Themes"));
    }

    [Fact]
    public void SpeedStepsThroughTheTableThenByHundredths()
    {
        AsDan();
        Do("click PlusMinus", "wait 1");
        // One step down from the start gives 10, and stepping up through the rest of speedArray
        // ends at 0.3. Beyond the table a step moves by 0.01: two ups go 0.3 to 0.29 to 0.28, and
        // a down gives 0.29. Two more downs pass 0.3 and re-enter the table at 0.4.
        Assert.Contains("SpeedValue: 10", Do("press GameSettings.UpdateSpeed False"));
        Assert.Contains("SpeedValue: 0.3", Do(Repeat("press GameSettings.UpdateSpeed True", SorobanUtility.speedArray.Length - 1)));
        Assert.Contains("SpeedValue: 0.28", Do("press GameSettings.UpdateSpeed True", "press GameSettings.UpdateSpeed True"));
        Assert.Contains("SpeedValue: 0.29", Do("press GameSettings.UpdateSpeed False"));
        Assert.Contains("SpeedValue: 0.4", Do("press GameSettings.UpdateSpeed False", "press GameSettings.UpdateSpeed False"));
        // The speed leaves show the current position: Leaf17 is lit and Leaf18 is not.
        Assert.Equal(0f, GameObject.Find("Leaf18").GetComponent<UnityEngine.UI.Image>().color.a);
        Assert.Equal(1f, GameObject.Find("Leaf17").GetComponent<UnityEngine.UI.Image>().color.a);
    }

    [Fact]
    public void MultiplierSelectionKeepsOne()
    {
        Do(AsGuest);
        Settings.GameType = GameType.Multiply;
        // Init runs after the type is set, so the Multiply settings apply.
        Settings.Init();
        Do("press GameSettings.MultiplierChange 0");
        Assert.Equal(new[] { 2 }, Settings.Multipliers);
        // Index 3 adds 5 and index 0 then removes 2, which leaves only 5.
        Do("press GameSettings.MultiplierChange 3", "press GameSettings.MultiplierChange 0");
        Assert.Equal(new[] { 5 }, Settings.Multipliers);
        // Pressing the last selected multiplier does not clear it, so one is always kept.
        Do("press GameSettings.MultiplierChange 3");
        Assert.Equal(new[] { 5 }, Settings.Multipliers);
    }
}
