using UnityEngine;
using Xunit;

/// <summary>A30: the small interactions — popups queued and faded, hints, the teacher's hello and its skip, the tree, the gear.</summary>
public class InteractionTests : HostTest
{
    [Fact]
    public void PopupsQueueEachShownForItsTimeThenFaded()
    {
        Do("key Return", "press UIUserTypePanel.OnGuest", "press UIPrimeController.FeedbackToggle true", "set Message Hi", "set Email me@");
        string screen = Do("press UIFeedbackPanel.Send", "set Email me@school.test", "press UIFeedbackPanel.Send");
        Assert.Contains("[Popup]\n  Message: Please enter a valid e-mail address", screen);
        var fade = Object.FindObjectOfType<Popup>().GetComponent<CanvasGroup>();
        Assert.Equal(1f, fade.alpha);

        Assert.Contains("Message: Please enter a valid e-mail address", Do("wait 1.4"));
        Assert.InRange(fade.alpha, 0.01f, 0.99f);
        Assert.Contains("Message: Your message has been sent", Do("wait 0.5"));
        Assert.DoesNotContain("[Popup]", Do("wait 2"));
    }
}
