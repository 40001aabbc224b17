using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine.Networking;

/// <summary>
/// Base of the job tests: the web server stand-in on a free port of this machine (with its SMTP receiver), the
/// game's requests pointed at it, the scenes of the start program, and its typed commands.
/// </summary>
public abstract class HostTest : GameTest
{
    protected readonly WebApplication Server;
    protected readonly StringWriter Output = new StringWriter();
    protected readonly Shell Shell;
    protected readonly int SmtpPort = FreePort();

    protected HostTest()
    {
        Server = ServerApp.Build("http://127.0.0.1:0", null, SmtpPort);
        Server.StartAsync().GetAwaiter().GetResult();
        UnityWebRequest.ServerOverride = Server.Urls.First() + "/";
        System.Environment.SetEnvironmentVariable("GAME_SMTP", "127.0.0.1:" + SmtpPort);
        Shell = new Shell(Output);
        Scenes.Start();
    }

    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs the commands as typed at the start program, then returns what the screen shows.</summary>
    protected string Do(params string[] commands)
    {
        foreach (string command in commands)
            Shell.Run(command);
        return Shell.Screen();
    }

    /// <summary>
    /// Signs in from the greeting as name@school.test (or the whole login given) with the password name123, then runs
    /// the further commands; returns what the screen shows.
    /// </summary>
    protected string SignIn(string name, params string[] then) => Do(new[] { "press UIGreetings.OnStartBtn",
        "press UIUserTypePanel.OnSignIn", "set Login " + (name.Contains('@') ? name : name + "@school.test"),
        "set Password " + name.Split('@')[0] + "123", "press UIAuthorizationPanel.OnStartButton" }.Concat(then).ToArray());

    public override void Dispose()
    {
        Shell.Dispose();
        base.Dispose();
        Server.StopAsync().GetAwaiter().GetResult();
    }
}
