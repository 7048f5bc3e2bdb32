using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Runs the player in a process of its own (PlayerProfile and several scripts keep static state),
/// on its own data folder, with the commands a person would type; returns what it printed.
/// </summary>
public static class PlayerRun
{
    /// <summary>A port nothing listens on: the game is offline.</summary>
    public const string Offline = "http://127.0.0.1:9";

    public static string NewData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "orbit-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string data, string commands, string server = Offline)
    {
        string dll = Path.Combine(AppContext.BaseDirectory, "Player.dll");
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { dll, "--data", data, "--server", server })
        {
            info.ArgumentList.Add(a);
        }
        using (var p = Process.Start(info))
        {
            var err = p.StandardError.ReadToEndAsync();
            var lines = commands.Split(new[] { '\n', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim());
            p.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(120000))
            {
                p.Kill();
            }
            return output;
        }
    }

    /// <summary>The printout of the last `screen` command.</summary>
    public static string LastScreen(string output)
    {
        int i = output.LastIndexOf("> screen", StringComparison.Ordinal);
        return i < 0 ? "" : output.Substring(i);
    }
}
