using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// A level tile counts as locked while its child named Image is active; the tile's own activity
    /// is not checked.
    /// </summary>
    private static bool Locked(string name)
    {
        return GameObject.Find(name).transform.FindChild("Image").gameObject.activeSelf;
    }

    /// <summary>
    /// Alpha of a Text's colour; the record tests read 1 as shown and 0 as hidden.
    /// </summary>
    private static float Alpha(string name)
    {
        return Play.Get<Text>(name).color.a;
    }

    [Fact]
    public void StartShowsTheMainMenuAndOffersContinueOnlyForASavedGame()
    {
        Play.Start();
        // Written between Start and Restart, so only the restarted scene reads it: the movement
        // sound comes up muted and the music does not.
        PlayerPrefs.SetInt("Sound", 0);
        var game = Play.Restart();
        Assert.False(Play.Active("BigCube"));
        Assert.True(Play.Active("ButtonsPanel"));
        Assert.True(Play.Get<AudioSource>("MainMusicTheme").isPlaying);
        Assert.False(Play.Get<AudioSource>("MainMusicTheme").mute);
        Assert.True(Play.Get<AudioSource>("MovementSound").mute);
        Assert.False(Play.Active("PlayButton"));

        PlayerPrefs.SetInt("LevelNumber", 2);
        PlayerPrefs.SetString("CubeData", "2,6,1,4,5,0,3,7");
        // A frame of zero time is where the Continue button is expected to react to the new
        // LevelNumber and CubeData.
        Scene.Run(0f);
        Assert.True(Play.Active("PlayButton"));

        PlayerPrefs.SetString("CubeData", "1,2,3,4,5,6,0,7");
        Scene.Run(0f);
        Assert.False(Play.Active("PlayButton"));
        // Read at once, with no frame run: the arrangement that offered Continue for level 2 is
        // not offered for level 1.
        PlayerPrefs.SetInt("LevelNumber", 1);
        PlayerPrefs.SetString("CubeData", "2,6,1,4,5,0,3,7");
        Assert.False(game.IsLoadGameAvailable);
    }

    [Fact]
    public void LevelSelectShowsTheReachedLevelsWithTheirStars()
    {
        var results = Play.Solved(20);
        // Fields follow the Result constructor order checked later: level, stars, experience,
        // time. Level 1 gets 2 stars, so Star1 and Star2 show red 1 and Star3 is dimmed to 0.5.
        results[0] = "1,2,100,50";
        var game = Play.Start(results);
        Scene.Click("NewGameButton");
        Assert.False(Locked("Level1"));
        Assert.Equal("1", Play.Label("Level1"));
        var stars = Enumerable.Range(1, 3).Select(i => GameObject.Find("Level1").transform.FindChild("Star" + i).GetComponent<Image>().color.r);
        Assert.Equal(new[] { 1f, 1f, 0.5f }, stars);
        // With twenty results, level 21 is open without stars and level 22 is locked with its
        // number hidden.
        Assert.False(Locked("Level21"));
        Assert.False(GameObject.Find("Level21").transform.FindChild("Star1").gameObject.activeSelf);
        Assert.True(Locked("Level22"));
        Assert.False(GameObject.Find("Level22").transform.FindChild("Text").gameObject.activeSelf);
        Assert.False(Locked("GameType2"));
        Assert.True(Locked("GameType3"));

        // A locked tile ignores the click; the open tile starts its level and brings up the big
        // cube.
        Scene.Click("Level22");
        Assert.True(Play.Active("MainMenu"));
        Scene.Click("Level21");
        Assert.Equal(21, game.LevelNumber);
        Assert.False(Play.Active("MainMenu"));
        Assert.True(Play.Active("BigCube"));
    }

    [Fact]
    public void NewGameMixesTheCubeByTheLevelsMoveCountAndSavesIt()
    {
        var game = Play.Level(5);
        var node = game.Cube.GetNode();
        // Level 5's mix lies 7 moves from the solution by Finder's table, and the live node still
        // matches the Source it started from.
        Assert.Equal(7, Finder.Table[node.Hash]);
        Assert.Equal(game.Cube.Source.Hash, node.Hash);
        Assert.True(Play.Active("CommandPanel"));
        Assert.Equal("Hint 3", Play.Label("HelpButton"));
        Assert.Equal(5, PlayerPrefs.GetInt("LevelNumber"));
        Assert.Equal(string.Join(",", node.Bytes), PlayerPrefs.GetString("CubeData"));
    }

    [Fact]
    public void LevelOneIntroTurnsTheCubeMovesCubeOneThenHandsOver()
    {
        var game = Play.Level(1);
        Assert.True(Play.Active("Tip1"));
        Assert.False(game.Cube.IsInitialized);
        Scene.Click("cube__7");
        Scene.Run(1.5f);
        // After the first tip the whole cube has turned to a local y angle of 270.
        Assert.Equal(270, Mathf.RoundToInt(game.Cube.transform.localEulerAngles.y));
        Assert.True(Play.Active("Tip2"));
        Scene.Click("cube__7");
        Scene.Run(1.5f);
        Assert.Equal(new byte[] { 1, 2, 0, 4, 5, 6, 3, 7 }, game.Cube.GetNode().Bytes);
        Assert.True(Play.Active("Tip3"));
        // The last tip closes itself within 4.5 s, initializes the cube and removes Intro.
        Scene.Run(4.5f);
        Assert.False(Play.Active("IntroPanel"));
        Assert.True(game.Cube.IsInitialized);
        Assert.Null(game.Cube.GetComponent<Intro>());
    }

    [Fact]
    public void TappingACubeNextToTheEmptyPlaceSlidesItThereAndNoOtherDoes()
    {
        var game = Play.Level(2);
        var sound = Play.Get<AudioSource>("MovementSound");
        sound.Stop();
        var node = game.Cube.GetNode();
        // Picks a nonzero cube whose Distance, rounded to tenths, is not 1: a Distance of 1.0
        // gives 10 and is skipped.
        var far = game.Cube.Cubes.First(c => c.Value != 0 && Mathf.Round(c.Distance * 10) != 10);
        Scene.Click(far.name);
        Scene.Run(0.5f);
        Assert.Equal(node.Hash, game.Cube.GetNode().Hash);
        Assert.Equal(0, game.TurnsCount);
        Assert.False(sound.isPlaying);

        // Finder's first step names a movable cube; tapping the cube at its Position must reach
        // exactly that node and count one turn.
        var next = Finder.GetPath(node).First();
        Scene.Click(Play.NameAt(game, next.Position));
        Scene.Run(0.5f);
        Assert.Equal(next.Hash, game.Cube.GetNode().Hash);
        Assert.Equal(1, game.TurnsCount);
        Assert.True(sound.isPlaying);

        // A tap held for 0.2 s: the cube's own press time has run out, the big cube's still counts.
        var then = Finder.GetPath(next).First();
        var held = GameObject.Find(Play.NameAt(game, then.Position));
        // Input is set before each message, so handlers reading the mouse see it held for 0.2 s
        // and then released.
        Input.SetMouseButton(true);
        held.SendMessage("OnMouseDown");
        Scene.Run(0.2f);
        Input.SetMouseButton(false);
        held.SendMessage("OnMouseUpAsButton");
        Scene.Run(0.5f);
        Assert.Equal(then.Hash, game.Cube.GetNode().Hash);
        Assert.Equal(2, game.TurnsCount);
    }

    [Fact]
    public void DraggingTurnsTheCubeAndAlignSquaresAndSavesTheRotation()
    {
        var game = Play.Level(2);
        Scene.Drag(300f, 100f);
        Assert.True(Quaternion.Angle(game.Cube.transform.rotation, Quaternion.identity) > 30f);
        Scene.Click("AlignButton");
        Scene.Run(1f);
        var euler = game.Cube.transform.localEulerAngles;
        // Each local Euler angle, rounded, must be a multiple of 90: 269.7 rounds to 270, and 270
        // % 90 is 0.
        Assert.All(new[] { euler.x, euler.y, euler.z }, a => Assert.Equal(0f, Mathf.Round(a) % 90f));
        Assert.Equal(euler.y, PlayerPrefs.GetFloat("CubeRotationY"), 3);
    }

    [Fact]
    public void SolvingSavesTheResultAndCountsItUpInTheEndMenuWithRecords()
    {
        // The old level 2 record is 1 star, experience 1 and time 999, so this run replaces it.
        var game = Play.Level(2, "1,3,100,50", "2,1,1,999");
        Play.Solve(game);
        Assert.True(Play.Active("Fireworks(Clone)"));
        Assert.True(Play.Get<AudioSource>("LevelCompleteSound").isPlaying);
        Assert.Equal(new UserData.Result(2, game.Stars, game.Experience, game.GameTime), UserData.Results[1]);
        Assert.Equal(UserData.Results[1].ToString(), PlayerPrefs.GetString("Level2"));

        Scene.Run(2.5f);
        Assert.False(Play.Active("Fireworks(Clone)"));
        Assert.True(Play.Active("EndLevelMenu"));
        Assert.Equal(TimeSpan.FromSeconds(game.GameTime).ToTimeString(), Play.Text("TimesValue"));
        Assert.Equal("0", Play.Text("HintsValue"));
        Assert.Equal("4", Play.Text("TurnsValue"));
        Assert.Equal(game.Experience.ToString(), Play.Text("ExpValue"));
        Assert.Equal(3, game.Stars);
        Assert.All(new[] { "Star1", "Star2", "Star3" }, star => Assert.Equal(Color.white, Play.Get<Image>(star).color));
        Assert.True(Play.Get<AudioSource>("StarSound").isPlaying);
        Assert.Equal(1f, Alpha("BestExpText"));
        Assert.Equal(1f, Alpha("BestTimeText"));
        // LevelNumber must be gone after solving: GetInt gives the default -1 only when no int is
        // stored there.
        Assert.Equal(-1, PlayerPrefs.GetInt("LevelNumber", -1));
    }

    [Fact]
    public void AWorseResultKeepsTheRecordAndShowsNoRecordLabel()
    {
        // The old record, experience 100000 and time 1, is not beaten, so it stays and both record
        // labels stay transparent.
        var game = Play.Level(2, "1,3,100,50", "2,3,100000,1");
        Play.Solve(game);
        Scene.Run(2.5f);
        Assert.True(Play.Active("EndLevelMenu"));
        Assert.Equal(100000, UserData.Results[1].result);
        Assert.Equal(0f, Alpha("BestExpText"));
        Assert.Equal(0f, Alpha("BestTimeText"));
    }

    [Fact]
    public void HintPlaysTheWayToTheSolutionAndBackUpToTheLevelsLimit()
    {
        var game = Play.Level(2);
        var start = game.Cube.GetNode().Hash;
        Scene.Click("HelpButton");
        Assert.Equal(1, game.HelpCount);
        Assert.Equal("Hint 2", Play.Label("HelpButton"));
        var seenSolution = false;
        // Frames are run one by one so that passing through the solution is caught; the hint must
        // reach it and return to the start without ending the level.
        for (int i = 0; i < 480; i++)
        {
            Engine.Frame(Scene.FrameTime);
            seenSolution |= game.Cube.GetNode().Hash == Finder.Solution.Hash;
        }
        Assert.True(seenSolution);
        Assert.Equal(start, game.Cube.GetNode().Hash);
        Assert.False(Play.Active("EndLevelMenu"));

        Scene.Click("HelpButton");
        Scene.Run(8f);
        Scene.Click("HelpButton");
        Scene.Run(8f);
        Assert.Equal("Hint 0", Play.Label("HelpButton"));
        Scene.Click("HelpButton");
        Assert.Equal(3, game.HelpCount);
    }

    [Fact]
    public void HintGoesBackOnceEachMoveWhenFramesSlowDuringItsPause()
    {
        // Fast slides, and slow frames in the pause at the solution: each move back is made once.
        var game = Play.Level(5);
        foreach (var cube in game.Cube.Cubes)
        {
            cube.speed = 20f;
        }
        var moves = Finder.Table[game.Cube.GetNode().Hash];
        Scene.Click("HelpButton");
        while (game.Cube.GetNode().Hash != Finder.Solution.Hash || game.Cube.IsMoving)
        {
            Engine.Frame(Scene.FrameTime);
        }
        for (int i = 0; i < 3; i++)
        {
            Engine.Frame(0.1f);
        }
        var distances = new List<byte>();
        for (int i = 0; i < 600; i++)
        {
            Engine.Frame(Scene.FrameTime);
            // A distance is recorded each time the cube rests at a new one; LastOrDefault is 0 at
            // first, so resting at the solution adds nothing. For a 7-move mix the list must read
            // 1 to 7, each once: a repeat or a gap means a move back was made twice or skipped.
            if (!game.Cube.IsMoving && Finder.Table[game.Cube.GetNode().Hash] != distances.LastOrDefault())
            {
                distances.Add(Finder.Table[game.Cube.GetNode().Hash]);
            }
        }
        Assert.Equal(Enumerable.Range(1, moves).Select(d => (byte)d), distances);
    }

    [Fact]
    public void ReplayRestartsTheLevelFromTheSameMix()
    {
        var game = Play.Level(3);
        var source = game.Cube.Source.Hash;
        Scene.Click(Play.NameAt(game, Finder.GetPath(game.Cube.GetNode()).First().Position));
        Scene.Run(0.5f);
        Assert.Equal(1, game.TurnsCount);
        Scene.Click("ReplayButton");
        // 3.5 s after Replay the turn count is 0 and the node is the same Source again.
        Scene.Run(3.5f);
        Assert.Equal(0, game.TurnsCount);
        Assert.Equal(source, game.Cube.GetNode().Hash);
        Assert.True(game.Cube.IsInitialized);
    }

    [Fact]
    public void ContinueRestoresTheSavedGameAfterARestart()
    {
        var file = Path.GetTempFileName();
        // Load binds PlayerPrefs to the temporary file; the Save and Load below round-trip every
        // value through the text format, so the restored game shows that the values parse back.
        PlayerPrefs.Load(file);
        var game = Play.Level(3);
        Scene.Click(Play.NameAt(game, Finder.GetPath(game.Cube.GetNode()).First().Position));
        Scene.Run(0.5f);
        Scene.Click("HelpButton");
        Scene.Run(6f);
        Scene.Drag(200f, 0f);
        var saved = new { node = game.Cube.GetNode().Hash, rotation = game.Cube.transform.rotation, game.GameTime };
        PlayerPrefs.Save();
        PlayerPrefs.Load(file);
        File.Delete(file);

        game = Play.Restart();
        Scene.Click("PlayButton");
        Scene.Run(1.5f);
        Assert.Equal(3, game.LevelNumber);
        Assert.Equal(saved.node, game.Cube.GetNode().Hash);
        Assert.Equal(1, game.TurnsCount);
        Assert.Equal("Hint 2", Play.Label("HelpButton"));
        // The restored GameTime may exceed the saved one by up to 2 s, but never fall short of it.
        Assert.InRange(game.GameTime, saved.GameTime, saved.GameTime + 2);
        Assert.True(Quaternion.Angle(saved.rotation, game.Cube.transform.rotation) < 0.1f);
        Assert.True(game.Cube.IsInitialized);
    }

    [Fact]
    public void NextOpensLevelSelectOrAtTheNewestLevelTheNewLevelMenu()
    {
        // With three results, level 2 is not the newest reached, so Next opens level select and
        // not the new-level menu.
        var game = Play.Level(2, Play.Solved(3));
        Play.Solve(game);
        Scene.Run(1f);
        Scene.Click("NextButton");
        Assert.True(Play.Active("SelectLevelPanel"));
        Assert.False(Play.Active("NewLevelMenu"));

        // Without those results, level 2 is the newest, so Next shows the menu for level 3, and OK
        // makes 3 both current and the maximum.
        game = Play.Level(2);
        Play.Solve(game);
        Scene.Run(1f);
        Scene.Click("NextButton");
        Assert.False(Play.Active("EndLevelMenu"));
        Assert.True(Play.Active("NewLevelMenu"));
        Assert.Equal("3", Play.Text("NewLevelNumber"));
        Assert.True(Play.Get<AudioSource>("NewLevelSound").isPlaying && Play.Get<AudioSource>("NewLevelStampSound").isPlaying);
        Scene.Run(1.5f);
        Assert.Equal(2f, Play.Get<Transform>("Stamp").localScale.x);
        Scene.Click("OkButton");
        Assert.False(Play.Active("NewLevelMenu"));
        Assert.Equal(3, game.LevelNumber);
        Assert.Equal(3, UserData.MaxLevelNumber);
    }

    [Fact]
    public void SettingsMuteSwitchLanguageAndTurnTheScreenAndAreKept()
    {
        Play.Start();
        Scene.Click("SettingsButton");
        Scene.Click("SoundButton");
        // The sound button turns its toggle off and mutes only the movement sound; the music has
        // its own button.
        Assert.False(GameObject.Find("SoundButton").transform.FindChild("Toggle").GetComponent<Toggle>().isOn);
        Assert.True(Play.Get<AudioSource>("MovementSound").mute);
        Assert.False(Play.Get<AudioSource>("MainMusicTheme").mute);
        Scene.Click("MusicButton");
        Assert.True(Play.Get<AudioSource>("MainMusicTheme").mute);

        Scene.Click("LanguageButton");
        Assert.Equal("Русский", Play.Label("LanguageButton"));
        Assert.Equal("Музыка", Play.Label("MusicButton"));

        Scene.Click("OrientationButton");
        Assert.True(Play.Active("Landscape"));
        Assert.False(Play.Active("Portrait"));
        // Landscape swaps 600 by 960 to 960 by 600, and the main menu scales by 600 / 960 = 0.625.
        Assert.Equal(960, Screen.width);
        Assert.Equal(30f, Play.Get<Camera>("Main Camera").fieldOfView);
        Assert.Equal(0.625f, GameObject.Find("MainMenu").transform.localScale.x, 3);

        // Language, mute and landscape survive Restart, so the height stays 600; turning back to
        // portrait gives a field of view of 45.
        Play.Restart();
        Assert.Equal("Настройки", Play.Label("SettingsButton"));
        Assert.True(Play.Get<AudioSource>("MovementSound").mute);
        Assert.Equal(600, Screen.height);
        Scene.Click("SettingsButton");
        Scene.Click("OrientationButton");
        Assert.True(Play.Active("Portrait"));
        Assert.Equal(45f, Play.Get<Camera>("Main Camera").fieldOfView);
    }

    [Fact]
    public void ResizingAPortraitScreenTwiceScalesTheCommandButtonsFromTheirOwnPlaces()
    {
        Play.Level(2);
        var help = Play.Get<RectTransform>("HelpButton");
        // The screen grows from 600 by 960 to 720 by 1152, a factor of 1.2 both ways, so x 100
        // becomes 120; going back must give exactly 100 and -40 with scale 1, with no drift.
        help.anchoredPosition = new Vector2(100f, -40f);
        Screen.width = 720;
        Screen.height = 1152;
        Engine.Frame(Scene.FrameTime);
        Assert.Equal(120f, help.anchoredPosition.x, 3);
        Screen.width = 600;
        Screen.height = 960;
        Engine.Frame(Scene.FrameTime);
        Assert.Equal(100f, help.anchoredPosition.x, 3);
        Assert.Equal(-40f, help.anchoredPosition.y, 3);
        Assert.Equal(1f, help.localScale.x, 3);
    }

    [Fact]
    public void BackKeyPausesLeavesReturnsToTheMainButtonsAndQuits()
    {
        var game = Play.Level(2);
        // Escape steps back once per press: pause, level select, main buttons, then quit, with 0.3
        // s of frames between presses.
        Scene.Key(KeyCode.Escape);
        Assert.True(Play.Active("PausePanel"));
        Scene.Run(0.3f);
        Scene.Key(KeyCode.Escape);
        Assert.False(Play.Active("BigCube"));
        Assert.True(Play.Active("SelectLevelPanel"));
        Scene.Run(0.3f);
        Scene.Key(KeyCode.Escape);
        Assert.True(Play.Active("ButtonsPanel"));
        Assert.False(Play.Active("SelectLevelPanel"));
        Assert.False(Application.HasQuit);
        Scene.Run(0.3f);
        Scene.Key(KeyCode.Escape);
        Assert.True(Application.HasQuit);

        // HasQuit stays set; a level entered through the menu goes straight back to the main menu
        // on Escape.
        Scene.Click("NewGameButton");
        Scene.Click("Level2");
        Scene.Run(0.3f);
        Scene.Key(KeyCode.Escape);
        Assert.False(Play.Active("BigCube"));
        Assert.True(Play.Active("MainMenu"));
    }

    [Fact]
    public void RateUsOpensTheStoreAndExitQuits()
    {
        Play.Start();
        var stdout = Console.Out;
        var output = new StringWriter();
        // Output is captured around the click only, since Application.OpenURL here prints instead
        // of opening; the old writer is back before asserting.
        Console.SetOut(output);
        Scene.Click("RateButton");
        Console.SetOut(stdout);
        Assert.StartsWith("OpenURL market://details?id=", output.ToString());
        Assert.False(Application.HasQuit);
        Scene.Click("ExitButton");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void TimerCountsTheSecondsPlayedAndKeepsThemWithTheSavedGame()
    {
        var game = Play.Level(2);
        var start = game.GameTime;
        Scene.Run(3f);
        // Three seconds of frames must add 2 to 3 whole seconds, and the timer label shows the
        // same value through ToTimeString.
        Assert.InRange(game.GameTime, start + 2, start + 3);
        Assert.Equal(TimeSpan.FromSeconds(game.GameTime).ToTimeString(), Play.Label("TimerButton"));
        Scene.Drag(0f, 0f);
        Assert.Equal(game.GameTime, PlayerPrefs.GetInt("GameTime"));

        Scene.Click("PauseButton");
        var paused = game.GameTime;
        Scene.Run(2f);
        Assert.Equal(paused, game.GameTime);
    }

    [Fact]
    public void HighlightFollowsThePointerAndTheLogoSpins()
    {
        Play.Start();
        var particle = GameObject.Find("Particle");
        var logo = GameObject.Find("Logo").transform;
        // On the 600 by 960 screen, (500, 800) lies right of and above the centre (300, 480), so
        // the particle is expected on the positive side of both axes.
        Input.mousePosition = new Vector3(500f, 800f, 0f);
        Input.SetMouseButton(true);
        Scene.Run(0.25f);
        Assert.True(particle.transform.position.x > 0f && particle.transform.position.y > 0f);
        Assert.False(particle.GetComponent<ParticleSystem>().isStopped);
        Assert.InRange(Quaternion.Angle(logo.rotation, Quaternion.identity), 40f, 60f);
        Input.SetMouseButton(false);
        Scene.Run(0f);
        Assert.True(particle.GetComponent<ParticleSystem>().isStopped);
    }

    [Fact]
    public void EditorMenuUnlocksAndTheDeleteBoxClearsTheSavedData()
    {
        var game = Play.Start("1,3,100,5");
        var help = game.Fireworks.GetComponent<CFX_InspectorHelp>();
        help.Locked = true;
        // Scene.Menu is expected to report success for this item and clear Locked.
        Assert.True(Scene.Menu("Fireworks", "Unlock editing"));
        Assert.False(help.Locked);

        game.DeletePlayerPrefs = true;
        // The flag takes effect in a frame: it resets to false and the saved Level1 result is
        // gone.
        Scene.Run(0f);
        Assert.False(game.DeletePlayerPrefs);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("Level1"));
    }

    [Fact]
    public void SolvingLevelSixtyShowsItsEndMenuWithStarsAndExperience()
    {
        var game = Play.Level(60);
        // Level 60's mix is 18 moves; its experience must be 18 × 3 × 10 × 6 × 4 = 12960, and
        // level 60 sits at Results index 59.
        Assert.Equal(18, Finder.Table[game.Cube.GetNode().Hash]);
        Play.Solve(game);
        Scene.Run(2.5f);
        Assert.True(Play.Active("EndLevelMenu"));
        Assert.Equal(18 * 3 * 10 * 6 * 4, UserData.Results[59].result);
        Assert.Equal(UserData.Results[59].result.ToString(), Play.Text("ExpValue"));
        Assert.Equal(3, UserData.Results[59].stars);
        Assert.Equal(Color.white, Play.Get<Image>("Star3").color);
    }
}
