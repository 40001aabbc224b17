/*
 * Drives the public settings panel, the message panel, the feedback form and the asset-cache reset
 * through command strings, then searches the returned screen text and reads the engine state the
 * commands change. A setting counts as stored only if it survives Quit, Reset and Start, because
 * after those only stored values can come back. Mails reads back what the feedback form sent by
 * asking the test server's mail endpoint. The reset test counts bundle requests in Output, so it
 * relies on every request being logged there.
 */
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// A18 the settings panel, A19 the push message, A21 feedback: what each changes or shows, what is kept over a restart,
/// and what is refused.
/// </summary>
public class SettingsTests : HostTest
{
    [Fact]
    public void SettingsChangeAndSurviveARestartAndCloseOnAClickOutside()
    {
        // Defaults on a first start: hints and spoken numbers are on, and the frame rate sits on
        // its lowest step of 30.
        string screen = Do("press UIPublicPanel.ToggleSettings true");
        Assert.Contains("Hints: (x) Hints", screen);
        Assert.Contains("text: (x) Spoken numbers", screen);
        Assert.Contains("FrameRate: Frame rate: 30", screen);

        // Each command changes one control. The language switch comes last, so the checks below
        // see every label in Russian while still showing the changed values.
        screen = Do("toggle Hints off", "slide Volume 0.25", "toggle tone", "press UIPublicPanel.OnFPS 1", "toggle VSync off",
            "press UIPublicPanel.OnLanguageChange Russian");
        Assert.Contains("Hints: ( ) Подсказки", screen);
        Assert.Contains("tone: (x) Тоны", screen);
        Assert.Contains("FrameRate: Частота кадров: 60", screen);
        Assert.Contains("ResetCache: <Сбросить загруженные данные>", screen);
        // A click on a control inside the panel keeps it open. A click on the version text outside
        // it closes the panel.
        Assert.Contains("[SettingsPanel]", Do("click Volume"));
        Assert.DoesNotContain("[SettingsPanel]", Do("click Version"));

        // Together these three calls stand for a restart.
        Engine.Quit();
        Engine.Reset();
        Scenes.Start();
        screen = Do("press UIPublicPanel.ToggleSettings true");
        Assert.Contains("Hints: ( ) Подсказки", screen);
        Assert.Contains("Volume: <0.25>", screen);
        Assert.Contains("tone: (x) Тоны", screen);
        Assert.Contains("VSync: ( ) Авто (VSync)", screen);
        Assert.Contains("FrameRate: Частота кадров: 60", screen);
        // Turning VSync off must reach the engine as well as the label.
        Assert.Equal(0, QualitySettings.vSyncCount);
    }

    [Fact]
    public void FrameRateStepsStopAtBothEndsAndTheLastIsUnlimited()
    {
        Do("press UIPublicPanel.ToggleSettings true");
        // Stepping down from the lowest step stays at 30.
        Assert.Contains("FrameRate: Frame rate: 30", Do("press UIPublicPanel.OnFPS -1"));
        Assert.Equal(30, Application.targetFrameRate);
        // Two steps up from 30 reach the last step, labelled no limit. One more step stays there,
        // and the engine's target becomes -1.
        Assert.Contains("FrameRate: Frame rate: no limit", Do("press UIPublicPanel.OnFPS 1", "press UIPublicPanel.OnFPS 1"));
        Assert.Contains("FrameRate: Frame rate: no limit", Do("press UIPublicPanel.OnFPS 1"));
        Assert.Equal(-1, Application.targetFrameRate);
    }

    [Theory]
    [InlineData("anna", "Olympiad on Friday at 5 pm!")]
    [InlineData("boris", "No new messages")]
    public void MessageButtonShowsThePushMessageOrNone(string user, string text)
    {
        SignIn(user, "wait 1");
        // One user has a push message; the other gets the fallback text.
        Assert.Contains("MessagePanel]\n  Text: " + text, Do("press UIPublicPanel.ToggleMessage true"));
    }

    [Theory]
    [InlineData("anna", "north@franchise.test", "Anna Berg")]
    [InlineData("boris", "feedback@abacus-school.example", "Boris Vent")]
    public void FeedbackIsCheckedThenMailedToTheFranchiseOrTheDefaultAddress(string user, string to, string name)
    {
        string email = user + "@school.test";
        SignIn(user, "wait 1");
        Do("press UIPrimeController.FeedbackToggle true");
        // An empty form sends nothing and raises no popup.
        Assert.DoesNotContain("[Popup]", Do("press UIFeedbackPanel.Send"));
        // A message with an address that has no domain shows the e-mail error, and the mail log
        // stays empty.
        Assert.Contains("Message: Please enter a valid e-mail address", Do("set Message Thanks!", "set Email me@", "press UIFeedbackPanel.Send"));
        Assert.Equal("[]", Mails());

        // After a valid address the mail goes to the user's franchise address, or to the default
        // address if the user has none. The user's display name goes into the subject.
        Assert.Contains("Message: Your message has been sent", Do("wait 2", "set Email " + email, "press UIFeedbackPanel.Send"));
        Assert.Equal($"[{{\"from\":\"{email}\",\"to\":\"{to}\",\"subject\":\"Soroban: {name}\",\"body\":\"Thanks!\"}}]", Mails());
    }

    [Fact]
    public void ResettingTheAssetCacheAfterConfirmingLogsOutAndLoadsTheBundlesAgain()
    {
        Do("key Return", "press FirebaseHelper.OnLogin", "wait 1");
        // The settings button must be on screen before the reset is tried.
        Assert.Contains("SettingsButton: <Settings>", Do());
        Assert.Contains("[Confirm]", Do("press UIPublicPanel.ToggleSettings true", "press UIPublicPanel.OnResetAssetCache"));
        // Confirming logs out to the user-type panel in the start scene and marks the bundles as
        // not loaded.
        Assert.Contains("[UserType]", Do("press ConfirmPanel.Yes", "wait 1"));
        Assert.Equal("start", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(Session.I.bundlesLoaded);

        Do("press FirebaseHelper.OnLogin", "wait 1");
        // Signing in again fetches the bundles a second time. Splitting the log on the request
        // path gives one more piece than there are requests, so 3 pieces means 2 requests.
        Assert.Equal(2, Output.ToString().Split("unity/getDedAsset").Length - 1);
    }

    /// <summary>
    /// Returns the server's mail log as JSON text; an empty log reads [].
    /// </summary>
    string Mails() => new HttpClient().GetStringAsync(Server.Urls.First() + "/mail").Result;
}
