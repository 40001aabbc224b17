// Stand-in of the game's web server: the console start. Options: --urls (default
// http://127.0.0.1:5080) and --smtp-port (default 2525, 0 = no SMTP receiver).
internal static class Program
{
    private static async Task Main(string[] args)
    {
        string url = "http://127.0.0.1:5080";
        int smtpPort = 2525;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--urls") url = args[++i];
            else if (args[i] == "--smtp-port") smtpPort = int.Parse(args[++i]);
        }

        var app = ServerApp.Build(url, null, smtpPort);
        await app.StartAsync();
        Console.WriteLine($"Server ready on {string.Join(", ", app.Urls)}" + (smtpPort > 0 ? $", SMTP on 127.0.0.1:{smtpPort}" : ""));
        await app.WaitForShutdownAsync();
    }
}
