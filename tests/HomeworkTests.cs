using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>A14-A16: manual homework, auto homework and the new API's homework list, from the start program.</summary>
public class HomeworkTests : HostTest
{
    /// <summary>Signs in and opens the school app, which starts on the homework view of a student.</summary>
    string Enter(string user) => SignIn(user, "wait 1", "press FirebaseHelper.OnLogin", "wait 3");

    /// <summary>The sum of the last sequence the server sent.</summary>
    int Sum() => Regex.Matches(Output.ToString(), "\"sequence\":\\[([^\\]]*)\\]").Last().Groups[1].Value
        .Split(',').Sum(n => int.Parse(n.Trim('"')));

    /// <summary>Plays one addition task: the numbers flash for some seconds, then the answer is typed, sent.</summary>
    string Answer(int answer, int seconds = 9) =>
        Do("wait " + seconds, "set Answer " + answer, "press UIKeyboardInput.OnSubmit", "wait 8");

    int Count(string path) => Regex.Matches(Output.ToString(), "log: " + path + ",").Count;

    [Fact]
    public void ManualHomeworkPlaysTheEarliestSetsThenShowsTheNextHomework()
    {
        string screen = Enter("anna");
        Assert.Equal(1, Count("api/loadMultHW"));
        Assert.Equal(3, Count("api/loadHW"));
        Assert.Contains("Header: Homework for " + System.DateTime.Today.ToString("yyyy-MM-dd"), screen);
        Assert.Contains("Text: Speed: 1", screen);
        Assert.Contains("Text: Actions: 5", screen);
        Assert.Contains("Text: Tasks: 3", screen);
        Assert.True(HomeworkController.I.IsCurrentHomeworkMandatory);

        for (int set = 0; set < 2; set++)
        {
            Do("press HomeworkController.OnSubmit");
            // A bad answer stands as -1 on the board (repeat keeps the student's number), and the task is played again.
            if (set == 0)
            {
                Assert.Contains("Number: -1\n", Do("wait 9", "set Answer x", "press UIKeyboardInput.OnSubmit"));
                Do("wait 8");
            }
            for (int game = 0; game < 3; game++)
                screen = Answer(Sum());
        }
        Assert.Contains("&count=5", Output.ToString());
        Assert.Equal(6, Regex.Matches(Output.ToString(), "task_id=hw-pm-1\n&type=0").Count);
        Assert.Contains("Header: Homework for " + System.DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), screen);
        Assert.Contains("Text: Show time: 3", screen);
        Assert.Contains("Text: Topic: M12", screen);
        Assert.False(HomeworkController.I.IsCurrentHomeworkMandatory);
        // Submit pressed while the list reloads, before the server's answers are in, is not taken.
        GameSelection.I.GoHomework(true);
        HomeworkController.I.OnSubmit();
        Assert.Contains("Text: Topic: M12", Do("wait 1"));
        Assert.Contains("[gameTypePanel]", screen = Do("press UIHomework.OnCancel"));
        Assert.DoesNotContain("[Manual]", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AutoHomeworkPlaysTheSetOfTheTimeLeftUntilTheCycleEnds()
    {
        string screen = Enter("boris");
        Assert.Contains("Cycles: Cycles done: 0/3", screen);
        Assert.Contains("Level: 1", screen);
        Assert.Contains("Text: Speed: 2", screen);

        // A right answer takes the time the numbers were shown (4 x 2 s) off the timer once more; a wrong one does not.
        Session session = Session.I;
        float left = session.AutoHWTimer;
        screen = Do("press HomeworkController.OnSubmit");
        Assert.Contains("Time: 02:00", screen);
        Answer(Sum(), 12);
        Assert.InRange(left - session.AutoHWTimer, 16f, 16.5f);
        Assert.Contains("&result=1\n", Output.ToString());
        left = session.AutoHWTimer;
        screen = Do("press HomeworkController.OnSubmit", "wait 12");
        int sum = Sum();
        screen = Do("set Answer " + (sum + 1), "press UIKeyboardInput.OnSubmit", "wait 1");
        Assert.Contains("Question: Try again?", screen);
        Do("press UISorobanGamePanel.OnDenyReplay", "wait 6");
        Assert.InRange(left - session.AutoHWTimer, 8f, 8.5f);
        Assert.Contains($"&result=0\n&brief_timer={(int)session.AutoHWTimer}\n&end_point=0", Output.ToString());
        Assert.Contains($"&correct_answer={sum}\n&input_answer={sum + 1}", Output.ToString());
        for (int game = 0; game < 3; game++)
        {
            Do("press HomeworkController.OnSubmit");
            // A bad answer stands as -1 on the board; the task is tried again, its time given back.
            if (game == 0)
            {
                Assert.Contains("Number: -1\n", Do("wait 12", "set Answer x", "press UIKeyboardInput.OnSubmit", "wait 1"));
                Do("press UISorobanGamePanel.OnAcceptReplay");
            }
            screen = Answer(Sum(), 12);
        }

        // Under a minute left: the multiplication set, whose answer time (10 s) ends unanswered; the timer runs out.
        Assert.Contains("Header: Multiplication", screen);
        Assert.Contains("Level: 2", screen);
        Assert.Contains("Text: Topic: M12", screen);
        // A right product ends a set with time left: on the board the countdown stands still.
        Do("press HomeworkController.OnSubmit", "wait 1");
        var product = Regex.Matches(Output.ToString(), "\"abacus\":(\\d+),\"factor\":(\\d+)").Last().Groups;
        Assert.Contains("Header: Multiplication", Do($"set Product {int.Parse(product[1].Value) * int.Parse(product[2].Value)}", "key Return", "wait 9"));
        left = session.AutoHWTimer;
        Do("wait 20");
        Assert.Equal(left, session.AutoHWTimer);
        screen = Do("press HomeworkController.OnSubmit", "wait 70");
        Assert.Contains("Question: Try again?", screen);
        screen = Do("press UISorobanMultiplyPanel.OnDenyReplay", "wait 6");
        Assert.Contains("&time=10\n", Output.ToString());
        Assert.Contains("&end_point=1", Output.ToString());
        Assert.Contains("Cycles: Cycles done: 1/3", screen);
        Assert.Contains("Finished: ", screen);

        screen = Do("press UIAutoHomework.OnCyecleCompleteSubmit", "wait 1");
        Assert.Equal(2, Count("api/getAutoHWMap"));
        Assert.Contains("Level: 1", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CancellingHomeworkWhoseDateHasComeLogsOut()
    {
        Enter("anna");
        string screen = Do("press UIHomework.OnCancel", "wait 1");
        Assert.Contains("[UserType]", screen);
        Assert.Equal("start", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AutoSetIsTheFirstWhoseRangeHoldsTheTimeLeft()
    {
        Enter("boris");
        Session.I.AutoHWTimer = 60;
        HomeworkController.I.Init(false);
        Assert.Contains("Header: Multiplication", Do("wait 1"));
        Session.I.AutoHWTimer = 61;
        HomeworkController.I.Init(false);
        Assert.Contains("Header: Addition and subtraction", Do("wait 1"));
    }

    [Fact]
    public void DailyLimitShowsItsMessageAfterALanguageChangeTooAndSubmitLeadsToTheGames()
    {
        string screen = Enter("clara");
        Assert.Contains("Cycles: Cycles done: 2/2", screen);
        Assert.Contains("Finished: You have done all the cycles for today. Come back tomorrow!", screen);
        screen = Do("press UIPrimeController.ChangeLanguage 10");
        Assert.Contains("Finished: You have done all the cycles for today. Come back tomorrow!", screen);

        screen = Do("press HomeworkController.OnSubmit");
        Assert.DoesNotContain("[Auto]", screen);
        Assert.Contains("[gameTypePanel]", screen);
    }

    [Fact]
    public void NewApiHomeworkListShowsTheFirstByOrder()
    {
        string screen = Enter("nora");
        Assert.Contains("Header: Homework for " + System.DateTime.Today.ToString("dd.MM.yy"), screen);
        Assert.Contains("Text: Topic: Simple 3", screen);
        Assert.Contains("Text: On the abacus", screen);
        Assert.Contains("Text: Show time: 04:00", screen);
        Assert.Contains("Text: Show time: 04:00", Do("press UIPrimeController.ChangeLanguage 10"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithoutNewApiHomeworkTheGamesShowAndTheHomeworkButtonShowsTheEmptyState()
    {
        string screen = Enter("omar");
        Assert.DoesNotContain("[Manual]", screen);
        Assert.Contains("[gameTypePanel]", screen);

        screen = Do("click PlusMinus", "press UISorobanPanel.OnHomeworkLoad", "wait 1");
        Assert.Contains("Header: No homework", screen);
    }
}
