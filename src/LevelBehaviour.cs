/*
 * Runs the level flow of a cube puzzle: it starts new or saved games on the shared Cube, scores
 * finished levels and handles the Android back key. It sets up sound from UserData settings and
 * keeps it in sync through the SettingsChanged event. Game state goes to PlayerPrefs in Save and
 * comes back in LoadGame, and IsLoadGameAvailable uses those same keys to decide whether a saved
 * game can be continued. Scores are derived from the per-level move table, the turns taken and the
 * help used, then passed to UserData in SaveResult.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class LevelBehaviour : GeneralBehaviour {	
	#region Properties

	public int LevelNumber;
	public int TurnsCount;
	public int HelpCount;
    public int GameTime;

	private CubeBehaviour _Cube;
	
	public GameObject MainMenu;
	public GameObject EndLevelMenu;
	public GameObject NewLevelMenu;
	public GameObject Fireworks;
	public GameObject PauseButton;
	public GameObject PauseExitButton;

	public bool DeletePlayerPrefs;

	private float lastBackPress;

	public float LastSaveTime;
	
	#endregion Properties

	#region Menu Properties

    /// <summary>
    /// Indexed by LevelNumber - 1. Each entry is passed to Finder.GetMix to scramble that level,
    /// and it also feeds the scoring formulas below.
    /// </summary>
    private byte[] LevelsMoves = new byte[] { 2, 4, 5, 6, 7, 6, 7, 7, 6, 7, 8, 7, 8, 9, 8, 8, 7, 9, 10, 10, 11, 12, 13, 12, 13, 14, 13, 12, 14, 15, 14, 12, 11, 12, 13, 14, 15, 14, 13, 16, 13, 11, 10, 16, 14, 11, 17, 16, 12, 15, 16, 17, 18, 16, 17, 18, 17, 18, 18, 18 };

    private int MaxExp
    {
        get
        {
            // For level 15 with a table entry m: ceil(15/20) = 1 and ceil(15/10) = 2, so the
            // maximum is m * 1 * 10 * 2 * 4 = 80m. The multipliers step up every 10 and every 20
            // levels.
            return LevelsMoves[LevelNumber - 1] * Mathf.CeilToInt(LevelNumber / 20f) * 10 * Mathf.CeilToInt(LevelNumber / 10f) * 4;
        }
    }

    public int Stars
    {
        get
        {
            // Maps Experience onto 1 to 3 stars by rounding up. Half of MaxExp gives ceil(1.5) = 2
            // stars. The cap is needed because taking fewer turns than the table entry pushes
            // Experience above MaxExp.
            int stars = Mathf.CeilToInt(3 * (Convert.ToSingle(Experience) / MaxExp));
            return stars > 3 ? 3 : stars;
        }
    }

    public int Experience
    {
        get
        {
            if (LevelNumber <= 0)
                return 0;

            // Full MaxExp comes from taking exactly the table's number of turns with no help.
            // Twice the turns halves the score. Each help use removes a quarter, so one help
            // leaves 0.75 * MaxExp (still ceil(2.25) = 3 stars) and four helps leave 0.
            int result = Mathf.FloorToInt(MaxExp * (Convert.ToSingle(LevelsMoves[LevelNumber - 1]) / TurnsCount) * ((8f - HelpCount * 2) / 8f));

            return result;
        }
    }

	#endregion

	public CubeBehaviour Cube
	{
		get
		{
			if (_Cube == null)
			{
				// Looked up by scene name once and then cached. Any null check on Cube depends on
				// an object named "BigCube" existing in the scene.
				_Cube = GameObject.Find("BigCube").GetComponent<CubeBehaviour>();
			}
			return _Cube;
		}
	}

    public override void Start()
    {
        // Settings must be loaded before UpdateSound reads the music and sound flags.
        UserData.LoadSettings();

        Cube.gameObject.SetActive(false);
        MainMenu.SetActive(true);

        UserData.SettingsChanged += UserData_SettingsChanged;
        UpdateSound();

        GameObject.Find("MainMusicTheme").GetComponent<AudioSource>().Play();
    }


    private void UserData_SettingsChanged(object sender, EventArgs e)
    {
        UpdateSound();
    }

    /// <summary>
    /// Mutes rather than stops each source, so playing sounds keep their position and simply become
    /// silent.
    /// </summary>
    private void UpdateSound()
    {
        GameObject.Find("MainMusicTheme").GetComponent<AudioSource>().mute = !UserData.IsMusicOn;
        GameObject.Find("MouseDownSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;
        GameObject.Find("MovementSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;
        GameObject.Find("BackgroundSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;

        GameObject.Find("StarSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;
        GameObject.Find("NewLevelSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;
        GameObject.Find("NewLevelStampSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;
        GameObject.Find("LevelCompleteSound").GetComponent<AudioSource>().mute = !UserData.IsSoundOn;
    }


    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.weltelin.MinusCubePuzzle");
    }

    public override void Update()
    {
        // Inspector toggle that wipes all PlayerPrefs once and then clears itself, so the wipe
        // does not repeat every frame.
        if (DeletePlayerPrefs)
        {
            PlayerPrefs.DeleteAll();
            DeletePlayerPrefs = false;
        }


        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // GetKey stays true every frame while the key is held. The 0.25 s gap keeps one press
            // from firing many back actions.
            if (Input.GetKey(KeyCode.Escape) && Time.time - lastBackPress >= 0.25f)
            {
                lastBackPress = Time.time;

                // During play the back key goes through the pause buttons' submit handlers, so it
                // behaves the same as tapping them. Before the cube has finished initialising, the
                // exit button of the pause panel is used instead.
                if (Cube.gameObject.activeSelf)
                {
                    if (Cube.IsInitialized)
                    {
                        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current); //fake a click event

                        UnityEngine.EventSystems.ExecuteEvents.Execute(PauseButton, pointer, UnityEngine.EventSystems.ExecuteEvents.submitHandler);
                    }
                    else
                    {
                        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current); //fake a click event

                        UnityEngine.EventSystems.ExecuteEvents.Execute(PauseExitButton, pointer, UnityEngine.EventSystems.ExecuteEvents.submitHandler);
                    }
                }
                else
                {
                    var mainMenuPanel = MainMenu.transform.FindChild("ButtonsPanel");
                    // On the root menu the back key quits. On any sub-panel it returns to the
                    // root.
                    if (mainMenuPanel != null && mainMenuPanel.gameObject.activeSelf)
                    {
                        Exit();
                    }
                    else
                    {
                        foreach (Transform child in MainMenu.transform)
                        {
                            // ButtonsPanel also ends with "Panel", so it is hidden and then shown
                            // again in the same iteration. Every other panel stays hidden.
                            if (child.name.EndsWith("Panel"))
                            {
                                child.gameObject.SetActive(false);
                            }
                            if (child.name == "ButtonsPanel")
                            {
                                child.gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }
	}

	/// <summary>
	/// Событие инициализации куба. Производим сохранение игры
	/// </summary>
	public void CubeInitialized()
	{
		// Saving as soon as the cube initialises means a level that was just started can be
		// continued later.
		Save();
	}

	/// <summary>
	/// Сохранение игры
	/// </summary>
	public void Save()
	{
		var euler = Cube.transform.localEulerAngles;

		// Cubes are sorted by Index so each comma-separated position matches the order that
		// LoadGame reads back. For example, three cubes give a string like "0,2,1".
		var indexCubeValue = string.Join(",", Cube.Cubes.OrderBy(c => c.Index).Select(c => c.Value.ToString()).ToArray());
		var indexSourceValue = string.Join(",", Cube.Source.Bytes.Select(c => c.ToString()).ToArray());
		
		PlayerPrefs.SetInt("LevelNumber", LevelNumber);
		PlayerPrefs.SetInt("TurnsCount", TurnsCount);
		PlayerPrefs.SetInt("HelpCount", HelpCount);
        PlayerPrefs.SetInt("GameTime", GameTime);

		PlayerPrefs.SetFloat("CubeRotationX", euler.x);
		PlayerPrefs.SetFloat("CubeRotationY", euler.y);
		PlayerPrefs.SetFloat("CubeRotationZ", euler.z);
		
		PlayerPrefs.SetString("CubeData", indexCubeValue);
		PlayerPrefs.SetString("CubeSourceData", indexSourceValue);

        // Resets the elapsed-time counter since the last save. Whatever advances it is not in this
        // class.
        LastSaveTime = 0;
	}


	public void NextPlay()
	{
		// Results are indexed by level - 1. A count no larger than LevelNumber means the next
		// level has no entry yet, so a zero entry is added, which unlocks it on the level-select
		// screen.
		if (UserData.Results.Count <= LevelNumber)
		{
			UserData.AddResult(LevelNumber + 1, 0, 0, 0);
			UserData.Save();
		}

		NewGame((LevelNumber + 1).ToString());
	}

	#region "Уровни. Новая игра"

    public bool IsLoadGameAvailable
    {
        get
        {
            // A saved game counts only past level 1 and only if the saved cube state is not
            // already solved. That is why finishing a level stops the Continue option.
            return PlayerPrefs.GetInt("LevelNumber", 0) > 1 &&
                   new Node(PlayerPrefs.GetString("CubeData")).Hash != Finder.Solution.Hash;
        }
    }

	public void Next()
	{
		Cube.gameObject.SetActive(false);
		// Below the highest unlocked level, the player returns to level select. At the highest
		// unlocked level, the new-level menu is shown instead.
		if (LevelNumber != UserData.MaxLevelNumber) // Переход к выбору уровня игры
		{
			Cube.gameObject.SetActive(false);
			MainMenu.gameObject.SetActive(true);

			foreach (Transform child in MainMenu.transform)
			{
				if (child.name.EndsWith("Panel"))
				{
					child.gameObject.SetActive(false);
				}
			}
			MainMenu.transform.FindChild("SelectLevelPanel").gameObject.SetActive(true);
		}
		else
		{
			NewLevelMenu.SetActive(true); // Все пройдено, показываем окошко
		}
	}
	
	public void NewGame(string levelNumber)
	{
		TurnsCount = 0;
		HelpCount = 0;
        GameTime = 0;
		
		Cube.Reset();
		Cube.gameObject.SetActive(true);

		LevelNumber = Convert.ToInt32(levelNumber);


		// Each call asks Finder for a fresh mix of that level's move count. Level 1 ignores it and
		// uses a fixed start.
		var mix = Finder.GetMix(LevelsMoves[LevelNumber - 1]);
		if (LevelNumber == 1)
		{
			mix = new Node(new byte[] { 0, 2, 1, 4, 5, 6, 3, 7 }, null, Node.NodeMoveType.None, true);
		}
		// Init receives both the path to the mix and the mix itself. Replay and reset restore the
		// puzzle from that mix.
		Cube.Init(Finder.GetPathTo(mix), mix, false);
	}
	public void Replay()
	{
		TurnsCount = 0;
		HelpCount = 0;
        GameTime = 0;

		Cube.Replay();
	}
	#endregion

	public void LoadGame(bool isReset = false)
	{
		Cube.Reset();
		

		// On reset with no saved level, the current level is kept. On a plain load it falls back
		// to 0.
		LevelNumber = PlayerPrefs.GetInt("LevelNumber", isReset ? LevelNumber : 0);
		
		// The counters and rotation come from PlayerPrefs only when continuing a valid save.
		// Otherwise they start from zero.
		TurnsCount = (isReset || !IsLoadGameAvailable) ? 0 : PlayerPrefs.GetInt("TurnsCount", 0);
		HelpCount = (isReset || !IsLoadGameAvailable) ? 0 : PlayerPrefs.GetInt("HelpCount", 0);
		GameTime = (isReset || !IsLoadGameAvailable) ? 0 : PlayerPrefs.GetInt("GameTime", 0);

		Cube.TargetRotation = isReset || !IsLoadGameAvailable ?
			                  Quaternion.Euler(Vector3.zero) :
			                  Quaternion.Euler(new Vector3(PlayerPrefs.GetFloat("CubeRotationX", 0), PlayerPrefs.GetFloat("CubeRotationY", 0), PlayerPrefs.GetFloat("CubeRotationZ", 0)));

		Cube.gameObject.SetActive(true);

		MainMenu.gameObject.SetActive(false);

		// A freshly generated mix is used only when no CubeSourceData has been saved.
		var defaultValue = string.Join(",",  Finder.GetMix(LevelsMoves[LevelNumber - 1]).Bytes.Select(b => b.ToString()).ToArray());

		var sourceValue = PlayerPrefs.GetString("CubeSourceData", defaultValue);

		Debug.Log(LevelNumber + " load: " + (isReset ? PlayerPrefs.GetString("CubeSourceData") : PlayerPrefs.GetString("CubeData")));
		Debug.Log(sourceValue);

		var source = sourceValue.Split(',').Select(i => Convert.ToByte(i.Trim())).ToArray();

		// A reset rebuilds the puzzle from the saved starting mix. A continue restores the saved
		// current state with that mix as its source. The third Init argument is false for a reset
		// and true for a continue.
		if (isReset)
		{
			Cube.Init(Finder.GetPathTo((Node)source), new Node(source, null, Node.NodeMoveType.None, true), !isReset);
		}
		else if (IsLoadGameAvailable)
		{
			var result = PlayerPrefs.GetString("CubeData").Split(',').Select(i => Convert.ToByte(i.Trim())).ToArray();
			
			Cube.Init(new Node(result, null, Node.NodeMoveType.None, true), new Node(source, null, Node.NodeMoveType.None, true), !isReset);
		}
	}

	public void SaveResult()
	{
		// The experience record banner is shown only when a previous score exists, so a first
		// completion gets no record.
		if (UserData.Results[LevelNumber - 1].result < Experience)
		{
			if (UserData.Results[LevelNumber - 1].result > 0)
			{
				EndLevelMenu.GetComponent<EndGame>().ShowExpRecord();
			}
		}
		// A faster time keeps the stored stars and score and replaces only the time. An entry
		// created by NextPlay has time 0, so this check fails there, and the next block stores the
		// first time.
		if (UserData.Results[LevelNumber - 1].time > GameTime)
        {
            EndLevelMenu.GetComponent<EndGame>().ShowTimeRecord();
            UserData.AddResult(LevelNumber, UserData.Results[LevelNumber - 1].stars, UserData.Results[LevelNumber - 1].result, GameTime);
            UserData.Save();
        }
		// A better score overwrites stars, score and time together.
		if (UserData.Results[LevelNumber - 1].result < Experience)
		{
			UserData.AddResult(LevelNumber, Stars, Experience, GameTime);
			UserData.Save();
        }
	}
	public void Exit()
	{
		Application.Quit();
	}
}
