/*
 * Plays guess-the-number and the olympiad through host commands and checks the scores they store,
 * then checks the olympic ladder and the answer pad directly.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>A12 guess the number, A13 the olympiad, and the rules they rest on.</summary>
public class GuessOlympicTests : HostTest
{
    /// <summary>A student with topic 30 signs in and puts off the homework due tomorrow for the standard games.</summary>
    string SignedInGames() => SignIn("pavel", "wait 1", "press FirebaseHelper.OnLogin", "wait 2", "press UIHomework.OnCancel", "wait 1");

    /// <summary>The number the abacus shows, while it shows one.</summary>
    static int Rods(string screen) => int.Parse(Regex.Match(screen, @"Rods: (\d+)").Groups[1].Value);

    [Fact]
    public void GuessTheNumberCountsTypedAnswersUntilTheTimeRunsOutAndKeepsTheRound()
    {
        SignedInGames();
        Do("click GuessNumber", "wait 1", "press GameSettings.OnCapacityPress 1", "press GameSettings.UpdateShowTime 2");
        string screen = Do("press ManualStarter.OnStartButton");
        Assert.Contains("Answer: []", screen);
        int shown = Rods(screen);
        // With a show time of 2, the number is hidden 2 s after start.
        Assert.DoesNotContain("Rods:", Do("wait 2"));
        // A right answer brings a new number at once.
        Assert.NotEqual(shown, Rods(Do("set Answer " + shown, "key Return")));
        Do("wait 0.5", "set Answer 100", "key Return");
        // The round ends about 20 s after start (2 + 0.5 + 17.5), with one right and one wrong
        // answer.
        screen = Do("wait 17.5");
        Assert.Contains("Message: Correct: 1 / Incorrect: 1", screen);
        Assert.Contains("[Settings]", screen);
        string[] row = DBManager.I.GetGuessNumberScores(1).data.Single().fields;
        // After the skipped first field, the stored row starts with all ten digits as the allowed
        // ones.
        Assert.Equal(new[] { "0123456789", "2", "1", "1", "20", "2" }, row.Skip(1));
    }

    [Fact]
    public void TheGuessedNumberUsesOnlyTheChosenDigitsAndDiffersFromTheLast()
    {
        Do("press UIGreetings.OnStartBtn", "press FirebaseHelper.OnLogin", "wait 1", "click GuessNumber", "wait 1", "press GameSettings.OnCapacityPress 1");
        // Only 3 and 8 are allowed, so each number shown is 33, 38, 83 or 88.
        DisplayController.I.gameSettings.UpdateThemes(new[] { 3, 8 });
        int last = Rods(Do("press ManualStarter.OnStartButton"));
        for (int i = 0; i < 8; i++)
        {
            Assert.Matches("^[38]{2}$", last.ToString());
            // Every next number differs from the last one, even after a right answer.
            int next = Rods(Do("set Answer " + last, "key Return", "wait 0.5"));
            Assert.NotEqual(last, next);
            last = next;
        }
        // A single allowed digit can only give one number: the round goes on with it. Each start makes a new game.
        IGame first = DisplayController.I.ManualStarter.game;
        // Waiting 20 s ends the round; with only 7 allowed, the one two-digit number is 77.
        Do("wait 20", "press UIThemesManager.OnThemeChoosen 7");
        Assert.Equal(77, Rods(Do("press ManualStarter.OnStartButton")));
        // Starting again makes a new game object, and with no other number possible, 77 repeats.
        Assert.NotSame(first, DisplayController.I.ManualStarter.game);
        Assert.Equal(77, Rods(Do("set Answer 77", "key Return", "wait 0.5")));
    }

    [Fact]
    public void TheOlympiadRunsItsSetsOnTheAnswerPadKeepsTheBestScoreAndShowsTheLadder()
    {
        SignedInGames();
        string screen = Do("click Olympic", "wait 2");
        Assert.Contains("GamesLeft: 5", screen);
        screen = Do("press ManualStarter.OnStartButton", "wait 4");
        for (int game = 0; game < 5; game++)
        {
            // Waits up to 40 × 0.5 s until the choice buttons show digits and the board shows a
            // signed sequence.
            for (int tries = 0; !Regex.IsMatch(screen, @"Choice1: <\d") || !screen.Contains("Number: +"); tries++)
            {
                Assert.True(tries < 40, screen);
                screen = Do("wait 0.5");
            }
            // The board line holds signed numbers such as "+3 -2", which int.Parse reads with
            // their signs.
            int sum = Regex.Match(screen, @"Number: (.*)").Groups[1].Value.Split(' ').Sum(int.Parse);
            // The first game picks a choice that is not the sum, using a negative lookahead; the
            // other four pick the sum, so 4 answers are right.
            string choice = Regex.Match(screen, @"(Choice\d): <" + (game == 0 ? "(?!" + sum + ">)\\d+" : sum.ToString()) + ">").Groups[1].Value;
            screen = Do("press UIOlympicInput.OnEnterNumber " + choice, "wait 0.5");
        }
        screen = Do("wait 6");
        // Playing all five games leaves the count shown unchanged.
        Assert.Contains("GamesLeft: 5", screen);
        // Topic 30 falls in the 21–52 band that gives olympic level 4, whose ladder holds the
        // student's best row with 4 right answers.
        object[] best = DBManager.I.GetOlympicLadder(4).Single();
        Assert.Equal("Pavel Orlov", best[0].ToString().Trim());
        Assert.Equal(4, System.Convert.ToInt32(best[1]));

        screen = Do("press UIOlympicPanel.OlympicStats", "wait 1");
        // The ladder lists the seeded leaders first, with the student third, carrying their own
        // score and the "you" mark.
        Assert.Matches(@"Name: Olga Sova\s+Correct: 15\s+Time: 58.1\s+LeaderMark: leader", screen);
        Assert.Matches(@"Position: 2\s+Name: Mia Kask", screen);
        Assert.Matches(@"Position: 3\s+Name: Pavel Orlov\s+Correct: 4\s+Time: [\d.]+\s+YouMark: you", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheOlympicLadderKeepsOneBestRowPerLevelCorrectAnswersFirst()
    {
        DBManager db = DBManager.I;
        // More right answers win, and among equal counts the shorter time wins. So 10 in 30 beats
        // 9 in 20 and 10 in 31, then 10 in 29.5 replaces it, and 11 in 40 replaces that.
        db.InsertOlympicScore(5, 10, 30f);
        db.InsertOlympicScore(5, 9, 20f);
        db.InsertOlympicScore(5, 10, 31f);
        Assert.Equal(new[] { "10 30" }, Rows(db, 5));
        db.InsertOlympicScore(5, 10, 29.5f);
        Assert.Equal(new[] { "10 29.5" }, Rows(db, 5));
        db.InsertOlympicScore(5, 11, 40f);
        // Level 4 keeps its own separate row.
        db.InsertOlympicScore(4, 3, 50f);
        Assert.Equal(new[] { "11 40" }, Rows(db, 5));
        Assert.Equal(new[] { "3 50" }, Rows(db, 4));
    }

    static string[] Rows(DBManager db, int level) =>
        db.GetOlympicLadder(level).Select(r => r[1] + " " + System.Convert.ToSingle(r[2]).ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    [Theory]
    [InlineData(0)]
    [InlineData(47)]
    [InlineData(452)]
    public void TheAnswerPadHoldsTheRightAnswerOnceAmongSixDistinctChoices(int answer)
    {
        UIOlympicInput pad = UIPrimeController.I.olympicInputPanel;
        pad.gameObject.SetActive(true);
        var places = new System.Collections.Generic.HashSet<int>();
        // A hundred rounds make it very likely that every one of the six places is hit.
        for (int round = 0; round < 100; round++)
        {
            pad.SetCorrectAnswer(answer);
            // All six choices are read from the pad's text fields, including inactive ones.
            int[] choices = pad.GetComponentsInChildren<TextMeshProUGUI>(true).Select(t => int.Parse(t.text)).ToArray();
            Assert.Equal(6, choices.Distinct().Count());
            Assert.Single(choices, answer);
            Assert.All(choices, c => Assert.True(c >= 0));
            places.Add(System.Array.IndexOf(choices, answer));
        }
        // The right answer may stand on any of the six buttons, the last one too.
        Assert.Equal(6, places.Count);
    }
}
