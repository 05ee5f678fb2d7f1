/*
 * Holds player progress and settings as static state backed by PlayerPrefs. Level results load
 * lazily on the first access to Results, one per key Level1, Level2 and so on, each stored as a
 * comma-separated Result; Save writes them back. LoadSettings and SaveSettings move sound, music,
 * language and orientation between PlayerPrefs and the static fields, raising SettingsChanged so
 * that listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class UserData
{
    private static List<Result> _Results;

    public static Int32 LanguageId = 0;

    public static bool IsSoundOn = true;
    public static bool IsMusicOn = true;
    public static ScreenOrientation Orientation = ScreenOrientation.Portrait;

    public static event EventHandler SettingsChanged;

    public static void AddResult(int level, int stars = 0, int result = 0, int time = 0)
    {
        // Levels are 1-based: an existing level is overwritten at index level-1, otherwise the
        // result is appended; e.g. with 3 results, level 2 replaces index 1 and level 4 is added.
        if (Results.Count >= level)
        {
            Results[level - 1] = new Result(level, stars, result, time);
        }
        else
        {
            Results.Add(new Result(level, stars, result, time));
        }
    }

    public static List<Result> Results
    {
        get
        {
            if (_Results == null)
                Load();
            return _Results;
        }
    }

    public static int MaxLevelNumber
    {
        get
        {
            return Results.Count;
        }
    }

    public static void Load()
    {
        _Results = new List<Result>();

        // Reads consecutive levels until a key is missing or holds a different level number; only
        // the breaks end the loop, not the loop condition.
        for (int i = 1; i > -1; i++)
        {
            var saveStr = PlayerPrefs.GetString("Level" + i, string.Empty);
            if (string.IsNullOrEmpty(saveStr))
                break;
            var res = new Result(str: saveStr);
            if (res.level == i)
                _Results.Add(res);
            else
                break;
        }

        // Appends an empty entry for the next level when nothing is saved or the last level has a
        // positive result, so MaxLevelNumber counts the next playable level; e.g. two completed
        // levels give a count of 3.
        if (_Results.Count == 0 || _Results.Last().result > 0)
            _Results.Add(new Result(_Results.Count + 1));
    }

    public static void Save()
    {
        for (int i = 0; i < Results.Count; i++)
        {
            PlayerPrefs.SetString("Level" + Results[i].level, Results[i].ToString());
        }
    }

    public static void LoadSettings()
    {
        var newIsSoundOn = PlayerPrefs.GetInt("Sound", 1) > 0;
        var newIsMusicOn = PlayerPrefs.GetInt("Music", 1) > 0;
        var newLanguageId = PlayerPrefs.GetInt("Language", 0);
        // Defaults are sound and music on, language 0 and orientation value 1.
        var newOrientation = (ScreenOrientation)PlayerPrefs.GetInt("Orientation", 1);

        bool hasChanged = IsSoundOn != newIsSoundOn
                || IsMusicOn != newIsMusicOn
                || LanguageId != newLanguageId
                || Orientation != newOrientation;

        IsSoundOn = newIsSoundOn;
        IsMusicOn = newIsMusicOn;
        LanguageId = newLanguageId;
        Orientation = newOrientation;

        // The event fires only when at least one value differs from the current fields.
        if (hasChanged)
        {
            if (SettingsChanged != null)
                SettingsChanged(null, null);
        }

    }

    public static void SaveSettings()
    {
        if (IsSoundOn)
            PlayerPrefs.SetInt("Sound", 1);
        else
            PlayerPrefs.SetInt("Sound", 0);

        if (IsMusicOn)
            PlayerPrefs.SetInt("Music", 1);
        else
            PlayerPrefs.SetInt("Music", 0);

        PlayerPrefs.SetInt("Language", LanguageId);
        PlayerPrefs.SetInt("Orientation", (int)Orientation);

        // Unlike LoadSettings, this raises the event on every call.
        if (SettingsChanged != null)
            SettingsChanged(null, null);
    }

    /// <summary>
    /// One level's record, stored as level,stars,result,time.
    /// </summary>
    public struct Result
    {
        static Func<string, string> trim = s => s.Trim();

        public readonly int level;
        public readonly int stars;
        public readonly int result;
        public readonly int time;

        public Result(int level = 0, int stars = 0, int result = 0, int time = 0, string str = "")
        {
            // An empty string selects the numeric arguments.
            if (string.IsNullOrEmpty(str))
            {
                this.level=level;
                this.stars=stars;
                this.result=result;
                this.time = time;
            }
            else
            {
                // Each comma-separated part is trimmed, so "3, 2, 150, 42" gives level 3, stars 2,
                // result 150 and time 42; level and stars go through Convert.ToByte, which throws
                // for values outside 0–255.
                var array = str.Split(',').Select(trim).ToArray();
                this.level = Convert.ToByte(array[0]);
                this.stars = Convert.ToByte(array[1]);
                this.result = Convert.ToInt32(array[2]);
                this.time = Convert.ToInt32(array[3]);
            }
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", level, stars, result, time);
        }
    }
}
