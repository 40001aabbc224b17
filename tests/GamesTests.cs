/*
 * Plays the games through host commands whose returned screen text is read, together with the
 * board's audio clip, the teacher's animator trigger and the requests logged to Output. Each
 * result is checked against these.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// A10, A11, A23: the addition/subtraction game, the multiplication game and the abacus, played from the start program
/// by a teacher of the seed (straight to the standard games, every multiplier unlocked).
/// </summary>
public class GamesTests : HostTest
{
    /// <summary>
    /// Takes the text after "Number: " on the line right below "[Board]" in a screen dump.
    /// </summary>
    static readonly Regex Board = new Regex(@"\[Board\]\n  Number: ([^\n]*)");

    /// <summary>
    /// These look the objects up again on each use, so they follow whatever is current.
    /// </summary>
    BoardController BoardCtrl => Object.FindObjectOfType<BoardController>();
    Animator Teacher => Object.FindObjectOfType<SorobanAnimator>().GetComponent<Animator>();
    AbacusController Abacus => DisplayController.I.abacus;

    /// <summary>Signs in, opens the school app and chooses the mode, then sets it up.</summary>
    void Choose(string mode, params string[] settings)
    {
        SignIn("mia", "wait 1", "press FirebaseHelper.OnLogin", "wait 2", "click " + mode, "wait 1");
        Do(settings);
    }

    /// <summary>
    /// Watches the board from the countdown's long beep until "=" asks for the answer: each number flashed (told
    /// apart by its own clip starting) with the name of that clip.
    /// </summary>
    List<(int number, string clip)> Flash()
    {
        var shown = new List<(int, string)>();
        AudioClip last = null;
        // Allows up to 500 waits of 0.1 s, about 50 s, before giving up.
        for (int i = 0; i < 500; i++)
        {
            // A screen with no board line gives empty text.
            string text = Board.Match(Do("wait 0.1")) is { Success: true } m ? m.Groups[1].Value : "";
            AudioClip clip = AudioController.I.ASource.clip;
            // Nothing is recorded until the "beep" clip plays; any other clip before it keeps last
            // null and the loop waiting.
            if (last == null)
            {
                last = clip?.name == "beep" ? clip : null;
                continue;
            }
            if (text == "=")
                return shown;
            // A number is taken only when the clip differs from the one in the previous sample, so
            // a number held on the board for several samples counts once. Non-numeric text is
            // skipped.
            if (clip != last && int.TryParse(text, out int n))
                shown.Add((n, clip.name));
            last = clip;
        }
        throw new Xunit.Sdk.XunitException("no '=' on the board");
    }

    [Fact]
    public void AdditionFlashesTheSequenceWithSpokenNumbersAndJudgesTheTypedSum()
    {
        Choose("PlusMinus", "press GameSettings.OnCapacityPress 1");
        Do("press ManualStarter.OnStartButton");
        var shown = Flash();
        Assert.Contains("[keyboardPanel]", Do());
        int sum = shown.Sum(x => x.number);

        string screen = Do("set Answer " + sum, "key Return");

        Assert.Equal(2, shown.Count);
        // Two-digit numbers spoken by place value, e.g. 47 as "40" then "7".
        Assert.All(shown, x => Assert.Equal(string.Join("_", NumberAudioEx.AudioSequence(x.number).Select(c => c.name)), x.clip));
        Assert.Contains("Number: " + sum, screen);
        Assert.Equal(Color.green, BoardCtrl.numberText.color);
        // The stat request is logged to Output with result=1 and the typed sum.
        Assert.Contains("result=1", Output.ToString());
        Assert.Contains("input_answer=" + sum, Output.ToString());
        Assert.Equal("TriggerHappy", Teacher.lastTrigger);
        Assert.Equal("right", AudioController.I.ASource.clip.name);
        // About 3 s after the answer the game returns to the soroban panel with its start button.
        screen = Do("wait 3");
        Assert.Contains("[sorobanPanel]", screen);
        Assert.Contains("StartButton: <Start>", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithRepeatAWrongAnswerReplaysTheSequenceWithoutUsingAGame()
    {
        Choose("PlusMinus", "press GameSettings.OnSpeedChange 11");
        Do("press ManualStarter.OnStartButton");
        var first = Flash();
        // One more than the sum is always a wrong answer.
        Do("set Answer " + (first.Sum(x => x.number) + 1), "key Return");
        Assert.Equal(Color.red, BoardCtrl.numberText.color);
        Assert.Equal("TriggerAngry", Teacher.lastTrigger);

        var again = Flash();
        Do("set Answer " + again.Sum(x => x.number), "key Return");

        // The replay shows the same numbers, and the right answer after a wrong one is logged with
        // result=0.
        Assert.Equal(first.Select(x => x.number), again.Select(x => x.number));
        Assert.Contains("result=0", Output.ToString());
        Assert.Contains("[sorobanPanel]", Do("wait 3"));
        Assert.Equal(2, Regex.Matches(Output.ToString(), "api/writeStat").Count);
    }

    [Fact]
    public void WithoutRepeatTheBoardShowsTheSumABadAnswerCountsAsMinusOneAndAnEmptyOneAsZero()
    {
        // OnRepeat leaves this game without repeat, so a wrong answer shows the sum and play moves
        // on.
        Choose("PlusMinus", "press GameSettings.OnSpeedChange 11", "press UISorobanPanel.OnRepeat",
            "press GameSettings.UpdateMultGameCount 1", "press ManualStarter.OnStartButton");
        int sum = Flash().Sum(x => x.number);
        // "x" is not a number and is logged as -1; the next game's empty answer is logged as 0.
        Do("set Answer x", "key Return");

        Assert.Contains("Number: " + sum, Do());
        Assert.Equal(Color.red, BoardCtrl.numberText.color);
        Assert.Contains("input_answer=-1", Output.ToString());
        Flash();
        Do("key Return");
        Assert.Contains("input_answer=0", Output.ToString());
        Assert.Contains("[sorobanPanel]", Do("wait 3"));
    }

    [Fact]
    public void EveryThirdRightAnswerInARowIsDancedAndTheGamesToPlayAreCounted()
    {
        Choose("PlusMinus", "press GameSettings.OnSpeedChange 11", "press GameSettings.UpdateMultGameCount 2");
        var reactions = new List<string>();
        Do("press ManualStarter.OnStartButton");
        for (int game = 0; game < 3; game++)
        {
            // Each pass plays one game with the right sum; three right in a row give Happy, Happy,
            // then Dance.
            Do("set Answer " + Flash().Sum(x => x.number), "key Return");
            reactions.Add(Teacher.lastTrigger);
        }

        Assert.Equal(new[] { "TriggerHappy", "TriggerHappy", "TriggerDance" }, reactions);
        Assert.Equal("SorobanDance", AudioController.I.ASource.clip.name);
        Assert.Contains("[sorobanPanel]", Do("wait 4"));
        Assert.Equal(3, Regex.Matches(Output.ToString(), "api/writeStat").Count);
    }

    [Fact]
    public void AtAFastSpeedNumbersAreTonesAndClosingInterruptsTheGame()
    {
        Choose("PlusMinus", "press GameSettings.OnCapacityPress 1", "press GameSettings.OnSpeedChange 11");
        // 3.3 s after start a number is on the board; at speed 11 its clip is the joined names
        // from NoteSequence, not spoken numbers.
        Do("press ManualStarter.OnStartButton", "wait 3.3");
        string tones = string.Join("_", NumberAudioEx.NoteSequence(int.Parse(Board.Match(Do()).Groups[1].Value)).Select(c => c.name));

        Assert.Equal(tones, AudioController.I.ASource.clip.name);
        string screen = Do("press UISorobanGamePanel.OnClose", "wait 3");
        Assert.Contains("[sorobanPanel]", screen);
        Assert.DoesNotContain("Number:", screen);
        // Closing mid-game clears the board and sends no stat.
        Assert.DoesNotContain("api/writeStat", Output.ToString());
    }

    /// <summary>The multiplication panel's answer field and what the abacus shows: its number and the factor.</summary>
    TMPro.TMP_InputField Product => UIPrimeController.I.sorobanMultiplyPanel.GetComponentInChildren<TMPro.TMP_InputField>();
    /// <summary>
    /// Joins the abacus number with the first factor text, so the test can see whether both change
    /// or stay.
    /// </summary>
    string Task => Abacus.currentNumber + Abacus.factorText[0].text;

    [Fact]
    public void MultiplicationCyclesTheFactorsOffersOneRetryAndCountsTheGames()
    {
        Choose("Multiply", "press GameSettings.MultiplierChange 1", "press GameSettings.UpdateShowTime 2",
            "press GameSettings.UpdateMultGameCount 1", "press ManualStarter.OnStartButton", "wait 1");
        // The first task multiplies by 2; after a right answer the next one multiplies by 3.
        Assert.EndsWith("Х 2", Task);
        Assert.True(Abacus.abacusColumns[0].gameObject.activeSelf);
        // Help, pressed 2.5 s in, hides the first abacus column and plays the "x2" clip; a right
        // product shows the column again.
        Do("wait 1.5", "press UISorobanMultiplyPanel.OnHelp");
        Assert.False(Abacus.abacusColumns[0].gameObject.activeSelf);
        Assert.Equal("x2", AudioController.I.ASource.clip.name);

        string screen = Do("set Product " + Abacus.currentNumber * 2, "key Return");
        Assert.Equal(Color.green, Product.textComponent.color);
        Assert.True(Abacus.abacusColumns[0].gameObject.activeSelf);
        // Count drops from 2 to 1 once the next task appears 3 s later.
        Assert.Contains("Count: 2", screen);
        screen = Do("wait 3");
        Assert.Contains("Count: 1", screen);
        string second = Task;
        Assert.EndsWith("Х 3", second);

        // A wrong product turns red and, after 3 s, gives the same task again with an empty field;
        // a second wrong one ends the games.
        Do("set Product 1", "key Return");
        Assert.Equal(Color.red, Product.textComponent.color);
        Do("wait 3");
        Assert.Equal(second, Task);
        Assert.Equal("", Product.text);
        Do("set Product 1", "key Return", "wait 3");

        screen = Do();
        Assert.Contains("Homework: <Homework>", screen);
        Assert.DoesNotContain("Product:", screen);
        // One writeMultStat request is logged, carrying factor=2 from the first task.
        Assert.Single(Regex.Matches(Output.ToString(), "api/writeMultStat"));
        Assert.Contains("factor=2", Output.ToString());
        // The right product came some three seconds after the number showed: the time used is sent with it.
        Assert.Contains("&time=3.00\n", Output.ToString());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheAbacusAnimatesTheNumberAGameSetsOnItsRods()
    {
        Choose("Multiply", "press GameSettings.OnCapacityPress 1", "press ManualStarter.OnStartButton", "wait 2");
        int number = Abacus.currentNumber;

        // The number must have two digits and equal the digits read from the columns left to
        // right.
        Assert.InRange(number, 10, 99);
        Assert.Equal(number, int.Parse(string.Concat(Abacus.abacusColumns.Select(c => c.currentDigit))));
        AbacusColumn ones = Abacus.abacusColumns.Last();
        int digit = number % 10;
        // The top bead leaves its place for a five; as many bottom beads as the rest rise by one place.
        Assert.Equal(digit >= 5 ? 0.2f : 0f, ones.top2bottomItems[0].transform.localPosition.y, 2);
        // For 47 the ones digit is 7, so the top bead sits at 0.2. Since 7 % 5 = 2, items 3 and 4
        // sit 0.2 lower, at 0.5 and 0.7, while items 5 and 6 stay at 1.1 and 1.3.
        for (int i = 0; i < 4; i++)
            Assert.Equal(0.2f * (i + 3) + 0.1f - (i < digit % 5 ? 0.2f : 0f), ones.top2bottomItems[i + 3].transform.localPosition.y, 2);
    }
}
