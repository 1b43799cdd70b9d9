using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as a user starts it: the start (host/) with a script of commands and a data
/// folder of its own. Each run loads the game's assemblies afresh, so nothing of a run is left for
/// the next.
/// </summary>
public sealed class GameRun
{
    public const string OfflineUrl = "http://127.0.0.1:9";

    public string DataDir { get; private set; }
    public string Output { get; private set; }
    public string Log { get; private set; }

    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A data folder whose tutorial is done, with the saved profile changed by edit.</summary>
    public static string PreparedDataDir(Action<JObject> edit = null)
    {
        // The profile is saved once the offline API check has failed, which takes real time.
        string dir = NewDataDir();
        string prefsPath = Path.Combine(dir, "prefs.json");
        GameRun first = Play("wait 1\n# saved\nquit\n", dir, onMark: (mark, output) =>
        {
            if (File.Exists(prefsPath) && File.ReadAllText(prefsPath).Contains("GameData")) return null;
            System.Threading.Thread.Sleep(20);
            return "wait 0.1\n# saved\n";
        });
        JObject prefs = first.Prefs;
        JObject data = first.Data;
        edit?.Invoke(data);
        prefs["GameData"] = data.ToString(Newtonsoft.Json.Formatting.None);
        prefs["IS_FIRST_LAUNCH"] = 0;
        File.WriteAllText(Path.Combine(first.DataDir, "prefs.json"), prefs.ToString());
        return first.DataDir;
    }

    /// <summary>Plays the script; before, if given, runs in the fresh game's load context first.
    /// At a line "# NAME" of the script (a comment to the start), onMark(NAME, output so far) runs
    /// and the commands it returns are played next.</summary>
    public static GameRun Play(string script, string dataDir = null, Action<Func<string, Type>> before = null, Func<string, string, string> onMark = null)
    {
        // The game's web requests run on the thread pool while the frames go on; the test runner
        // holds pool threads of its own, so there must be room for them.
        System.Threading.ThreadPool.SetMinThreads(16, 16);
        dataDir = dataDir ?? NewDataDir();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        // Without a server of the test's own, the game server's address is a closed port of this
        // machine, so the game plays offline.
        if (Environment.GetEnvironmentVariable("GAME_API_URL") == null) Environment.SetEnvironmentVariable("GAME_API_URL", OfflineUrl);
        var context = new RunContext();
        Func<string, Type> type = name =>
        {
            string[] parts = name.Split(',');
            return context.LoadFromAssemblyName(new AssemblyName(parts[1].Trim())).GetType(parts[0].Trim(), true);
        };
        before?.Invoke(type);
        var output = new StringWriter();
        var log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        try
        {
            type("Program, Host").GetMethod("Run").Invoke(null, new object[] { new Script(script, onMark, output), output });
        }
        finally
        {
            Console.SetError(error);
            if (Environment.GetEnvironmentVariable("GAME_API_URL") == OfflineUrl) Environment.SetEnvironmentVariable("GAME_API_URL", null);
        }
        return new GameRun { DataDir = dataDir, Output = output.ToString(), Log = log.ToString() };
    }

    public JObject Prefs
    {
        get { return JObject.Parse(File.ReadAllText(Path.Combine(DataDir, "prefs.json"))); }
    }

    /// <summary>The saved profile (GameData as the game stores it).</summary>
    public JObject Data
    {
        get { return JObject.Parse((string)Prefs["GameData"]); }
    }

    private sealed class Script : TextReader
    {
        private readonly System.Collections.Generic.List<string> _lines;
        private readonly Func<string, string, string> _onMark;
        private readonly StringWriter _output;

        public Script(string text, Func<string, string, string> onMark, StringWriter output)
        {
            _lines = new System.Collections.Generic.List<string>(text.Split('\n'));
            _onMark = onMark;
            _output = output;
        }

        public override string ReadLine()
        {
            if (_lines.Count == 0) return null;
            string line = _lines[0];
            _lines.RemoveAt(0);
            if (line.StartsWith("# ") && _onMark != null)
            {
                string more = _onMark(line.Substring(2), _output.ToString());
                if (!string.IsNullOrEmpty(more)) _lines.InsertRange(0, more.TrimEnd('\n').Split('\n'));
            }
            return line;
        }
    }

    /// <summary>The last screen printed so far.</summary>
    public static string LastScreen(string output)
    {
        int at = output.LastIndexOf("== screen", StringComparison.Ordinal);
        return at < 0 ? string.Empty : output.Substring(at);
    }

    /// <summary>Fighting as a player does: at each "# aim" mark, a look at the last screen: a story
    /// is read on, a new enemy's popups are closed, and a tap goes just ahead of the boss or of
    /// the first aircraft; then another look, until the screen shows the text stop or the looks
    /// run out.</summary>
    public static Func<string, string, string> Aim(string stop, int looks)
    {
        return (mark, output) =>
        {
            string screen = LastScreen(output);
            if (mark != "aim" || screen.Contains(stop) || looks-- <= 0) return null;
            string command = string.Empty;
            if (screen.Contains("[plot]")) command = "click nextButton\n";
            else if (screen.Contains("[newEntityPreviewPopup]")) command = "click newEntityPreviewPopup/_okButton\n";
            else if (screen.Contains("[newEnemyPopup]")) command = "click newEnemyPopup/_backButton\n";
            else
            {
                var aircraft = System.Text.RegularExpressions.Regex.Match(screen, @"aircraft boss\S* at \(([-\d.]+), ([-\d.]+)\)");
                float ahead = 0f;
                if (!aircraft.Success)
                {
                    aircraft = System.Text.RegularExpressions.Regex.Match(screen, @"aircraft \S+ at \(([-\d.]+), ([-\d.]+)\)");
                    ahead = 0.8f;
                }
                if (aircraft.Success)
                {
                    float x = float.Parse(aircraft.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) + ahead;
                    command = "tap " + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + aircraft.Groups[2].Value + "\n";
                }
            }
            return command + "wait 0.5\nscreen\n# aim\n";
        };
    }

    private sealed class RunContext : AssemblyLoadContext
    {
        private static readonly string[] Own = { "Host", "Game", "UnityEngine", "Sdks" };

        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(Own, name.Name) < 0) return null;
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }
    }
}
