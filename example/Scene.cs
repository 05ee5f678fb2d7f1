/*
 * Builds a fixed hierarchy of objects that the game's scripts find by name or receive through
 * fields, and wires the menu and panel buttons to game actions or to showing and hiding panels. It
 * also turns commands into simulated input followed by engine frames. Build must run first: Menu
 * and Set look names up in the table it fills, and the button lambdas capture the objects it made.
 * Click goes through GameObject.Find instead, and Show walks whatever hierarchy exists, skipping
 * inactive branches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the scripts of src/: builds the objects that they look up by name or
/// hold in fields, wires each button to its method, runs the frames and turns commands into input.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Game time added by every simulated frame; Run turns seconds into a frame count with it.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    /// <summary>
    /// Maps each name to the first object made with it, because Make never overwrites. For the
    /// repeated "Star1" the entry is the one under Level1, not the end-level menu's, and
    /// "ReplayButton" is the command panel's.
    /// </summary>
    private static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

    public static LevelBehaviour Build()
    {
        built.Clear();
        foreach (var sound in new[] { "MainMusicTheme", "BackgroundSound", "MouseDownSound", "MovementSound", "StarSound", "NewLevelSound", "NewLevelStampSound", "LevelCompleteSound" })
        {
            Make(sound, null, typeof(AudioSource));
        }
        var camera = Make("Main Camera", null, typeof(Camera), typeof(ScaleBehaviour));
        var highlight = camera.AddComponent<Highlight>();
        highlight.Particle = Make("Particle", camera, typeof(ParticleSystem));
        highlight.Childs = new GameObject[0];
        var game = Make("Game", null, typeof(LevelBehaviour)).GetComponent<LevelBehaviour>();
        // Made without Make, so "Canvas" is not in the name table, and its RectTransform makes
        // Make give its children RectTransforms.
        var canvas = new GameObject("Canvas", typeof(RectTransform));

        // MainMenu and the two panels inside it start inactive; New game and Settings hide
        // ButtonsPanel and show one of those panels.
        var mainMenu = Panel("MainMenu", canvas);
        var buttons = Make("ButtonsPanel", mainMenu, typeof(MainMenuPanel));
        var selectLevel = Panel("SelectLevelPanel", mainMenu);
        var settings = Panel("SettingsPanel", mainMenu);
        // Each labelled button shows its first translation, the English one, with the full list
        // held by its Translate component.
        Button("PlayButton", buttons, () => game.LoadGame(), "Continue", "Продолжить");
        Button("NewGameButton", buttons, () => Open(buttons, selectLevel), "New game", "Новая игра");
        Button("SettingsButton", buttons, () => Open(buttons, settings), "Settings", "Настройки");
        Button("RateButton", buttons, () => game.RateUs(), "Rate us", "Оценить");
        Button("ExitButton", buttons, () => game.Exit(), "Exit", "Выход");
        Make("Logo", mainMenu, typeof(Rotation));

        // Three pages of twenty levels. Skip is page times 20, matching the level numbers below:
        // page index 2 gets Skip 40 and holds Level41 to Level60.
        for (int page = 0; page < 3; page++)
        {
            var type = Make("GameType" + (page + 1), selectLevel, typeof(GameTypeButton));
            type.GetComponent<GameTypeButton>().Skip = page * 20;
            Make("Image", type, typeof(Image));
            var levels = Make("Page" + (page + 1), selectLevel, typeof(LevelMenuScript));
            levels.GetComponent<LevelMenuScript>().Skip = page * 20;
            for (int level = page * 20 + 1; level <= page * 20 + 20; level++)
            {
                // Level buttons get no click listener here, only an Image, a Text and three star
                // images.
                var button = Make("Level" + level, levels, typeof(Button), typeof(LevelButtonScript));
                Make("Image", button, typeof(Image));
                Make("Text", button, typeof(Text));
                for (int star = 1; star <= 3; star++)
                {
                    Make("Star" + star, button, typeof(Image));
                }
            }
        }

        foreach (var property in new[] { "Sound", "Music" })
        {
            // These Buttons get no listener here; ToggleButton receives the property name, "Sound"
            // or "Music".
            var toggle = Make(property + "Button", settings, typeof(Button), typeof(ToggleButton));
            toggle.GetComponent<ToggleButton>().PropertyName = property;
            Make("Toggle", toggle, typeof(Toggle));
            Label(toggle, property, property == "Sound" ? "Звук" : "Музыка");
        }
        var language = Make("LanguageButton", settings, typeof(LanguageButton));
        // Wire returns the object, so the label lands on the same object as the button.
        Label(Wire(language, language.GetComponent<LanguageButton>().Increment), "English", "Русский");
        var orientation = Make("OrientationButton", settings, typeof(OrientationButton));
        Wire(orientation, orientation.GetComponent<OrientationButton>().Increment);
        foreach (var name in new[] { "Portrait", "Landscape", "AutoRotation" })
        {
            Make(name, orientation, typeof(Text)).GetComponent<Text>().text = name;
        }

        var bigCube = Make("BigCube", null, typeof(CubeBehaviour), typeof(Intro));
        var cube = bigCube.GetComponent<CubeBehaviour>();
        for (int i = 0; i < 8; i++)
        {
            // Eight children, cube__0 to cube__7; speed is set before Reset is called on each.
            var small = Make("cube__" + i, bigCube, typeof(SmallCubeBehaviour)).GetComponent<SmallCubeBehaviour>();
            small.speed = 5f;
            small.Reset();
        }

        var commandPanel = Panel("CommandPanel", canvas, typeof(CommandPanelScript));
        var timer = Make("TimerButton", commandPanel, typeof(Button));
        Make("Text", timer, typeof(Text));
        Make("ShadowText", timer, typeof(Text));
        // Given no translations, Button adds no label, so HelpButton's Text is added here with the
        // fixed "Hint 3" and no Translate.
        Make("Text", Button("HelpButton", commandPanel, cube.Help), typeof(Text)).GetComponent<Text>().text = "Hint 3";
        Button("ReplayButton", commandPanel, () => game.Replay(), "Replay", "Заново");
        Button("AlignButton", commandPanel, () => cube.AlignRotation(), "Align", "Выровнять");
        var pausePanel = Panel("PausePanel", commandPanel);
        // Pause and Resume only show and hide PausePanel. PauseExitButton below also hides the
        // cube and shows MainMenu, leaving CommandPanel as it is.
        var pauseButton = Button("PauseButton", commandPanel, () => pausePanel.SetActive(true), "Pause", "Пауза");
        Button("ResumeButton", pausePanel, () => pausePanel.SetActive(false), "Resume", "Продолжить");
        var pauseExitButton = Button("PauseExitButton", pausePanel, () =>
        {
            pausePanel.SetActive(false);
            bigCube.SetActive(false);
            mainMenu.SetActive(true);
        }, "Exit", "Выход");
        cube.CommandPanel = commandPanel;
        cube.PausePanel = pausePanel;

        var endLevelMenu = Panel("EndLevelMenu", canvas, typeof(EndGame), typeof(Image));
        var endGame = endLevelMenu.GetComponent<EndGame>();
        endGame.ShowValues = endGame.EnableSelf = true;
        // Eight headers, Header0_1 to Header3_2. The first index gives the number of asterisks, so
        // Header2_1 reads "** Well done" and Header0_2 reads " Solved" with a leading space.
        for (int stars = 0; stars <= 3; stars++)
        {
            for (int i = 1; i <= 2; i++)
            {
                Make("Header" + stars + "_" + i, endLevelMenu, typeof(Text)).GetComponent<Text>().text = new string('*', stars) + " " + (i == 1 ? "Well done" : "Solved");
            }
        }
        for (int star = 1; star <= 3; star++)
        {
            // These Star names already map to Level1's stars, so Menu and Set never reach these
            // three.
            Make("Star" + star, endLevelMenu, typeof(EndGame), typeof(Image));
        }
        foreach (var value in new[] { "TimesValue", "HintsValue", "TurnsValue", "ExpValue" })
        {
            Make(value, endLevelMenu, typeof(Text), typeof(TextValue)).GetComponent<TextValue>().IsTimeFormat = value == "TimesValue";
        }
        foreach (var record in new[] { "BestExpText", "BestTimeText" })
        {
            var text = Make(record, endLevelMenu, typeof(Text)).GetComponent<Text>();
            text.text = record == "BestExpText" ? "Best experience!" : "Best time!";
            // Alpha 0: both record texts start fully transparent.
            text.color = new Color(1f, 1f, 1f, 0f);
        }
        // Close hides the menu first and only then calls the game action.
        Button("NextButton", endLevelMenu, () => Close(endLevelMenu, game.Next), "Next", "Дальше");
        Button("ReplayButton", endLevelMenu, () => Close(endLevelMenu, game.Replay), "Replay", "Заново");

        var newLevelMenu = Panel("NewLevelMenu", canvas, typeof(EndGame), typeof(Image));
        newLevelMenu.GetComponent<EndGame>().IsNewLevelMenu = true;
        Make("NewLevelNumber", newLevelMenu, typeof(Text), typeof(TextValue));
        var stamp = Make("Stamp", newLevelMenu, typeof(Image), typeof(NewLevelEffect));
        stamp.transform.localScale = new Vector3(10f, 10f, 1f);
        stamp.transform.localPosition = new Vector3(200f, 200f, 0f);
        Button("OkButton", newLevelMenu, () => Close(newLevelMenu, game.NextPlay), "Play", "Играть");

        var introPanel = Panel("IntroPanel", canvas);
        for (int i = 1; i <= 3; i++)
        {
            Make("Tip" + i, introPanel, typeof(Text)).GetComponent<Text>().text = "Tip " + i;
        }
        bigCube.GetComponent<Intro>().IntroPanel = introPanel;

        var fireworks = Make("Fireworks", null, typeof(CFX_AutodestructWhenNoChildren), typeof(CFX_InspectorHelp));
        // Deactivated right after creation; its two Sparks children are added while it is
        // inactive.
        fireworks.SetActive(false);
        for (int i = 1; i <= 2; i++)
        {
            Make("Sparks" + i, fireworks, typeof(ParticleSystem), typeof(CFX_AutoDestructShuriken), typeof(CFX_ShurikenThreadFix));
        }

        // The game's references are filled last, once every object exists, and still before
        // Program runs the first frame.
        game.MainMenu = mainMenu;
        game.EndLevelMenu = endLevelMenu;
        game.NewLevelMenu = newLevelMenu;
        game.Fireworks = fireworks;
        game.PauseButton = pauseButton;
        game.PauseExitButton = pauseExitButton;
        return game;
    }

    private static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        // Only children of an object with a RectTransform get one; roots and children of plain
        // objects keep a plain Transform.
        var ui = parent != null && parent.transform is RectTransform;
        var go = new GameObject(name, ui ? new[] { typeof(RectTransform) } : new Type[0]);
        go.transform.SetParent(parent == null ? null : parent.transform);
        foreach (var type in components)
        {
            go.AddComponent(type);
        }
        // The first name wins: a later object with the same name is made and parented but not
        // listed.
        if (!built.ContainsKey(name))
        {
            built[name] = go;
        }
        return go;
    }

    private static GameObject Panel(string name, GameObject parent, params Type[] components)
    {
        // The panel is deactivated before its own components are added, so they join an object
        // that is already inactive.
        var panel = Make(name, parent);
        panel.SetActive(false);
        foreach (var type in components)
        {
            panel.AddComponent(type);
        }
        return panel;
    }

    /// <summary>
    /// A button wired as a scene's would be.
    /// </summary>
    private static GameObject Wire(GameObject go, UnityAction onClick)
    {
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    private static GameObject Button(string name, GameObject parent, UnityAction onClick, params string[] translations)
    {
        var button = Wire(Make(name, parent), onClick);
        if (translations.Length > 0)
        {
            Label(button, translations);
        }
        return button;
    }

    private static void Label(GameObject button, params string[] translations)
    {
        var label = Make("Text", button, typeof(Text));
        // The Text shows the first translation; Translate keeps the whole list.
        label.AddComponent<Translate>().Translations = translations;
        label.GetComponent<Text>().text = translations[0];
    }

    private static void Open(GameObject from, GameObject panel)
    {
        from.SetActive(false);
        panel.SetActive(true);
    }

    private static void Close(GameObject menu, Action action)
    {
        menu.SetActive(false);
        action();
    }

    public static void Run(float seconds)
    {
        // Rounds seconds to whole frames, then adds one. A wait of 0.5 runs 30 + 1 = 31 frames,
        // and a wait of 0 or less still runs one.
        for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--)
        {
            Engine.Frame(FrameTime);
        }
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// A Button is submitted; any other object gets the mouse going down on it, then up a frame later.
    /// </summary>
    public static bool Click(string name)
    {
        // Looked up through GameObject.Find, not through the name table that Menu and Set use.
        var target = GameObject.Find(name);
        if (target == null)
        {
            return false;
        }
        if (target.GetComponent<Button>() != null)
        {
            // A Button gets a submit event and one frame, with no mouse messages.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
            Engine.Frame(FrameTime);
            return true;
        }
        // The button state changes before each message, so a handler reading Input sees it held in
        // OnMouseDown and released in OnMouseUpAsButton. Two frames pass in all.
        Input.SetMouseButton(true);
        target.SendMessage("OnMouseDown");
        Engine.Frame(FrameTime);
        Input.SetMouseButton(false);
        target.SendMessage("OnMouseUpAsButton");
        Engine.Frame(FrameTime);
        return true;
    }

    public static void Drag(float dx, float dy)
    {
        // Twelve frames in all: a press, ten moves of a tenth each, and a release. Drag 100 0
        // moves the mouse 10 units right per step, with Mouse X set to 10.
        const int steps = 10;
        Input.SetMouseButton(true);
        Engine.Frame(FrameTime);
        for (int i = 0; i < steps; i++)
        {
            Input.SetAxis("Mouse X", dx / steps);
            Input.SetAxis("Mouse Y", dy / steps);
            Input.mousePosition = Input.mousePosition + new Vector3(dx / steps, dy / steps, 0f);
            Engine.Frame(FrameTime);
        }
        Input.SetMouseButton(false);
        Engine.Frame(FrameTime);
    }

    public static void Key(KeyCode key)
    {
        Input.SetKey(key);
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// The editor's context menu: calls the [ContextMenu(item)] method of a component of the object.
    /// </summary>
    public static bool Menu(string name, string item)
    {
        return OnFirst(name, component =>
        {
            // Public and non-public instance methods are searched for a ContextMenu attribute
            // whose item equals the given text, and the first match is invoked with no arguments.
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
            // An exception inside the invoked method comes back wrapped in
            // TargetInvocationException.
            method?.Invoke(component, null);
            return method != null;
        });
    }

    /// <summary>
    /// The editor's inspector: sets the public field of a component of the object to the value, read as the field's type.
    /// </summary>
    public static bool Set(string name, string field, string value)
    {
        return OnFirst(name, component =>
        {
            var info = component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
            // When no field matches, the null-conditional call skips its whole argument, so
            // info.FieldType is never read. Enums are parsed by member name; any other value goes
            // through Convert.ChangeType, so an int field takes "20" and a float takes "0.5",
            // while a GameObject field throws InvalidCastException.
            info?.SetValue(component, info.FieldType.IsEnum ? Enum.Parse(info.FieldType, value) : Convert.ChangeType(value, info.FieldType, CultureInfo.InvariantCulture));
            return info != null;
        });
    }

    /// <summary>
    /// Tries each component of the built object of that name, inactive or not, until one is done.
    /// </summary>
    private static bool OnFirst(string name, Func<Component, bool> action)
    {
        GameObject target;
        // Unknown names give false. Any stops at the first component, in GetComponents order,
        // whose action returns true.
        return built.TryGetValue(name, out target) && target.GetComponents<Component>().Any(action);
    }

    /// <summary>
    /// Each active object, indented under its parent, with what a player would see of it.
    /// </summary>
    public static string Show()
    {
        var text = new StringBuilder();
        text.Append("screen ").Append(Screen.width).Append(" x ").Append(Screen.height).Append(' ').Append(Screen.orientation).AppendLine();
        // Roots are the transforms with no parent, in the order FindObjectsOfType returns them.
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null))
        {
            Show(root, 0, text);
        }
        return text.ToString();
    }

    private static void Show(Transform item, int depth, StringBuilder text)
    {
        // An inactive object is skipped with its whole subtree, even where a child is itself
        // active.
        if (!item.gameObject.activeSelf)
        {
            return;
        }
        text.Append(' ', depth * 2).Append(item.name);
        var label = item.GetComponent<Text>();
        if (label != null)
        {
            text.Append(" \"").Append(label.text.Replace("\n", " ")).Append("\" ").Append(label.color);
        }
        var image = item.GetComponent<Image>();
        if (image != null)
        {
            text.Append(" image ").Append(image.color);
        }
        var toggle = item.GetComponent<Toggle>();
        if (toggle != null)
        {
            text.Append(toggle.isOn ? " on" : " off");
        }
        var sound = item.GetComponent<AudioSource>();
        if (sound != null)
        {
            text.Append(sound.isPlaying ? " playing" : " stopped").Append(sound.mute ? " muted" : string.Empty);
        }
        var cube = item.GetComponent<CubeBehaviour>();
        if (cube != null)
        {
            // The cube always shows its rotation and the bytes of its current node, joined by
            // spaces, instead of its position and scale.
            text.Append(" rotation ").Append(item.localEulerAngles).Append(" cubes [").Append(string.Join(" ", cube.GetNode().Bytes)).Append(']');
        }
        else
        {
            // Other objects show only what differs from the default. Position and scale are
            // compared through Vector3 inequality, and rotation only counts beyond 0.01 degrees
            // from identity.
            text.Append(item.localPosition != Vector3.zero ? " at " + item.localPosition : string.Empty)
                .Append(Quaternion.Angle(item.localRotation, Quaternion.identity) > 0.01f ? " rotation " + item.localEulerAngles : string.Empty)
                .Append(item.localScale != new Vector3(1f, 1f, 1f) ? " scale " + item.localScale : string.Empty);
        }
        var camera = item.GetComponent<Camera>();
        if (camera != null)
        {
            text.Append(" field of view ").Append(camera.fieldOfView.ToString(CultureInfo.InvariantCulture));
        }
        var particle = item.GetComponent<ParticleSystem>();
        if (particle != null)
        {
            text.Append(particle.isStopped ? " stopped" : " playing");
        }
        text.AppendLine();
        foreach (Transform child in item)
        {
            Show(child, depth + 1, text);
        }
    }
}
