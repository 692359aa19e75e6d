using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The in-process tests drive the engine's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start, as a user does, with a script of commands and its own PlayerPrefs file, and reads
/// what it prints.
/// </summary>
public sealed class Game
{
    /// <summary>A player who has finished the tutorial starts in the menu.</summary>
    public const string Returning = "\"TutorialCompleted\":1";
    public const string ContinueTutorial = "wait 1\ntap ContinueButton\nwait 0.5\n";
    /// <summary>Mines the first rock, then the diamond ore, from within reach of each.</summary>
    public const string MineBoth = "move 0 1 0.7\nwait 7\nmove 0 1 0.8\nmove 0 1 0.5\nwait 10\n";
    public const string WalkToFinish = "move 0 1 3.5\nwait 1\n";

    public string PrefsFile { get; } = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");
    public string Output { get; private set; } = "";

    public Game(string ints = null, string strings = "")
    {
        if (ints != null) File.WriteAllText(PrefsFile, $"{{\"Ints\":{{{ints}}},\"Floats\":{{}},\"Strings\":{{{strings}}}}}");
    }

    public Game Run(string script)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["PLAYERPREFS_FILE"] = PrefsFile;
        using Process process = Process.Start(start);
        process.StandardInput.Write(script);
        process.StandardInput.Close();
        Output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.DoesNotContain("[Exception]", Output);
        return this;
    }

    public string Prefs => File.ReadAllText(PrefsFile);

    /// <summary>What the n-th screen command printed.</summary>
    public string Screen(int n)
    {
        string block = Output.Split("--- screen ---")[n + 1];
        int end = block.IndexOf("\n> ", StringComparison.Ordinal);
        return end < 0 ? block : block.Substring(0, end);
    }

    /// <summary>The gnome's x, y and z.</summary>
    public static float[] Gnome(string screen) =>
        Regex.Match(screen, @"gnome: \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)").Groups.Values.Skip(1)
            .Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();

    public static int Collected(string screen) => int.Parse(Regex.Match(screen, @"Собрано (\d+) алмазов").Groups[1].Value);

    public static int[] Damages(string output) =>
        Regex.Matches(output, @"text FloatingDamageText\(Clone\): -(\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
}
