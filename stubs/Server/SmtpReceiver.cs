// Stand-in of the game's web server: the small SMTP receiver (127.0.0.1) that keeps the feedback
// mails the game sends (HELO/EHLO, MAIL FROM, RCPT TO, DATA, QUIT), prints a line per mail and
// hands them to GET mail. Base64 and quoted-printable bodies and encoded subjects are decoded.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

internal sealed class SmtpReceiver(int port, Store store) : BackgroundService
{
    private readonly TcpListener listener = new(IPAddress.Loopback, port);

    public override Task StartAsync(CancellationToken cancellationToken)
    {
        listener.Start();
        return base.StartAsync(cancellationToken);
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        await base.StopAsync(cancellationToken);
        listener.Stop();
    }

    protected override async Task ExecuteAsync(CancellationToken stop)
    {
        try
        {
            while (true) _ = Serve(await listener.AcceptTcpClientAsync(stop), stop);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async Task Serve(TcpClient client, CancellationToken stop)
    {
        using var _ = client;
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.UTF8);
        var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
        string from = "", line;
        var to = new List<string>();
        try
        {
            await writer.WriteLineAsync("220 localhost SMTP ready");
            while ((line = await reader.ReadLineAsync(stop)) != null)
            {
                switch (line.Split(' ', 2)[0].ToUpperInvariant())
                {
                    case "HELO":
                    case "EHLO":
                    case "NOOP":
                        await writer.WriteLineAsync("250 OK");
                        break;
                    case "MAIL":
                        from = Address(line);
                        to.Clear();
                        goto case "NOOP";
                    case "RCPT":
                        to.Add(Address(line));
                        goto case "NOOP";
                    case "RSET":
                        from = "";
                        to.Clear();
                        goto case "NOOP";
                    case "DATA":
                        await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                        var data = new StringBuilder();
                        while ((line = await reader.ReadLineAsync(stop)) != null && line != ".")
                            data.Append(line.StartsWith('.') ? line[1..] : line).Append('\n');
                        var mail = Parse(from, string.Join(", ", to), data.ToString());
                        lock (store) store.Mails.Add(mail);
                        Console.WriteLine($"Mail from {mail.from} to {mail.to}: {mail.subject}");
                        goto case "NOOP";
                    case "QUIT":
                        await writer.WriteLineAsync("221 Bye");
                        return;
                    default:
                        await writer.WriteLineAsync("502 Command not implemented");
                        break;
                }
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException)
        {
        }
    }

    private static string Address(string line)
    {
        var m = Regex.Match(line, "<([^>]*)>");
        return m.Success ? m.Groups[1].Value : line[(line.IndexOf(':') + 1)..].Trim();
    }

    private static Mail Parse(string from, string to, string message)
    {
        int split = message.IndexOf("\n\n", StringComparison.Ordinal);
        string head = Regex.Replace(split < 0 ? message : message[..split], @"\n[ \t]+", " ");
        string body = split < 0 ? "" : message[(split + 2)..];
        string Header(string name) =>
            Regex.Match(head, $@"^{name}:[ \t]*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();

        var encoding = Charset(Regex.Match(Header("Content-Type"), @"charset=""?([\w-]+)", RegexOptions.IgnoreCase).Groups[1].Value);
        body = Header("Content-Transfer-Encoding").ToLowerInvariant() switch
        {
            "base64" => encoding.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", ""))),
            "quoted-printable" => encoding.GetString(QuotedPrintable(body, false)),
            _ => body,
        };
        string subject = Regex.Replace(Regex.Replace(Header("Subject"), @"\?=\s+=\?", "?==?"), @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=",
            m => Charset(m.Groups[1].Value).GetString(m.Groups[2].Value is "B" or "b"
                ? Convert.FromBase64String(m.Groups[3].Value)
                : QuotedPrintable(m.Groups[3].Value, true)));
        return new Mail(from, to, subject, body.TrimEnd('\n'));
    }

    private static Encoding Charset(string name)
    {
        try
        {
            return name == "" ? Encoding.UTF8 : Encoding.GetEncoding(name);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8;
        }
    }

    /// <summary>Quoted-printable to bytes; in an encoded subject word '_' is a space.</summary>
    private static byte[] QuotedPrintable(string text, bool word)
    {
        var bytes = new List<byte>();
        text = text.Replace("=\n", "");
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '=' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
            {
                bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                i += 2;
            }
            else
            {
                bytes.AddRange(Encoding.UTF8.GetBytes(word && text[i] == '_' ? " " : text[i].ToString()));
            }
        }
        return bytes.ToArray();
    }
}
