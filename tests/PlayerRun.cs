using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Runs the player in a process of its own (PlayerProfile and several scripts keep static state),
/// on its own data folder, with the commands a person would type; returns what it printed.
/// </summary>
public static class PlayerRun
{
    /// <summary>A port nothing listens on: the game is offline.</summary>
    public const string Offline = "http://127.0.0.1:9";

    /// <summary>Runs block pool threads while an in-process server answers on pool threads within the game's 5 s request timeout.</summary>
    static PlayerRun() => ThreadPool.SetMinThreads(16, 16);

    public static string NewData()
    {
        string dir = Path.Combine(Path.GetTempPath(), "orbit-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A new data folder with these PlayerPrefs: ints (bools as 1/0), floats and strings.</summary>
    public static string Seed(params (string key, object value)[] prefs)
    {
        var kinds = new[] { "ints", "floats", "strings" }.ToDictionary(k => k, k => new Dictionary<string, object>());
        foreach (var (k, v) in prefs)
        {
            kinds[v is float or double ? "floats" : v is string ? "strings" : "ints"][k] = v is bool b ? (b ? 1 : 0) : v;
        }
        string data = NewData();
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), JsonSerializer.Serialize(kinds));
        return data;
    }

    /// <summary>The saved PlayerPrefs file without whitespace, e.g. {"ints":{"BestScore":3,...</summary>
    public static string Prefs(string data) => string.Concat(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")).Where(c => !char.IsWhiteSpace(c)));

    /// <summary>The player on its data folder and server, with a fixed random seed so a run repeats.</summary>
    public static ProcessStartInfo StartInfo(string data, string server)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", data, "--server", server, "--seed", "1" })
        {
            info.ArgumentList.Add(a);
        }
        return info;
    }

    public static string Run(string data, string commands, string server = Offline)
    {
        var info = StartInfo(data, server);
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

    /// <summary>The printouts of every `screen` command, in order.</summary>
    public static string[] Screens(string output) => output.Split("> screen").Skip(1).ToArray();

    /// <summary>The printout of the last `screen` command.</summary>
    public static string LastScreen(string output)
    {
        int i = output.LastIndexOf("> screen", StringComparison.Ordinal);
        return i < 0 ? "" : output.Substring(i);
    }
}

/// <summary>
/// The player kept running for a person who looks before each move: Send types one command and
/// returns what it printed (read up to the echo of a numbered comment line typed after it).
/// </summary>
public sealed class PlayerSession : IDisposable
{
    Process _p;
    int _n;

    static PlayerSession() => ThreadPool.SetMinThreads(16, 16);

    public static PlayerSession Start(string data, string server = PlayerRun.Offline)
    {
        var info = PlayerRun.StartInfo(data, server);
        var s = new PlayerSession { _p = Process.Start(info) };
        s._p.ErrorDataReceived += (o, e) => { };
        s._p.BeginErrorReadLine();
        return s;
    }

    public string Send(string command)
    {
        string mark = "# mark " + ++_n, line;
        _p.StandardInput.Write(command + "\n" + mark + "\n");
        _p.StandardInput.Flush();
        var output = new System.Text.StringBuilder();
        while ((line = _p.StandardOutput.ReadLine()) != null && line != "> " + mark)
        {
            output.AppendLine(line);
        }
        return output.ToString();
    }

    public void Dispose()
    {
        _p.StandardInput.Close();
        if (!_p.WaitForExit(10000))
        {
            _p.Kill();
        }
        _p.Dispose();
    }
}
