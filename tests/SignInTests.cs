/*
 * Checks sign-in against the old and the new API, the guest path, blocked profiles, logging out
 * and leaving the app, mostly by searching the screen text returned after command strings.
 * ToSignIn holds the two presses that open the login form from the greeting. Static state such as
 * Session.IsNewApi and ApiHelper.token is read after each sign-in to tell which API answered. The
 * last theory sets that state by hand and calls SetUserCredentials directly, so it checks the role
 * and homework mapping without the UI.
 */
using Api;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>A2-A6 and A27: sign-in on both APIs, the guest, a blocked profile, logging out and leaving the app.</summary>
public class SignInTests : HostTest
{
    /// <summary>
    /// The greeting's start button, then the sign-in choice on the user-type panel.
    /// </summary>
    static readonly string[] ToSignIn = { "press UIGreetings.OnStartBtn", "press UIUserTypePanel.OnSignIn" };

    [Fact]
    public void OldApiSignInAppliesTheProfileAndFillsTheCredentialsNextTime()
    {
        // With only a user name, SignIn ends on the start menu; this account is an old-API student
        // with manual homework.
        string screen = SignIn("anna");
        Assert.Contains("[StartMenu]", screen);
        Assert.Contains("Nickname: Anna Berg", screen);
        var session = Session.I;
        Assert.False(Session.IsNewApi);
        Assert.False(session.IsGuest);
        Assert.Equal(5, session.RoleId);
        Assert.Equal(HomeworkType.Manual, session.HomeworkType);
        Assert.True(session.SettingsAvailable);

        // A restart follows, and the login form must then come up pre-filled from the stored
        // credentials.
        Engine.Quit();
        Engine.Reset();
        Scenes.Start();
        screen = Do(ToSignIn);
        Assert.Contains("Login: [anna@school.test]", screen);
        Assert.Contains("Password: [anna123]", screen);
    }

    [Fact]
    public void MalformedEmailAndWrongPasswordShowTheirMessages()
    {
        // An address without @ is refused in a confirm popup with the same generic message as a
        // wrong password.
        string screen = Do(ToSignIn[0], ToSignIn[1], "set Login anna-school.test", "set Password anna123",
            "press UIAuthorizationPanel.OnStartButton");
        Assert.Contains("[Confirm]", screen);
        Assert.Contains("Message: Wrong login or password", screen);

        // A well-formed address with a wrong password puts the message under the emptied password
        // field. IsNewApi is left true afterwards.
        screen = Do("press ConfirmPanel.Yes", "set Login anna@school.test", "set Password wrong",
            "press UIAuthorizationPanel.OnStartButton");
        Assert.Contains("Password: [] Wrong login or password", screen);
        Assert.DoesNotContain("[StartMenu]", screen);
        Assert.True(Session.IsNewApi);
    }

    [Fact]
    public void NewApiSignInUsesTheIssuedTokenForLaterRequests()
    {
        string screen = SignIn("nora");
        Assert.Contains("Nickname: Nora Lind", screen);
        Assert.True(Session.IsNewApi);
        // The token issued by the new API is kept both in ApiHelper and in the session.
        Assert.NotEmpty(ApiHelper.token);
        Assert.Equal(ApiHelper.token, Session.I.Token);

        JArray homework = null;
        // A later request goes through ApiHelper with that token. Run gives the callback time to
        // fire, and this student has two homework rows.
        ApiHelper.Get<JArray>("panel/homework/student", h => homework = h);
        Engine.Run(0.5f);
        Assert.Equal(2, homework.Count);
    }

    [Fact]
    public void GuestEntersTheStartMenuWithGuestCredentials()
    {
        // A failed sign-in (the new API tried too) quit before: no trace of it.
        string screen = Do(ToSignIn[0], ToSignIn[1], "set Login lee@school.test", "set Password wrong",
            "press UIAuthorizationPanel.OnStartButton", "press UIAuthorizationPanel.OnQuit", "press UIUserTypePanel.OnGuest");
        Assert.Contains("[StartMenu]", screen);
        Assert.True(Session.I.IsGuest);
        // A guest has settings hidden, the Guest name and the Guest auth mode.
        Assert.False(Session.I.SettingsAvailable);
        Assert.Equal("Guest", Session.I.UserName);
        Assert.Equal(AuthMode.Guest, FirebaseHelper.I.mode);
    }

    [Fact]
    public void ABlockedProfileShowsBlockStatusAndReturnsToTheUserType()
    {
        string screen = SignIn("lee");
        // Both profiles of the account are listed unchecked.
        Assert.Contains("Profile(Clone): ( ) Dan Lee", screen);
        Assert.Contains("Profile(Clone): ( ) Eva Lee", screen);

        // #2 picks the second clone of that name, which is the blocked profile.
        screen = Do("toggle Profile(Clone)#2");
        Assert.Contains("Message: This profile is blocked", screen);
        // Confirming the block message drops back to the user-type panel as a guest.
        screen = Do("press ConfirmPanel.Yes");
        Assert.Contains("[UserType]", screen);
        Assert.True(Session.I.IsGuest);
    }

    [Fact]
    public void LoggingOutAndQuittingTheSignInResetTheSessionToTheUserType()
    {
        SignIn("anna");
        // Exit from the start menu clears the session: the user is a guest again and the homework
        // type is None.
        string screen = Do("press StartMenu.Exit");
        Assert.Contains("[UserType]", screen);
        Assert.DoesNotContain("[StartMenu]", screen);
        Assert.True(Session.I.IsGuest);
        Assert.Equal(HomeworkType.None, Session.I.HomeworkType);

        // Quitting the login form returns to the user-type panel and leaves no form behind.
        screen = Do("press UIUserTypePanel.OnSignIn", "press UIAuthorizationPanel.OnQuit");
        Assert.Contains("[UserType]", screen);
        Assert.DoesNotContain("[Authorization]", screen);

        // A teacher without world time quits the games: "start" opens on the user type, not on the gallery.
        screen = Do("press UIUserTypePanel.OnSignIn", "set Login mia@school.test", "set Password mia123",
            "press UIAuthorizationPanel.OnStartButton", "press FirebaseHelper.OnLogin", "wait 3", "press GameSelection.OnQuit");
        Assert.Contains("[UserType]", screen);
        Assert.DoesNotContain("[Gallery]", screen);
        // No engine errors may have been logged anywhere along the way.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeavingShowsTheSchoolLinksAndAGuestOnThemQuits()
    {
        string screen = Do("press UIGreetings.ConfirmAndExit");
        // Leaving asks first. No goes back to the greeting, and the link button records the URL it
        // opened.
        Assert.Contains("Message: Are you sure?", screen);
        Assert.Contains("[Greetings]", Do("press ConfirmPanel.No"));
        Do("press UIGreetings.OpenDiscord");
        Assert.Contains("https://chat.example/invite", Application.OpenedUrls);

        // The first quit shows the ad panel instead of quitting. A link there opens but does not
        // quit; only the second quit request ends the app.
        screen = Do("press UIPrimeController.QuitApp");
        Assert.Contains("[adPanel]", screen);
        Assert.DoesNotContain("[Greetings]", screen);
        Do("press UIAdPanel.OnPL");
        Assert.Equal("https://pl.abacus-school.example/", Application.OpenedUrls[^1]);
        Assert.False(Application.QuitRequested);

        Do("press UIPrimeController.QuitApp");
        Assert.True(Application.QuitRequested);
    }

    /// <summary>The old API maps the role name (student = 5, else 0) and parses the homework type; the new API takes role_id.</summary>
    [Theory]
    [InlineData(false, "student", " Manual ", 5, HomeworkType.Manual)]
    [InlineData(false, "teacher", "AUTO", 0, HomeworkType.Auto)]
    [InlineData(false, "student", "", 5, HomeworkType.None)]
    [InlineData(true, "teacher", "auto", 2, HomeworkType.Manual)]
    public void CredentialsMapTheRoleAndTheHomeworkType(bool newApi, string role, string hwType, int roleId, HomeworkType homework)
    {
        // The token set by hand matches the chosen API. HomeworkType is preset to Manual, so the
        // new-API row proves hw_type is ignored there and the preset stays.
        Session.IsNewApi = newApi;
        ApiHelper.token = newApi ? "token" : string.Empty;
        Session.I.HomeworkType = HomeworkType.Manual;
        // role_id 2 counts only on the new API. On the old API, hw_type is matched ignoring spaces
        // and case, and an empty value gives None.
        Session.I.SetUserCredentials(new AuthUser { token = "t", name = "Kim", role = role, role_id = 2, hw_type = hwType });
        Assert.Equal(roleId, Session.I.RoleId);
        Assert.Equal(homework, Session.I.HomeworkType);
    }
}
