using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene afresh and plays it by the same clicks and frames as the example.
/// </summary>
public static class Play
{
    public static LevelBehaviour Start(params string[] results)
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        for (int i = 0; i < results.Length; i++)
        {
            PlayerPrefs.SetString("Level" + (i + 1), results[i]);
        }
        return Restart();
    }

    /// <summary>
    /// A new scene over the saved data, as when the game is started again.
    /// </summary>
    public static LevelBehaviour Restart()
    {
        Engine.Reset();
        typeof(UserData).GetField("SettingsChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        UserData.Load();
        UserData.IsSoundOn = UserData.IsMusicOn = true;
        UserData.LanguageId = 0;
        UserData.Orientation = ScreenOrientation.Portrait;
        Application.HasQuit = false;
        Screen.width = 600;
        Screen.height = 960;
        Screen.orientation = ScreenOrientation.Portrait;
        var game = Scene.Build();
        Engine.Frame(Scene.FrameTime);
        return game;
    }

    /// <summary>
    /// Opens level select, starts the level and waits for its mix to be played.
    /// </summary>
    public static LevelBehaviour Level(int level, params string[] results)
    {
        var game = Start(results.Length > 0 ? results : Solved(level - 1));
        Scene.Click("NewGameButton");
        Scene.Click("Level" + level);
        Scene.Run(0.6f + 0.5f * Finder.Table[game.Cube.Source.Hash]);
        return game;
    }

    public static string[] Solved(int levels)
    {
        return Enumerable.Range(1, levels).Select(i => i + ",3,100,50").ToArray();
    }

    public static string NameAt(LevelBehaviour game, int index)
    {
        return game.Cube.Cubes.First(c => c.Index == index).name;
    }

    /// <summary>
    /// Taps the cubes along the shortest path to the solution.
    /// </summary>
    public static void Solve(LevelBehaviour game)
    {
        foreach (var step in Finder.GetPath(game.Cube.GetNode()).ToList())
        {
            Assert.True(Scene.Click(NameAt(game, step.Position)));
            Scene.Run(0.5f);
        }
    }

    public static bool Active(string name)
    {
        return GameObject.Find(name) != null;
    }

    public static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    public static string Label(string button)
    {
        return GameObject.Find(button).transform.FindChild("Text").GetComponent<Text>().text;
    }

    public static T Get<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
