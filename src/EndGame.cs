/*
 * Fades a UI Image, or a Text when there is no Image, up to stopAlpha every frame, and on Activate
 * turns on child EndGame elements whose own OnEnable continues the chain. Elements named "Star"
 * followed by a number light up in turn against Level.Stars, with a sound. Activate also picks a
 * header for the star count and fills in result values or the next level number. OnDisable sets
 * alpha back to zero and turns off active children, so the whole sequence plays again on the next
 * activation.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGame : GeneralBehaviour
{
    private bool start = false;

    /// <summary>
    /// The alpha at which the fade stops and the element counts as finished.
    /// </summary>
    public float stopAlpha = 0.902f;

    public bool IgnoreStart = false;

    public float alphaSpeed = 2f;

    public GameObject RootObject;

    private Text _Text;

    public Text Text
    {
        get
        {
            if (this._Text == null)
            {
                this._Text = this.GetComponent<Text>();
            }
            return this._Text;
        }
    }

    private Image _Image;

    public Image Image
    {
        get
        {
            if (this._Image == null)
            {
                this._Image = this.GetComponent<Image>();
            }
            return this._Image;
        }
    }

    /// <summary>
    /// Reads and writes the Image color when there is one, and otherwise the Text color.
    /// </summary>
    public Color CurrentColor
    {
        get
        {
            if (Image != null)
            {
                return Image.color;
            }
            return Text.color;
        }
        set
        {
            if (Image != null)
            {
                Image.color = value;
            }
            else
            {
                Text.color = value;
            }
        }
    }

    public Transform _NextTransform;

    /// <summary>
    /// The transform whose children Activate and OnDisable go through; it defaults to this object.
    /// </summary>
    public Transform NextTransform
    {
        get
        {
            if (this._NextTransform == null)
            {
                this._NextTransform = transform;
            }
            return this._NextTransform;
        }
    }

    /// <summary>
    /// When false, enabling the object calls Activate automatically; when true, Activate must be
    /// called directly, as CubeBehaviour does for the end menu.
    /// </summary>
    public bool EnableSelf;
    public bool IsNewLevelMenu;

    public bool IgnoreSettingData = false;

    public bool ShowValues = false;
    public bool DisableRoot = false;

    public override void Start() { }

    public void OnEnable()
    {
        if (!this.EnableSelf)
        {
            this.Activate();
        }
    }

    bool finished;

    public void Activate()
    {
        if (!NextTransform.gameObject.activeSelf)
        {
            NextTransform.gameObject.SetActive(true);
        }
        finished = false;
        // Random.Range with int bounds excludes the upper bound, so the variant is 1 or 2; three
        // stars give "Header3_1" or "Header3_2".
        string name = string.Format("Header{0}_{1}", Level.Stars, Random.Range(1, 3));
        foreach (Transform child in this.NextTransform)
        {
            // On levels above 0 only the matching header stays active.
            if (child.name.StartsWith("Header") && Level.LevelNumber > 0)
            {
                child.gameObject.SetActive(child.name == name);
            }
            else
            {
                // Turning on a child EndGame starts its own OnEnable and fade, which cascades the
                // sequence down the hierarchy.
                EndGame eg = child.GetComponent<EndGame>();
                if (eg != null)
                {
                    eg.gameObject.SetActive(true);
                }
            }
        }
        if (!this.IgnoreSettingData)
        {
            if (this.ShowValues && !this.IsNewLevelMenu)
            {

                GameObject.Find("TimesValue").GetComponent<TextValue>().SetValue(Level.GameTime);
                GameObject.Find("HintsValue").GetComponent<TextValue>().SetValue(Level.HelpCount);
                GameObject.Find("TurnsValue").GetComponent<TextValue>().SetValue(Level.TurnsCount);
                GameObject.Find("ExpValue").GetComponent<TextValue>().SetValue(Level.Experience);

                // After the results are shown, the stored level progress and cube state keys are
                // removed.
                PlayerPrefs.DeleteKey("LevelNumber");
                PlayerPrefs.DeleteKey("TurnsCount");
                PlayerPrefs.DeleteKey("HelpCount");
                PlayerPrefs.DeleteKey("GameTime");

                PlayerPrefs.DeleteKey("CubeRotationX");
                PlayerPrefs.DeleteKey("CubeRotationY");
                PlayerPrefs.DeleteKey("CubeRotationZ");
                PlayerPrefs.DeleteKey("CubeData");
                PlayerPrefs.DeleteKey("CubeSourceData");
            }
            else if (this.IsNewLevelMenu)
            {
                // The new-level menu shows the number of the next level.
                GameObject.Find("NewLevelNumber").GetComponent<TextValue>().SetText((Level.LevelNumber + 1).ToString());
            }
        }
    }

    /// <summary>
    /// Resetting alpha to zero makes the fade start over the next time the object is enabled.
    /// </summary>
    public void OnDisable()
    {
        if (DisableRoot)
            RootObject.SetActive(false);
        this.finished = false;
        // Stars go back to their unlit dark blue, fully transparent.
        if (this.name.StartsWith("Star"))
        {
            this.CurrentColor = new Color(
                0x13 / 255f,
                0x40 / 255f,
                0x65 / 255f,
                0f);
        }
        else
        {
            this.CurrentColor = new Color(
                this.CurrentColor.r,
                this.CurrentColor.g,
                this.CurrentColor.b,
                0f);
        }

        // Turning off active children runs their OnDisable, which resets each level in the
        // hierarchy in turn.
        foreach (Transform child in NextTransform)
        {
            var eg = child.GetComponent<EndGame>();
            if (eg != null && child.gameObject.activeSelf)
            {
                eg.gameObject.SetActive(false);
            }
        }

        // Record texts are hidden again and their flags cleared.
        if (this.ShowBestExp)
        {
            Text text = NextTransform.FindChild("BestExpText").GetComponent<Text>();
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
            this.ShowBestExp = false;
        }

        if (this.ShowBestTime)
        {
            Text text = NextTransform.FindChild("BestTimeText").GetComponent<Text>();
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
            this.ShowBestTime = false;
        }
    }

    public int Stars => Level.Stars;

    /// <summary>
    /// Alpha rises by alphaSpeed per second: at 2 with a limit of 0.902, the fade takes about 0.45
    /// s.
    /// </summary>
    public override void Update()
    {
        if (!this.IgnoreStart)
        {
            // The finishing step runs once per activation, because finished stays true until the
            // next Activate or OnDisable.
            if (this.CurrentColor.a < this.stopAlpha)
            {
                this.CurrentColor = new Color(
                    this.CurrentColor.r,
                    this.CurrentColor.g,
                    this.CurrentColor.b,
                    this.CurrentColor.a + (Time.deltaTime * this.alphaSpeed));
            }
            else if (!this.finished)
            {
                this.CurrentColor = new Color(
                    this.CurrentColor.r,
                    this.CurrentColor.g,
                    this.CurrentColor.b,
                    this.stopAlpha);
                this.finished = true;

                // A star's number comes from its name: "Star3" gives 3.
                if (this.name.StartsWith("Star"))
                {
                    int starNum = -1;
                    if (int.TryParse(this.name.Replace("Star", string.Empty), out starNum) && starNum > -1)
                    {
                        AudioSource sound = GameObject.Find("StarSound").GetComponent<AudioSource>();
                        // Stars light in sequence every 0.6375 s: Star1 right away, Star2 after
                        // 0.6375 s, Star3 after 1.275 s.
                        this.SetTimeoutAction((0.03f * 21.25f) * (starNum - 1), () =>
                        {
                            // Stars up to Level.Stars turn white and replay the star sound from
                            // the start; the others stay dark.
                            GetComponent<Image>().color = starNum <= Stars ?
                                Color.white :
                                new Color(0x13 / 255f, 0x40 / 255f, 0x65 / 255f);
                            if (starNum <= Stars)
                            {
                                if (sound.isPlaying)
                                {
                                    sound.Stop();
                                }
                                sound.Play();
                            }
                        }
                         );
                    }
                }
            }
        }

        // While a record flag is set, a reveal is scheduled on every frame until OnDisable clears
        // it; the time record comes 0.25 s after the experience record when both are shown.
        float currDelay = 0f;
        if (this.ShowBestExp)
        {
            currDelay += 0.25f;
            this.SetTimeoutAction(currDelay, () =>
            {
                Text text = NextTransform.FindChild("BestExpText").GetComponent<Text>();
                text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
            });
        }

        if (this.ShowBestTime)
        {
            currDelay += 0.25f;
            this.SetTimeoutAction(currDelay, () =>
            {
                Text text = NextTransform.FindChild("BestTimeText").GetComponent<Text>();
                text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
            });
        }
    }

    private bool ShowBestExp = false;

    /// <summary>
    /// Sets the flag that Update reads to reveal the best-experience text.
    /// </summary>
    public void ShowExpRecord()
    {
        this.ShowBestExp = true;
    }

    private bool ShowBestTime = false;

    public void ShowTimeRecord()
    {
        this.ShowBestTime = true;
    }
}
