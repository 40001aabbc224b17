using System;
using System.Collections;
using System.Net.Mail;
using System.Threading.Tasks;

/// <summary>
/// Sends the feedback mails over SMTP to the host:port named by the setting GAME_SMTP
/// (default 127.0.0.1:2525).
/// </summary>
public class MailSender : Singleton<MailSender>
{
    /// <summary>
    /// Sends off the main thread; on a later frame callback gets null when the mail went out, or
    /// the error text.
    /// </summary>
    public void Send(string from, string userName, string to, string subject, string body, Action<string> callback)
    {
        Task task = Task.Run(() =>
        {
            string[] server = (Environment.GetEnvironmentVariable("GAME_SMTP") ?? "127.0.0.1:2525").Split(':');
            using (var client = new SmtpClient(server[0], int.Parse(server[1])))
            using (var message = new MailMessage(new MailAddress(from, userName), new MailAddress(to)) { Subject = subject, Body = body })
                client.Send(message);
        });
        StartCoroutine(WaitSent(task, callback));
    }

    private IEnumerator WaitSent(Task task, Action<string> callback)
    {
        while (!task.IsCompleted)
            yield return null;
        callback?.Invoke(task.Exception?.GetBaseException().Message);
    }
}
