using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the example's scene as the program does: this process is the host; a second player is
/// the example program itself in another process, fed typed lines.
/// </summary>
public class Play : IDisposable
{
    public Play()
    {
        PlayerPrefs.DeleteAll();
        Scene.Build();
    }

    public void Dispose()
    {
        NetworkUIManager.Singleton.LeaveClicked();
        EngineLoop.Reset();
    }

    public static void Host(string name = "Alice")
    {
        Program.Play("type Name " + name);
        Program.Play("click Host");
        Until(() => ClientPlayer.localPlayer != null);
        Frames(0.1f);
    }

    /// <summary>
    /// The host's copy of a second player, spawned as the spawnPlayer message spawns it, standing
    /// at the given place.
    /// </summary>
    public static ClientPlayer Other(Vector3 at)
    {
        ClientPlayer.Spawn(2, "Bob", at, 2, Application.version, CSteamID.Nil, false);
        ClientPlayer other = ClientPlayer.List[2];
        other.transform.position = other.nonLocalPlayer.nextPosition = at;
        return other;
    }

    /// <summary>
    /// Turns the local player's view level toward a point.
    /// </summary>
    public static void Aim(Vector3 at)
    {
        Transform rig = ClientPlayer.localPlayer.controller.cam;
        rig.forward = Vector3.Scale(at - rig.position, new Vector3(1, 0, 1));
    }

    /// <summary>
    /// Runs real-time frames until the condition holds.
    /// </summary>
    public static void Until(Func<bool> condition, float seconds = 15)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Program.Frame();
        }
    }

    /// <summary>
    /// Runs game time as fast as the machine goes.
    /// </summary>
    public static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 1 / 60f)
            EngineLoop.Frame(1 / 60f);
    }

    /// <summary>
    /// A player who joins from another process by this machine's address.
    /// </summary>
    public sealed class Joiner : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Joiner(string name)
        {
            process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            Send("type Name " + name);
            Send("type Address 127.0.0.1");
            Send("click Join");
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Send(string line) => process.StandardInput.WriteLine(line);

        /// <summary>
        /// Looks at the joiner's screen every half second until it shows the text.
        /// </summary>
        public void Sees(string text)
        {
            Stopwatch asked = null;
            Until(() =>
            {
                if (asked == null || asked.Elapsed.TotalSeconds > 0.5)
                {
                    Send("screen");
                    asked = Stopwatch.StartNew();
                }
                return Output.Contains(text);
            });
        }

        public void Dispose()
        {
            Send("quit");
            if (!process.WaitForExit(5000))
                process.Kill();
        }
    }
}
