using System.Linq;
using AR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A25: the hands demo in the AR scene; A24's card fields and the code-to-bundle lookup.</summary>
public class SchoolArTests : HostTest
{
    [Fact]
    public void HandsPlayTheStepsOfTheSumThenReset()
    {
        Do("press Session.LoadAR", "wait 1", "press TestHandsAnimation.Run", "wait 20");

        string log = Output.ToString();
        // 12 is set first (ten, then two); 19 adds a ten, then 9 on the ones: 2 + 9 takes 1 and carries a ten. A step
        // waiting for its busy hand is raised again when the other hand ends its move.
        string[] raised = log.Split('\n').Where(l => l.StartsWith("log: hands: step")).Select(l => l.Substring(17).Trim()).ToArray();
        string[] steps = raised.Where((s, i) => i == 0 || s != raised[i - 1]).ToArray();
        Assert.Equal(new[] { "+10", "+2", "+10", "-1", "+10" }, steps);
        Assert.Contains("log: hands: done, 31", log);
        var animator = Object.FindObjectOfType<AbacusAnimator>();
        Assert.StartsWith("r_hand_", animator.hands.rightHand.GetComponent<Animator>().lastState);
        Assert.Equal(0, animator.currentNumber);
        Assert.All(animator.lockController.abacusColumns, c => Assert.Equal(0, c.currentDigit));
    }

    [Fact]
    public void CardFieldsFollowTheApi()
    {
        var card = new CardResponse
        {
            ar_code = 2, ar_card = 65, name = "Fox", title = "Fox card", url = "ar-card/fox/Android/fox", icons = "fox.png",
            puzzles = new[] { 1, 0, 1, 0 }, puzzle = new int[0], pazzle = new[] { 1, 1, 1 }, data = 5, issued = false,
        };
        Assert.Equal(68, card.ARCode);
        Assert.Equal("Fox", card.Title);
        Assert.True(card.Issued);
        Assert.Equal("fox.png", card.Icons);
        Assert.Equal("ar-card/fox/Android/fox", card.Bundle);
        Assert.Equal(2, card.NonZeroCount);
        try
        {
            Session.IsNewApi = true;
            card.url = "fox";
            Assert.Equal(2, card.ARCode);
            Assert.Equal("Fox card", card.Title);
            Assert.False(card.Issued);
            Assert.Equal("ar-card/fox/Android/icon.png", card.Icons);
            Assert.Equal("ar-card/fox/Android/fox", card.Bundle);
            Assert.Equal(3, card.NonZeroCount);
        }
        finally
        {
            Session.IsNewApi = false;
        }
    }

    [Fact]
    public void WithoutASessionACodeFindsItsBundleInTheArCodes()
    {
        Object.Destroy(Session.I.gameObject);
        SceneManager.LoadScene("AR");
        Engine.Run(0.5f);

        ARManager ar = Singleton<PuzzleManager>.I.arManager;
        ar.gameObject.SetActive(true);
        Singleton<PuzzleManager>.I.LoadAnimation(1);
        Engine.Run(0.5f);

        Transform animations = ar.animations;
        Assert.Equal("OwlAnimation(Clone)", Assert.Single(animations.Cast<Transform>()).name);
    }
}
