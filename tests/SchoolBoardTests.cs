/*
 * Covers the school scene's board, the map scene, and the asset bundles behind both. Each test
 * gets there by signing in, or by setting Session fields and calling LoadSchool. The board tests
 * type an example and check that the equals sign and the result field appear only for an allowed
 * example. They also check how a right or wrong answer colours the result and resets the board.
 * The bundle tests read AssetLoader, the loading bar and Session's animation lengths. One of them
 * starts a separate server whose download fails, to show the Retry and default-asset offers.
 */
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A22: the school board; A26: the map scene; A29: the teacher's and the school's bundles.</summary>
public class SchoolBoardTests : HostTest
{
    /// <summary>Signs in as the teacher of the two-profile account (standard games, topic 14, two digits) and enters the school app.</summary>
    string EnterAsTeacher() => SignIn("lee", "toggle Profile(Clone)#1", "wait 1", "press FirebaseHelper.OnLogin", "wait 2");

    /// <summary>
    /// The active scene is read again on every access, so it reflects scene loads made by earlier
    /// commands.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void BoardChecksTheExampleThenJudgesTheAnswer()
    {
        EnterAsTeacher();
        string screen = Do("click SchoolSign", "wait 1");
        Assert.Equal("SorobanSchool", Scene);
        Assert.Contains("Start: Tap the board to write an example", screen);
        var board = Object.FindObjectOfType<SchoolBoard>();

        // Return commits the example; an allowed one shows "=" and makes the result field
        // editable.
        screen = Do("click Board", "set Example 12+34", "key Return");
        Assert.Contains("Equals: =", screen);
        Assert.True(board.resultField.interactable);
        Do("set Result 46", "press UISchoolPanel.OnManualSubmit");
        // 12 + 34 = 46, so the result turns green. About 2.5 s later the teacher gets the happy
        // trigger and the board is back at its start prompt.
        Assert.Equal(Color.green, board.resultField.textComponent.color);
        screen = Do("wait 2.5");
        Assert.Equal("TriggerHappy", Object.FindObjectOfType<SorobanAnimator>().GetComponent<Animator>().lastTrigger);
        Assert.Contains("Start: Tap the board to write an example", screen);

        // 9 - 4 is 5, so 3 is wrong and turns red. Two seconds later the example stays and the
        // result is cleared for another try.
        Do("click Board", "set Example 9-4", "key Return", "set Result 3", "key Return");
        Assert.Equal(Color.red, board.resultField.textComponent.color);
        screen = Do("wait 2");
        Assert.Contains("Example: [9-4]", screen);
        Assert.Contains("Result: []", screen);
        Assert.True(board.resultField.interactable);

        Assert.Contains("Message: Your message has been sent", Do("press UISchoolPanel.FeedbackPanelActive true", "set Message Hi",
            "set Email kid@home.test", "press UIFeedbackPanel.Send"));
        // Quitting the school goes back to the Soroban scene's game list.
        screen = Do("press UISchoolPanel.OnQuit", "wait 1");
        Assert.Equal("Soroban", Scene);
        Assert.Contains("[gameTypePanel]", screen);
    }

    [Theory]
    [InlineData("1234+567", true)]
    [InlineData("12345+1", false)]
    [InlineData("12+3456", false)]
    [InlineData("123456-56", true)]
    [InlineData("5-7", false)]
    [InlineData("123*12", true)]
    [InlineData("1234*5", false)]
    [InlineData("12*3", false)]
    [InlineData("12+", false)]
    public void ExamplesKeepTheLimitsOfTheirOperator(string example, bool accepted)
    {
        // Topic 56 unlocks multiplication by 2, 11, 12 and 5; three digits. Addition takes up to four digits and
        // subtraction up to six before the operator; the second number (a multiplier's first) is within the digits.
        Session.I.Token = "student";
        Session.I.maxTopicId = 56;
        Session.I.digits = 3;
        Session.I.LoadSchool();
        // With 3 digits, 1234+567 passes as four digits then three. 12345+1 has five digits before
        // '+' and is rejected. 12+3456 has a second number longer than three digits. 123*12 uses
        // an allowed multiplier, while 1234*5 starts with four digits and 12*3 uses a multiplier
        // that is not unlocked. 12+ has no second number.
        string screen = Do("wait 1", "click Board", "set Example " + example, "key Return");

        var board = Object.FindObjectOfType<SchoolBoard>();
        // An accepted example shows "=" and keeps its text; a rejected one shows the warning and
        // leaves the field empty.
        Assert.Equal(accepted, board.equalSignText.gameObject.activeSelf);
        Assert.Equal(!accepted, screen.Contains("This example is not allowed"));
        Assert.Equal(accepted ? example : "", board.exampleField.text);
    }

    [Fact]
    public void CharactersOutsideTheTopicAreDroppedWithAWarning()
    {
        // Below topic 53 there is no multiplication; an operator neither starts the example nor comes twice.
        Session.I.Token = "student";
        Session.I.maxTopicId = 14;
        Session.I.digits = 2;
        Session.I.LoadSchool();
        // The leading '+', the letter 'a' and the '*' are dropped, and so is the '+' between 4 and
        // 5, because an operator is already in place. That turns +1a2*3+4+5 into 123+45.
        string screen = Do("wait 1", "click Board", "set Example +1a2*3+4+5");
        Assert.Contains("Example: [123+45]", screen);
        Assert.Contains("This example is not allowed", screen);
    }

    [Fact]
    public void MapOpensWithItsFeedbackAndQuitsToTheStandardGames()
    {
        EnterAsTeacher();
        string screen = Do("click Map", "wait 1");
        Assert.Equal("Map", Scene);
        Assert.Contains("[mapPanel]", screen);
        // The feedback panel is opened and closed with the True and False arguments.
        Assert.Contains("[feedbackPanel]", Do("press UIMapPanel.FeedbackPanelActive True"));
        Assert.Contains("Message: Your message has been sent", Do("set Message Hi", "set Email kid@home.test", "press UIFeedbackPanel.Send"));
        Assert.DoesNotContain("[feedbackPanel]", Do("press UIMapPanel.FeedbackPanelActive False"));

        screen = Do("press UIMapPanel.OnQuit", "wait 1");
        Assert.Equal("Soroban", Scene);
        Assert.Contains("[gameTypePanel]", screen);
    }

    [Fact]
    public void BundlesLoadWithProgressThenTheTeacherAndTheSchoolArePlaced()
    {
        UILoadingPanel loading = UIPrimeController.I.loadingPanel;
        EnterAsTeacher();

        AssetLoader loader = Session.I.AssetLoader;
        // Exactly these two bundle keys, in this order.
        Assert.Equal(new[] { "Ded", "Static" }, loader.Bundles.Keys);
        // The loading bar rests at a third, compared to 3 decimal places.
        Assert.Equal(1 / 3f, loading.progressBar.fillAmount, 3);
        Assert.Equal(2.2f, Session.I.AnimationLengths["Happy1"]);
        // Happy1's length is recorded, but no length is kept for Idle.
        Assert.False(Session.I.AnimationLengths.ContainsKey("Idle"));
        var placed = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.name).ToArray();
        // Every one of the four named objects is among the scene's root objects.
        Assert.Subset(placed.ToHashSet(), new[] { "DedSoroban", "StaticEnvironment", "Trees", "Lights" }.ToHashSet());
    }

    [Fact]
    public void AFailedDownloadOffersARetryAndTheDefaultAssets()
    {
        string seed = Path.Combine(DataDir, "server", "seed.json");
        Directory.CreateDirectory(Path.GetDirectoryName(seed));
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "seed.json"), seed);
        // The seed is copied into a server folder that has no bundle files, so every download
        // fails. Port 0 lets the system pick a free port, and UnityWebRequest is pointed at that
        // server. The finally block stops the server whatever the outcome.
        WebApplication bare = ServerApp.Build("http://127.0.0.1:0", seed);
        bare.StartAsync().GetAwaiter().GetResult();
        UnityWebRequest.ServerOverride = bare.Urls.First() + "/";
        try
        {
            string screen = Do("press UIGreetings.OnStartBtn", "press FirebaseHelper.OnLogin", "wait 1");
            Assert.Contains("Button1: <Retry>", screen);
            Assert.Contains("Button2: <Use default>", screen);
            // Left unanswered, the popup goes; the School button tries the download again, from the first bundle
            // when only the second failed.
            Directory.CreateDirectory(Path.Combine(DataDir, "server", "files", "bundles"));
            // Only Ded is provided, so every attempt fails at Static. Waiting 6 s lets the popup
            // close before School is pressed again.
            File.Copy(Path.Combine(System.AppContext.BaseDirectory, "files", "bundles", "Ded"), Path.Combine(DataDir, "server", "files", "bundles", "Ded"));
            for (int i = 0; i < 2; i++)
                Assert.Contains("bundles/Static\n  Button1: <Retry>", Do("wait 6", "press FirebaseHelper.OnLogin", "wait 1"));

            // Retry still fails. Use default returns to the Soroban scene with the default teacher
            // placed and a Happy0 length of 2 s.
            screen = Do("click Button1", "wait 1");
            Assert.Contains("Button1: <Retry>", screen);
            screen = Do("click Button2", "wait 1");
            Assert.Equal("Soroban", Scene);
            Assert.True(Session.I.AssetLoader.useDefaultBundles);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "DedSoroban" && t.parent == null);
            Assert.Equal(2f, Session.I.AnimationLengths["Happy0"]);
        }
        finally
        {
            bare.StopAsync().GetAwaiter().GetResult();
        }
    }

    [Fact]
    public void WithoutBundlesTheSchoolWarnsAndLogsOut()
    {
        // Starting without signing in and then leaving the puzzle scene brings up the warning, and
        // the user is logged out to the user-type panel.
        Do("press UIGreetings.OnStartBtn", "press Session.LoadAR", "wait 1");
        string screen = Do("press PuzzleManager.OnExit", "wait 1");
        Assert.Contains("Game resources could not be loaded", screen);
        Assert.Equal("start", Scene);
        Assert.Contains("[UserType]", screen);
    }
}
