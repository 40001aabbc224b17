/*
 * Exercises the statistics panel: server rows for the signed-in user mixed with local guess-number
 * rows from DBManager's SQLite store, the pie chart of right and wrong answers, the day view,
 * auto-homework counters kept in PlayerPrefs, and the 14-day purge. Day formats a past date the
 * way the panel prints it. Exec writes rows straight into the database file under DataDir, bound
 * to the session's UserKey and stamped some days back, so rows can be placed at ages the app would
 * not create itself.
 */
using System;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

/// <summary>
/// A17: the week's results (server rows per game type and the local guess-number rows) make a row per day with counts
/// per type, the totals make the pie chart, a day opens the day view; the local rows are purged after 14 days.
/// </summary>
public class StatsTests : HostTest
{
    static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd");

    /// <summary>Closing the panel takes it off the language-change event, which outlives the test's world.</summary>
    public override void Dispose()
    {
        Do("press UIStatPanel.OnClose");
        base.Dispose();
    }

    [Fact]
    public void WeekShowsARowPerDayTotalsInTheChartAndTheDayView()
    {
        SignIn("anna", "wait 1");
        // A local row for today, so today's row comes out alongside the server's rows.
        Singleton<DBManager>.I.InsertGuessNumberScore("1,2", 2, 4, 1, 60f, 1f);

        string screen = Do("press UIPrimeController.GoSorobanStatPanel true", "wait 1");
        // Splitting on the date label gives one chunk per day row. The first chunk is the text
        // before any row, so it is skipped.
        string[] rows = screen.Split("Date: ").Skip(1).ToArray();
        // Rows come newest first, and the first 10 characters of each chunk are its date.
        Assert.Equal(new[] { Day(0), Day(1), Day(2) }, rows.Select(r => r.Substring(0, 10)));
        Assert.Contains("GuessNumber.2: 5", rows[0]);
        Assert.Contains("PlusMinus.1: 10", rows[1]);
        Assert.Contains("Multiply.0: 1", rows[2]);

        // right: 5 + 1 + 4 of 16 answers
        screen = Do("press UIStatPanel.OnPieChart");
        // 10 of 16 is 62.5%, shown as 62% in green; 6 of 16 is 37.5%, shown as 38% in red.
        Assert.Contains("RGBA(0.000, 1.000, 0.000, 1.000): filled 62%", screen);
        Assert.Contains("RGBA(1.000, 0.000, 0.000, 1.000): filled 38%", screen);

        screen = Do("press UIStatPanel.OnStatForDay");
        Assert.Contains("DayHeader: 4 of 5", screen);
        // Reopening the panel starts from today again, and the second day item then selects
        // yesterday for the day view.
        Do("press UIStatPanel.OnClose", "press UIPrimeController.GoSorobanStatPanel true", "wait 1");
        screen = Do("press Day(Clone)#2:UIStatDateItem.OnClick", "press UIStatPanel.OnStatForDay");
        Assert.Contains("StatHeaderText: < " + Day(1), screen);
        Assert.Contains("DayHeader: 5 of 10", screen);
    }

    [Fact]
    public void NewApiUserWithoutResultsGetsAnEmptyListAndNoChart()
    {
        SignIn("nora", "wait 1");
        string screen = Do("press UIPrimeController.GoSorobanStatPanel true", "wait 1", "press UIStatPanel.OnPieChart");
        // The all-time total written to the log is zero, and neither rows nor a chart appear.
        Assert.Contains("За всё время: 0", Output.ToString());
        Assert.DoesNotContain("Date: ", screen);
        Assert.DoesNotContain("filled", screen);
    }

    [Fact]
    public void AutoHomeworkAnswersAreCountedByDayAndSpeedForTheDayView()
    {
        SignIn("anna", "wait 1");
        var stat = UnityEngine.Object.FindObjectOfType<NewDataStat>();
        stat.GetData("Anna", 1, 0, 2, 1.4f);
        stat.SetSaveKey(true, true);
        foreach (bool right in new[] { true, false, true })
            Session.I.RequestWriteAutoHWResult(GameType.PlusMinus, null, 5, right ? 5 : 4);

        string screen = Do("press UIPrimeController.GoSorobanStatPanel true", "wait 1", "press UIStatPanel.OnStatForDay",
            "press UIChooseButton.PressedDigitToggle 2", "press UIDisplayData.UpdateView");
        // The day view's lines are joined with slashes so that speed, right and all are matched at
        // once: 2 right of 3 at speed 1.4.
        Assert.Contains("Speed: 1.4 / Right: 2 / All: 3", screen.Replace("\n  ", " / "));
        // The same right and all counts are stored as a float array under the day key.
        Assert.Equal(new[] { 2f, 3f }, PlayerPrefsX.GetFloatArray(stat._keyForDay));
    }

    [Fact]
    public void GuessNumberRowsAreReadForTheWeekAndPurgedAfterFourteenDays()
    {
        SignIn("anna", "wait 1");
        var db = Singleton<DBManager>.I;
        // Today's row has 2 correct answers, and each inserted row stores its age in days as its
        // correct-answer count. Field 3 therefore reads as the row's age.
        db.InsertGuessNumberScore("3", 1, 2, 0, 20f, 1f);
        foreach (int days in new[] { 8, 13, 15 })
            Exec("INSERT INTO GuessNumber (Token, PlayTimestamp, Digits, Capacity, CorrectAnswers, IncorrectAnswers, GameTime, ShowTime) " +
                 "VALUES (@t, @p, '1', 1, @d, 0, 20, 1)", days);

        // A 7-day window holds only today's row; a 30-day window holds all four.
        Assert.Equal(new[] { "2" }, db.GetGuessNumberScores(7).data.Select(d => d.fields[3]));
        Assert.Equal(new[] { "2", "8", "13", "15" }, db.GetGuessNumberScores(30).data.Select(d => d.fields[3]));
        db.TruncateStatistics();
        // The purge drops only the row older than 14 days.
        Assert.Equal(new[] { "2", "8", "13" }, db.GetGuessNumberScores(30).data.Select(d => d.fields[3]));
    }

    void Exec(string sql, int daysAgo)
    {
        using var conn = new SqliteConnection("URI=file:" + System.IO.Path.Combine(DataDir, "SoroboomDB.db"));
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.Parameters.Add(new SqliteParameter { ParameterName = "t", Value = Session.I.UserKey });
        // Unix milliseconds daysAgo days back, which is the value the age window reads.
        cmd.Parameters.Add(new SqliteParameter { ParameterName = "p", Value = DateTimeOffset.UtcNow.AddDays(-daysAgo).ToUnixTimeMilliseconds() });
        cmd.Parameters.Add(new SqliteParameter { ParameterName = "d", Value = daysAgo });
        cmd.ExecuteNonQuery();
    }
}
