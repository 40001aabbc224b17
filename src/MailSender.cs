using System;
using System.Net.Mail;

/// <summary>
/// Sends the feedback mails over SMTP to the host:port named by the setting GAME_SMTP
/// (default 127.0.0.1:2525).
/// </summary>
public class MailSender : Singleton<MailSender>
{
    /// <summary>
    /// Sends the mail, then callback gets null when it went out, or the error text.
    /// </summary>
    public void Send(string from, string userName, string to, string subject, string body, Action<string> callback)
    {
        string error = null;
        try
        {
            string[] server = (Environment.GetEnvironmentVariable("GAME_SMTP") ?? "127.0.0.1:2525").Split(':');
            using (var client = new SmtpClient(server[0], int.Parse(server[1])))
            using (var message = new MailMessage(new MailAddress(from, userName), new MailAddress(to)) { Subject = subject, Body = body })
                client.Send(message);
        }
        catch (Exception e)
        {
            error = e.GetBaseException().Message;
        }
        callback?.Invoke(error);
    }
}
