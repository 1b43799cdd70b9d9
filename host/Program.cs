// The start: plays the host's part (Unity is not here). It builds the start scene, registers the
// "demo" scene, runs frames of simulated time and delivers the user's input, read as commands
// from a script file or from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The first argument is a script of commands; with no argument, commands come from
        // standard input.
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        Run(input, Console.Out);
        return 0;
    }

    /// <summary>Starts the game and plays the commands until they end or the game quits.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        // The scenes are registered before the start scene loads.
        Scenes.Register();
        Engine.LoadScene(Scenes.Start);
        string line;
        // The loop ends at the end of input, on a "quit" command, or once the engine has been
        // asked to quit.
        while (!Engine.quitRequested && (line = input.ReadLine()) != null)
        {
            // Words are split on spaces. Blank lines and lines beginning with "#" are skipped.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            try
            {
                // Execute returns false only for "quit".
                if (!Execute(words, output)) break;
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Bad numbers, unknown key names and missing arguments (words[1] past the end) are
                // reported with "? " and play goes on; any other exception ends the run.
                output.WriteLine("? " + line.Trim() + ": " + e.Message);
            }
        }
        // Reached only when the loop ends normally.
        PlayerPrefs.Save();
    }

    private static float Number(string word)
    {
        // Invariant culture, so "0.5" parses in every locale and "1,5" throws a FormatException
        // that the loop reports.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static bool Execute(string[] words, TextWriter output)
    {
        switch (words[0])
        {
            case "wait":
                // Runs the engine for that many seconds of simulated time.
                Engine.Run(Number(words[1]));
                return true;
            case "click":
                // The remaining words are joined again, so a name with spaces works, as "click
                // weapon slot".
                Click(string.Join(" ", words.Skip(1)), output);
                // One frame runs after each input, so its effects show before the next command.
                Engine.Step();
                return true;
            case "tap":
                Camera camera = Camera.main;
                // The command takes world x and y, and the main camera converts them to a screen
                // point.
                Input.Tap(camera.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), 0f)));
                Engine.Step();
                return true;
            case "key":
                // Key names ignore case, so "escape" works; an unknown name throws an
                // ArgumentException.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                Engine.Step();
                return true;
            case "pause":
                // Only "on" gives true; any other word gives false.
                Engine.Broadcast("OnApplicationPause", words[1] == "on");
                Engine.Step();
                return true;
            case "focus":
                Engine.Broadcast("OnApplicationFocus", words[1] == "on");
                Engine.Step();
                return true;
            case "screen":
                Display.Print(output);
                return true;
            case "quit":
                Application.Quit();
                return false;
            default:
                output.WriteLine("? unknown command: " + words[0]);
                return true;
        }
    }

    /// <summary>A touch on the Button or Toggle that a player sees under that name or path.</summary>
    private static void Click(string path, TextWriter output)
    {
        // The name matches a whole path or its end after a slash: "_okButton" matches
        // ".../victory/_okButton", but "Button" does not.
        List<Selectable> found = Display.VisibleSelectables()
            .Where(s => s is Button || s is Toggle)
            .Where(s => Display.PathOf(s.transform) == path || Display.PathOf(s.transform).EndsWith("/" + path))
            .ToList();
        if (found.Count == 0)
        {
            output.WriteLine("? nothing to click: " + path);
            return;
        }
        if (found.Count > 1)
        {
            // Every matching full path is listed, so the command can be repeated with a longer
            // path.
            output.WriteLine("? " + path + " is ambiguous: " + string.Join(", ", found.Select(s => Display.PathOf(s.transform))));
            return;
        }
        // A disabled control is reported and not clicked.
        if (!found[0].IsInteractable())
        {
            output.WriteLine("? " + path + " is not interactable");
            return;
        }
        EventSystem.Click(found[0].gameObject);
    }
}
