using System;
using System.Collections.Generic;
using System.Threading;
using Api;
using Api.Types;
using UnityEngine;
using Xunit;

/// <summary>
/// New-API sign-in, the token, the unwrapping of replies and the feedback mail, against the
/// server stand-in and its SMTP receiver.
/// </summary>
public class ApiTests : HostTest
{
    [Fact]
    public void SignInGivesProfilesThenTheTokenLaterRequestsCarry()
    {
        List<Profile> wrong = null, profiles = null;
        AuthApi.Login("nora@school.test", "wrong", list => wrong = list);
        RunUntil(() => wrong != null);
        // Wrong credentials answer with an empty list rather than null.
        Assert.Empty(wrong);

        AuthApi.Login("nora@school.test", "nora123", list => profiles = list);
        RunUntil(() => profiles != null);
        Assert.Equal("Nora Lind", Assert.Single(profiles).name);
        Assert.NotEmpty(ApiHelper.transactionKey);

        bool answered = false;
        List<Homework> homework = null;
        // Before a profile is chosen the reply comes back as null, so the answered flag tells a
        // null reply apart from no reply yet.
        ApiHelper.Get<List<Homework>>("panel/homework/student", list => (answered, homework) = (true, list), "results");
        RunUntil(() => answered);
        Assert.Null(homework);

        Profile chosen = null;
        // Choosing a profile with the key from the sign-in sets ApiHelper.token to the chosen
        // profile's token, after which the same homework request succeeds.
        AuthApi.ProfileSelection(301, ApiHelper.transactionKey, profile => chosen = profile);
        RunUntil(() => chosen != null);
        Assert.Equal(chosen.token, ApiHelper.token);
        Assert.NotEmpty(ApiHelper.token);

        AccessStatus access = null;
        ApiHelper.Get<List<Homework>>("panel/homework/student", list => homework = list, "results");
        ApiHelper.Get<AccessStatus>("panel/students/cynotia", status => access = status, "");
        RunUntil(() => homework != null && access != null);
        Assert.Equal("S3", homework[0].game_topic);
        Assert.Equal(45, access.time);
    }

    [Fact]
    public void FeedbackMailReportsNullWhenSentAndTheErrorOtherwise()
    {
        string result = "pending", mails = null;
        MailSender.AutoInstance.Send("kid@school.test", "Kid", "feedback@abacus-school.example", "Soroban: Kid", "Hello", s => result = s);
        RunUntil(() => result != "pending");
        Assert.Null(result);
        Singleton<Session>.I.StartCoroutine(ApiHelper.SendRequest(ApiHelper.serverUrl + "mail", null, s => mails = s));
        RunUntil(() => mails != null);
        Assert.Contains("\"subject\":\"Soroban: Kid\"", mails);

        // Points the sender at the port FreePort gives, so the send is expected to fail and hand
        // the callback a non-empty error.
        Environment.SetEnvironmentVariable("GAME_SMTP", "127.0.0.1:" + FreePort());
        result = "pending";
        MailSender.AutoInstance.Send("kid@school.test", "Kid", "feedback@abacus-school.example", "s", "b", s => result = s);
        RunUntil(() => result != "pending");
        Assert.False(string.IsNullOrEmpty(result));
    }

    /// <summary>
    /// Steps the engine up to 500 times with 10 ms sleeps, about five seconds, then fails if the
    /// condition still does not hold.
    /// </summary>
    private static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
        {
            Engine.Step();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }
}
