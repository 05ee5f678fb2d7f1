/*
 * Loads saved preferences, builds the scene and runs one frame so the built behaviours get Start,
 * then plays one command per line of standard input until input ends or the application quits. Bad
 * arguments print the usage text, and preferences are saved after every line, failed or not.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the game and plays it by commands read from standard input, one a line.
/// </summary>
public static class Program
{
    private const string Usage = "commands: click NAME | drag DX DY | key NAME | wait SECONDS | screen W H | menu NAME ITEM | set NAME FIELD VALUE | show";

    public static void Main()
    {
        PlayerPrefs.Load("playerprefs.txt");
        Scene.Build();
        Engine.Frame(Scene.FrameTime);
        Console.WriteLine(Usage);
        string line;
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            // At most three words, so in "set Game Field some value" the rest, "Field some value",
            // stays whole for Execute to split again.
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                Execute(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidCastException)
            {
                // Reached on a missing word, a bad number, an unknown key or enum name, or a value
                // that cannot be converted; other exceptions leave Main.
                Console.WriteLine(Usage);
            }
            PlayerPrefs.Save();
        }
    }

    private static void Execute(string[] words)
    {
        switch (words.Length == 0 ? string.Empty : words[0])
        {
            case "":
                break;
            case "click":
                // Rejoins all words after the command, so "click Main Camera" looks up "Main
                // Camera".
                Console.WriteLine(Scene.Click(string.Join(" ", words, 1, words.Length - 1)) ? "clicked" : "no active object of that name");
                break;
            case "drag":
                Scene.Drag(Number(words[1]), Number(words[2]));
                break;
            case "key":
                Scene.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "wait":
                Scene.Run(Number(words[1]));
                break;
            case "screen":
                // The cast truncates: "800.9" gives 800.
                Screen.width = (int)Number(words[1]);
                Screen.height = (int)Number(words[2]);
                Engine.Frame(Scene.FrameTime);
                break;
            case "menu":
                Console.WriteLine(Scene.Menu(words[1], words[2]) ? "done" : "no such menu item");
                break;
            case "set":
                var field = words[2].Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                Console.WriteLine(Scene.Set(words[1], field[0], field[1]) ? "done" : "no such field");
                break;
            case "show":
                Console.Write(Scene.Show());
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
    }

    private static float Number(string word)
    {
        // Invariant culture, so "0.5" reads alike on every locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
