using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>A12 guess the number, A13 the olympiad, and the rules they rest on.</summary>
public class GuessOlympicTests : HostTest
{
    [Fact]
    public void TheOlympicLadderKeepsOneBestRowPerLevelCorrectAnswersFirst()
    {
        DBManager db = DBManager.I;
        db.InsertOlympicScore(5, 10, 30f);
        db.InsertOlympicScore(5, 9, 20f);
        db.InsertOlympicScore(5, 10, 31f);
        Assert.Equal(new[] { "10 30" }, Rows(db, 5));
        db.InsertOlympicScore(5, 10, 29.5f);
        Assert.Equal(new[] { "10 29.5" }, Rows(db, 5));
        db.InsertOlympicScore(5, 11, 40f);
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
        for (int round = 0; round < 20; round++)
        {
            pad.SetCorrectAnswer(answer);
            int[] choices = pad.GetComponentsInChildren<TextMeshProUGUI>(true).Select(t => int.Parse(t.text)).ToArray();
            Assert.Equal(6, choices.Distinct().Count());
            Assert.Single(choices, answer);
            Assert.All(choices, c => Assert.True(c >= 0));
        }
    }
}
