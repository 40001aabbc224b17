/*
 * Exercises small scene interactions by passing command strings to Do and searching the screen
 * text it returns, alongside direct reads of components found in the scene. The popup test checks
 * three things: queue order, the timed fade seen through the CanvasGroup alpha, and the order in
 * which callbacks fire. The other tests cover the hint's lifetime and the Hints setting, the
 * teacher's wave with its skip and return to rest, the tree's shake, and the gear's highlight.
 * Each test first enters through the guest flow or EnterSchool, and its later steps rely on that
 * scene being loaded.
 */
using UnityEngine;
using Xunit;

/// <summary>A30: the small interactions — popups queued and faded, hints, the teacher's hello and its skip, the tree, the gear.</summary>
public class InteractionTests : HostTest
{
    [Fact]
    public void PopupsQueueEachShownForItsTimeThenFaded()
    {
        Do("key Return", "press UIUserTypePanel.OnGuest", "press UIPrimeController.FeedbackToggle true", "set Message Hi", "set Email me@");
        // The first Send fails on the address that has no domain and raises the validation popup.
        // The second Send, with a full address, queues the sent popup behind it.
        string screen = Do("press UIFeedbackPanel.Send", "set Email me@school.test", "press UIFeedbackPanel.Send");
        Assert.Contains("[Popup]\n  Message: Please enter a valid e-mail address", screen);
        var fade = Object.FindObjectOfType<Popup>().GetComponent<CanvasGroup>();
        // A popup that has just been shown is fully opaque.
        Assert.Equal(1f, fade.alpha);

        // After 1.4 s the first popup is still up but partway through its fade.
        Assert.Contains("Message: Please enter a valid e-mail address", Do("wait 1.4"));
        Assert.InRange(fade.alpha, 0.01f, 0.99f);
        // Half a second later the second popup has taken its place, so a queued popup waits for
        // the one before it to finish.
        Assert.Contains("Message: Your message has been sent", Do("wait 0.5"));
        Assert.DoesNotContain("[Popup]", Do("wait 2"));

        string done = "";
        // Callbacks fire in the order the popups were shown, so done ends as "12"; a missing or
        // swapped callback would give a different string.
        PopupController.I.Show("first", 0.5f, callback: () => done += "1");
        PopupController.I.Show("second", 0.5f, callback: () => done += "2");
        Do("wait 3");
        Assert.Equal("12", done);
    }

    /// <summary>
    /// Logs in from the greeting and waits a second. It returns the screen text so callers can
    /// check the entry hint.
    /// </summary>
    string EnterSchool() => Do("key Return", "press FirebaseHelper.OnLogin", "wait 1");

    [Fact]
    public void HintShowsForItsTimeWhileHintsAreOn()
    {
        Assert.Contains("HintText: Tap a game to choose it", EnterSchool());
        Assert.DoesNotContain("HintText", Do("wait 2"));

        // Hints are switched off before opening PlusMinus, so going back through the marker shows
        // the game list without the hint.
        Do("press UIPublicPanel.ToggleSettings true", "toggle Hints off", "click PlusMinus", "wait 1");
        string screen = Do("click PlusMinusMarker");
        Assert.Contains("[gameTypePanel]", screen);
        Assert.DoesNotContain("HintText", screen);
        // Switching hints back on shows the hint at once, and the hint still expires on its own.
        Assert.Contains("HintText: Tap a game to choose it", Do("press UIPublicPanel.ToggleSettings true", "toggle Hints on"));
        Assert.DoesNotContain("HintText", Do("wait 3"));
    }

    [Fact]
    public void TeacherWavesOnClickOnceAtATimeAndTheWaveCanBeSkipped()
    {
        EnterSchool();
        var teacher = Object.FindObjectOfType<SorobanAnimator>();
        // Two clicks in a row start only one wave, and Skip is shown while the queue plays.
        Assert.Contains("[Skip]", Do("mouse Teacher OnMouseDown", "mouse Teacher OnMouseDown"));
        Assert.Equal("TriggerWave", teacher.GetComponent<Animator>().lastTrigger);
        Assert.True(teacher.PlayingQueue);
        Assert.False(Do("wait 2.5").Contains("[Skip]") || teacher.PlayingQueue);

        // A reaction that left him turned a little past his rest (at 0) eases him back the short way, then he rests.
        Do("mouse Teacher OnMouseDown");
        // A yaw of 330 is 30° short of 360. After the skip the yaw must lie between 331 and 355,
        // which shows he is turning up towards 360 rather than back down through 180.
        teacher.transform.localEulerAngles = new Vector3(0, 330, 0);
        Assert.DoesNotContain("[Skip]", Do("press UISkipAnimation.OnClick"));
        Assert.False(teacher.PlayingQueue);
        Assert.InRange(teacher.transform.localEulerAngles.y, 331f, 355f);
        Do("wait 3");
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, teacher.transform.localRotation));
    }

    [Fact]
    public void TreeShakesAndTheGearDropsItsHighlightOnClick()
    {
        EnterSchool();
        Transform tree = GameObject.Find("Tree").transform;
        Vector3 rest = tree.localPosition;
        Shell.Run("click Tree");
        Assert.True(tree.GetComponent<ParticleSystem>().isPlaying);
        Do("wait 0.3");
        Assert.Equal(rest, tree.localPosition);

        var gear = Object.FindObjectOfType<ThemesGear>();
        var highlight = gear.GetComponent<Renderer>();
        Do("mouse ThemesGear OnMouseOver");
        Assert.True(highlight.enabled);
        // The click disables the ThemesGear component itself, so a later hover no longer turns the
        // highlight renderer on.
        Do("click ThemesGear", "mouse ThemesGear OnMouseOver");
        Assert.False(highlight.enabled || gear.enabled);
    }
}
