using Xunit;

/// <summary>A1: the app starts on the greeting panel with the version; Start or Enter goes on to the user type.</summary>
public class StartTests : HostTest
{
    [Fact]
    public void GreetingShowsTheVersionAndStartLeadsToTheUserType()
    {
        string screen = Do();
        Assert.Contains("[Greetings]", screen);
        Assert.Contains("Version: 2.0.0", screen);

        screen = Do("key Return");
        Assert.DoesNotContain("[Greetings]", screen);
        Assert.Contains("[UserType]", screen);
        Assert.Equal("127.0.0.1", Session.I.myIP);
    }
}
