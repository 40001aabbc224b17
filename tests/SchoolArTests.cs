/*
 * Drives the AR card features through the command shell. Tests sign in with SignIn or load the AR
 * scene directly, then check screen text, the log collected in Output and objects in the scene.
 * The features covered are the gallery's paging and fade, and the earned-cards list. They also
 * include world cards unlocked through CardsManager, card animations placed under
 * ARManager.animations, and the hands demo stepping through a sum.
 */
using System.Linq;
using AR;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A24: the card gallery, the earned-cards list and a card's animation; A25: the hands demo in the AR scene.</summary>
public class SchoolArTests : HostTest
{
    [Fact]
    public void GalleryPagesTheIssuedCardsThenTheWorldsAndLoadsACardsAnimation()
    {
        SignIn("anna");
        string screen = Do("press StartMenu.Gallery", "wait 1");
        Assert.Contains("Name: Owl", screen);
        Assert.Contains("Progress: 4/4", screen);
        // The icon is requested from a platform folder inside the card's path, which shows up in
        // Output.
        Assert.Contains("ar-card/owl/Android/icon.png", Output.ToString());

        var gallery = Object.FindObjectOfType<UI.ARCardsPanel>();
        var fade = gallery.cardsPanel.GetComponent<CanvasGroup>();
        Do("press ARCardsPanel.ChangeCard 1");
        // Paging starts a fade, so the alpha is below 1 straight away and back at 1 a second
        // later.
        Assert.True(fade.alpha < 1);
        screen = Do("wait 1");
        Assert.Equal(1, fade.alpha);
        Assert.Contains("Name: Fox", screen);
        Assert.Contains("Progress: 2/4", screen);
        // Owl, Fox, the current card (Fox again), then the worlds' cards; paging wraps round.
        screen = Do("press ARCardsPanel.ChangeCard 2", "wait 1");
        Assert.Contains("Beads: 0", screen);
        Assert.DoesNotContain("Name:", screen);
        Assert.Contains("Name: Owl", Do("press ARCardsPanel.ChangeCard 3", "wait 1"));

        Do("press PuzzleManager.LoadAnimation 1", "wait 1");
        ARManager ar = gallery.puzzleManager.arManager;
        // Loading card 1 puts exactly one clone under animations, scaled up tenfold.
        Assert.Equal("OwlAnimation(Clone)", Assert.Single(ar.animations.Cast<Transform>()).name);
        Assert.Equal(Vector3.one * 10, ar.animations.GetChild(0).localScale);
        Do("press PuzzleManager.LoadAnimation 2");
        // Loading card 2 shows the lock object instead.
        Assert.True(ar.lockGameObject.activeSelf);
        // Without AR support the AR switch stays hidden and the camera off.
        Assert.False(gallery.puzzleManager.enableButton.activeSelf);
        Assert.False(ar.gameObject.activeSelf);
    }

    [Fact]
    public void EarnedCardsListEachCardOnceIssuedFirstWithItsProgress()
    {
        SignIn("anna");
        string screen = Do("press Session.LoadAR", "wait 1");
        // Carriage returns are stripped so the line breaks match. Each card is listed once, issued
        // before locked, and only the locked card shows a progress line.
        Assert.Contains("Title: Owl\n  Done: done\n  Title: Fox\n  Locked: locked\n  Progress: 2/4\n", screen.Replace("\r", ""));
        Assert.Equal(2, Object.FindObjectsOfType<UICardItem>().Length);
    }

    [Fact]
    public void NewApiCardsAreTheIssuedAndProcessingOnesWithTheTeachersMark()
    {
        SignIn("nora");
        string screen = Do("press StartMenu.Gallery", "wait 1");
        Assert.Contains("Name: Owl", screen);
        Assert.Contains("Name: Bear", Do("press ARCardsPanel.ChangeCard 1", "wait 1"));

        screen = Do("press Session.LoadAR", "wait 1");
        Assert.Contains("Title: Owl\n  Done: done\n  Title: Bear\n  Locked: locked\n  Progress: 1/4\n", screen.Replace("\r", ""));
    }

    [Fact]
    public void WorldCardCodesFindTheirBundleOnceTheCardIsEarned()
    {
        SignIn("anna");
        Do("press StartMenu.Gallery", "wait 1");
        var puzzles = Singleton<PuzzleManager>.I;
        // Code 65 gives no card until the first world's three flags in playerCards are all true;
        // after that it comes back marked fromFirebase with the title Sphinx.
        Assert.Null(puzzles.GetCard(65));

        CardsManager.I.playerCards[0] = new[] { true, true, true };
        CardResponse card = puzzles.GetCard(65);
        Assert.True(card.fromFirebase);
        Assert.Equal("Sphinx", card.title);
        puzzles.LoadAnimation(65);
        Engine.Run(1);
        Assert.Equal("SphinxAnimation(Clone)", Assert.Single(puzzles.arManager.animations.Cast<Transform>()).name);
    }
    [Fact]
    public void HandsPlayTheStepsOfTheSumThenReset()
    {
        // After 4 s the demo has reached the step where the sum is coloured on the rods.
        Do("press Session.LoadAR", "wait 1", "press TestHandsAnimation.Run", "wait 4");
        var animator = Object.FindObjectOfType<AbacusAnimator>();
        // The sum is shown in colour on its rods (their first earth bead), the rods before them plain.
        Assert.Equal(new[] { "Default", "Default", "Default", "Right", "Right" },
            animator.lockController.abacusColumns.Select(c => c.top2bottomItems[3].GetComponent<Renderer>().material?.name));
        Do("wait 16");

        string log = Output.ToString();
        // 12 is set first (ten, then two); 19 adds a ten, then 9 on the ones: 2 + 9 takes 1 and carries a ten.
        string[] raised = log.Split('\n').Where(l => l.StartsWith("log: hands: step")).Select(l => l.Substring(17).Trim()).ToArray();
        // Consecutive repeats are collapsed so that a step logged several times counts once. The
        // steps +10, +2, +10, -1 and +10 add up to 31, the total in the done line.
        string[] steps = raised.Where((s, i) => i == 0 || s != raised[i - 1]).ToArray();
        Assert.Equal(new[] { "+10", "+2", "+10", "-1", "+10" }, steps);
        Assert.Contains("log: hands: done, 31", log);
        Assert.StartsWith("r_hand_", animator.hands.rightHand.GetComponent<Animator>().lastState);
        // After done the abacus resets: the number and every column's digit are 0.
        Assert.Equal(0, animator.currentNumber);
        Assert.All(animator.lockController.abacusColumns, c => Assert.Equal(0, c.currentDigit));
    }

    [Fact]
    public void WithoutASessionACodeFindsItsBundleInTheArCodes()
    {
        Object.Destroy(Session.I.gameObject);
        SceneManager.LoadScene("AR");
        Engine.Run(0.5f);

        ARManager ar = Singleton<PuzzleManager>.I.arManager;
        // ARManager's object starts inactive, so it is switched on before the animation is loaded
        // into it.
        ar.gameObject.SetActive(true);
        Singleton<PuzzleManager>.I.LoadAnimation(1);
        Engine.Run(0.5f);

        Transform animations = ar.animations;
        Assert.Equal("OwlAnimation(Clone)", Assert.Single(animations.Cast<Transform>()).name);
    }
}
