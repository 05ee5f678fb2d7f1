/*
 * Drives a puzzle made of eight small cubes held as children of one rotating parent. Init either
 * places the cubes at once or replays a queue of nodes, one small-cube move at a time, and then
 * calls Initialized to start gameplay. Update works through one branch per frame in priority
 * order: the init queue, rotation snapping, easing toward TargetRotation, and then help playback
 * or drag rotation. Help gets a path from Finder for the current arrangement, plays it, and then
 * plays a second path that leads back to the saved starting arrangement. CheckSolution compares
 * the cube values, ordered by Index, with Finder.Solution and runs the win sequence on a match.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class CubeBehaviour : GeneralBehaviour
{
    public GameObject CommandPanel;
    public GameObject PausePanel;
    public bool NeedAlignRotation;

    private Transform _transformCache;

    public Transform transformCache
    {
        get
        {
            if (this._transformCache == null)
            {
                this._transformCache = transform;
            }
            return this._transformCache;
        }
    }

    private AudioSource _MouseDownSound;

    public AudioSource MouseDownSound
    {
        get
        {
            if (this._MouseDownSound == null)
            {
                this._MouseDownSound = GameObject.Find("MouseDownSound").GetComponent<AudioSource>();
            }
            return this._MouseDownSound;
        }
    }

    private AudioSource _Music;

    public AudioSource Music
    {
        get
        {
            if (this._Music == null)
            {
                var go = GameObject.Find("MainMusicTheme");
                if (go != null)
                {
                    this._Music = go.GetComponent<AudioSource>();
                }
            }
            return this._Music;
        }
    }

    private AudioSource _BackSound;

    public AudioSource BackSound
    {
        get
        {
            if (this._BackSound == null)
            {
                var go = GameObject.Find("BackgroundSound");
                if (go != null)
                {
                    this._BackSound = go.GetComponent<AudioSource>();
                }
            }
            return this._BackSound;
        }
    }

    /// <summary>
    /// A null value means the result is not computed yet; the IsInitialized setter and
    /// CheckSolution clear it.
    /// </summary>
    private bool? _IsSolved = null;

    public bool IsSolved
    {
        get
        {
            if (!this._IsSolved.HasValue)
            {
                // Cube values are compared position by position with the solution bytes after
                // ordering by Index, the same ordering GetNode uses.
                this._IsSolved = Finder.Solution.Bytes.SequenceEqual(Cubes.OrderBy(c => c.Index).Select(c => c.Value));
            }
            // A cached true still reads as unsolved while the cube is not initialized or the pause
            // panel is open.
            return this._IsSolved.Value && this.IsInitialized;
        }
    }

    private bool _IsInitialized = false;

    public bool IsInitialized
    {
        get
        {
            // An open pause panel makes the cube count as uninitialized, which stops the timer,
            // input and help playback in Update.
            return this._IsInitialized && !PausePanel.activeSelf;
        }
        set
        {
            this._IsInitialized = value;
            this._IsSolved = null;
        }
    }

    /// <summary>
    /// True while any small cube is animating or a whole-cube rotation is pending; Update waits on
    /// this before starting the next move.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return Cubes.Any(c => c.IsMoving) || this.TargetRotation.HasValue;
        }
    }

    public float Sensitivity = 15f;
    /// <summary>
    /// Slot i holds the cube whose Index is i, as filled by UpdateCubes.
    /// </summary>
    public SmallCubeBehaviour[] Cubes = new SmallCubeBehaviour[8];
    /// <summary>
    /// Moves waiting to be replayed during initialization; it is null when no initialization is
    /// running.
    /// </summary>
    private Queue<Node> InitNodes;

    private bool IsIntroPlayed;

    /// <summary>
    /// The arrangement saved when help was requested, so the help moves can be undone afterwards;
    /// it is cleared once the return path is queued.
    /// </summary>
    private Node HelpSourceNode;
    private Queue<Node> HelpNodes;

    public override void Start()
    {
        this.UpdateCubes();
    }

    /// <summary>
    /// Rebuilds the Cubes table from the children, which must each carry a SmallCubeBehaviour, and
    /// hides any cube whose Value is 0.
    /// </summary>
    public void UpdateCubes()
    {
        foreach (Transform child in this.transformCache)
        {
            SmallCubeBehaviour cube = child.GetComponent<SmallCubeBehaviour>();
            cube.UpdatePositionInfo();
            this.Cubes[cube.Index] = cube;
            if (cube.Value == 0)
            {
                cube.gameObject.SetActive(false);
            }
        }
    }

    public enum State
    {
        Initialize,
        Gameplay,
        Help,
        End
    }

    public void AlignRotation()
    {
        this.NeedAlignRotation = true;
    }

    public Node Source { get; private set; }

    public void Init(IEnumerable<Node> nodes, Node sourceNode, bool force = false)
    {
        this.IsInitialized = false;

        this.GameTime = 0f;
        Transform timerButton = CommandPanel.transform.FindChild("TimerButton");
        // Shows the stored Level.GameTime, because the local GameTime only gathers the fraction of
        // a second not yet added to it.
        timerButton.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = TimeSpanExtension.ToTimeString(TimeSpan.FromSeconds(Level.GameTime));
        timerButton.FindChild("ShadowText").GetComponent<UnityEngine.UI.Text>().text = TimeSpanExtension.ToTimeString(TimeSpan.FromSeconds(Level.GameTime));
        this.ShowHelpsLeftCount();

        this.HelpSourceNode = null;
        this.HelpNodes = null;
        this.Source = sourceNode;
        // Forced init applies the first node at once; otherwise the moves are queued after 0.5 s
        // and Update replays them.
        if (force)
        {
            var node = nodes.First();
            this.Reset();
            for (byte p = 0; p < node.Bytes.Length; p++)
            {
                // Each byte position becomes the Index of the cube with that value: if Bytes[0] is
                // 3, the cube whose Value is 3 gets Index 0.
                Cubes.Where(c => c.Value == node.Bytes[p]).First().Index = p;
            }
            this.Initialized();
        }
        else
        {
            this.SetTimeoutAction(0.5f, () => this.InitNodes = new Queue<Node>(nodes));
        }
    }

    void Initialized()
    {
        this.IsInitialized = true;
        this.InitNodes = null;
        this.CommandPanel.SetActive(true);
        Level.CubeInitialized();
        // On level 1 the intro plays once, with IsInitialized set back to false so input stays off
        // while it runs.
        if (Level.LevelNumber == 1 && !this.IsIntroPlayed)
        {
            this.IsInitialized = false;
            this.GetComponent<Intro>().Play();
            this.IsIntroPlayed = true;
        }
        // Rescans the children so Cubes matches the indices that were just applied.
        this.UpdateCubes();
    }

    public Node GetNode()
    {
        var nodes = from c in this.Cubes orderby c.Index select c.Value;

        return new Node(nodes.ToArray(), null, Node.NodeMoveType.None, true);
    }

    public void Replay()
    {
        this.Reset();
        this.gameObject.SetActive(false);
        Level.LoadGame(true);
        this.gameObject.SetActive(true);
        // The 0.51 s delay is just longer than the 0.5 s delay Init uses before it queues nodes.
        this.SetTimeoutAction(0.51f, () => this.IsInitialized = false);
    }

    public void Help()
    {
        // The help limit is 3 minus one per 20 levels: levels 1–20 allow 3, and level 25 gives
        // floor(24/20)=1, so it allows 2.
        if (this.IsInitialized && Level.HelpCount < 3 - Mathf.FloorToInt((Level.LevelNumber - 1) / 20f))
        {
            Level.HelpCount++;
            this.HelpSourceNode = this.GetNode();
            this.HelpNodes = new Queue<Node>(Finder.GetPath(this.HelpSourceNode, false));
            this.ShowHelpsLeftCount();
            // Turning back to the identity rotation comes first, because Update handles
            // TargetRotation before it plays help moves.
            this.TargetRotation = Quaternion.Euler(Vector3.zero);
        }
    }

    public void ShowHelpsLeftCount()
    {
        Transform helpButton = CommandPanel.transform.FindChild("HelpButton");
        foreach (Transform child in helpButton)
        {
            UnityEngine.UI.Text t = child.GetComponent<UnityEngine.UI.Text>();
            if (t != null)
            {
                // Replaces the last character of each text child with the remaining count: on
                // level 1 with one help used, the label ends in "2".
                t.text = t.text.Substring(0, t.text.Length - 1) + (3 - Mathf.FloorToInt((Level.LevelNumber - 1) / 20f) - Level.HelpCount).ToString();
            }
        }
    }

    private Quaternion? _TargetRotation;

    public Quaternion? TargetRotation
    {
        get
        {
            return this._TargetRotation;
        }
        set
        {
            // The click sound plays only for targets more than 20 degrees away, so small snaps
            // stay silent.
            if (value.HasValue && Quaternion.Angle(transform.rotation, value.Value) > 20f)
            {
                this.MouseDownSound.Play();
            }
            this._TargetRotation = value;
            if (FallDown)
            {
                throw new Exception();
            }
        }
    }

    public bool FallDown = false;

    public float? MouseDownTime = null;
    public bool? MouseDownTrace = null;
    /// <summary>
    /// Gathers frame time; each time it reaches one second, it is added to Level.GameTime and
    /// reset.
    /// </summary>
    float GameTime;
    public override void Update()
    {
        // OnDisable sets the scale to zero, and it grows back at 4 units per second, taking about
        // 0.25 s.
        if (this.transformCache.localScale.x < 1f)
        {
            this.transformCache.localScale = Vector3.MoveTowards(this.transformCache.localScale, new Vector3(1f, 1f, 1f), Time.deltaTime * 4f);
        }

        if (this.IsInitialized)
        {
            GameTime += Time.smoothDeltaTime;
            if (GameTime >= 1f)
            {
                // For example, a stored time of 10 and an accumulated 1.02 s give 11; the extra
                // 0.02 s is dropped when the accumulator resets.
                int time = Mathf.FloorToInt(Level.GameTime + GameTime);
                Transform timerButton = CommandPanel.transform.FindChild("TimerButton");
                timerButton.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = TimeSpanExtension.ToTimeString(TimeSpan.FromSeconds(time));
                timerButton.FindChild("ShadowText").GetComponent<UnityEngine.UI.Text>().text = TimeSpanExtension.ToTimeString(TimeSpan.FromSeconds(time));
                Level.GameTime = time;
                GameTime = 0f;
            }
        }

        // Only one cube is moved at a time, and only when nothing is animating; an empty queue
        // completes initialization.
        if (!this.IsInitialized && !this.IsMoving && this.InitNodes != null)
        {
            if (this.InitNodes.Count > 0)
            {
                Node node = this.InitNodes.Dequeue();
                this.Cubes[node.Position].Move();
            }
            else
            {
                this.Initialized();
            }
        }
        else if (this.NeedAlignRotation && !this.IsMoving)
        {
            // Each Euler angle is rounded to the nearest multiple of 90: x of 80 gives
            // round(0.89)=1, so 90.
            this.TargetRotation = Quaternion.Euler(
                new Vector3(
                    Mathf.RoundToInt(transform.rotation.eulerAngles.x / 90) * 90,
                    Mathf.RoundToInt(transform.rotation.eulerAngles.y / 90) * 90,
                    Mathf.RoundToInt(transform.rotation.eulerAngles.z / 90) * 90
                )
           );
            this.NeedAlignRotation = false;
        }
        else if (this.TargetRotation.HasValue)
        {
            var curEuler = this.transformCache.rotation.eulerAngles;

            // Turns at 180 degrees per second.
            this.transformCache.rotation = Quaternion.RotateTowards(this.transformCache.rotation, this.TargetRotation.Value, 180f * Time.deltaTime);

            // The rotation ends when the target is reached or when a step makes no progress, so
            // floating-point drift cannot keep it running; the exact target is then set and saved.
            if (this.transformCache.rotation.eulerAngles == this.TargetRotation.Value.eulerAngles
                || this.transformCache.rotation.eulerAngles == curEuler)
            {
                this.transformCache.eulerAngles = this.TargetRotation.Value.eulerAngles;
                Level.Save();
                this.TargetRotation = null;
            }
        }
        else if (this.IsInitialized)
        {
            // Help moves play one per idle frame, then the return path plays, and the next idle
            // frame with nothing queued ends help.
            if (this.HelpNodes != null)
            {
                if (!this.IsMoving && this.HelpNodes.Count > 0)
                {
                    Node hNode = this.HelpNodes.Dequeue();
                    this.Cubes[hNode.Position].Move();
                }
                else if (!this.IsMoving && this.HelpSourceNode != null)
                {
                    // The timeout gets scheduled again on every idle frame during the 0.3 s wait;
                    // comparing against srcNode lets only the first one queue the return path,
                    // because it clears HelpSourceNode.
                    var srcNode = this.HelpSourceNode;
                    this.SetTimeoutAction(0.3f, () =>
                      {
                          if (this.HelpSourceNode == srcNode)
                          {
                              this.HelpNodes = new Queue<Node>(Finder.GetPathTo(srcNode));
                              this.HelpSourceNode = null;
                          }
                      });
                }
                else if (!this.IsMoving)
                {
                    this.HelpNodes = null;
                }
            }
            else if (Input.GetMouseButtonDown(0) && Input.touchCount <= 1)
            {
                // A press starts a drag, and a release clears it and saves the rotation.
                this.MouseDownTime = Time.time;
                this.MouseDownTrace = false;
            }
            else if (Input.GetMouseButtonUp(0) && Input.touchCount <= 1)
            {
                this.MouseDownTime = null;
                this.MouseDownTrace = null;
                Level.Save();
            }
            else if ((Input.touchCount == 0 && Input.GetMouseButton(0) || Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved) && !this.IsMoving)
            {
                // A drag rotates when the press has lasted over 0.25 s or while MouseDownTrace is
                // still false, the value a press sets.
                if ((this.MouseDownTime.HasValue && (Time.time - this.MouseDownTime) > 0.25f) || (this.MouseDownTrace.HasValue && !this.MouseDownTrace.Value))
                {
                    float h = Input.GetAxis("Mouse X") * this.Sensitivity;
                    float v = Input.GetAxis("Mouse Y") * this.Sensitivity;
                    // Pointer movement is multiplied by Sensitivity and then by Deg2Rad, and
                    // applied in world space; vertical movement turns around both x and z.
                    this.transformCache.Rotate(Mathf.Deg2Rad * v, -Mathf.Deg2Rad * h, Mathf.Deg2Rad * v, Space.World);
                }
            }
        }
    }

    public void Reset()
    {
        // Refills any empty slot first, so the loop below never reaches a null cube.
        if (Cubes.Any(c => c == null))
        {
            this.UpdateCubes();
        }

        foreach (var cube in Cubes)
        {
            cube.Reset();
        }

        // Rescans after the per-cube resets so Cubes reflects their new indices, then clears the
        // parent's rotation.
        this.UpdateCubes();
        this.transform.localEulerAngles = Vector3.zero;
    }

    public void OnDisable()
    {
        // Zero scale makes Update grow the cube back in when it is enabled again.
        this.transformCache.localScale = Vector3.zero;
        try
        {
            this.CommandPanel.SetActive(false);

            // BackSound is stopped only when the music object is found; any exception while
            // disabling is ignored.
            if (this.Music != null)
            {
                this.BackSound.Stop();
            }
        }
        catch
        {
        }
    }

    public void OnEnable()
    {
        this.BackSound.Play();
    }

    public void CheckSolution()
    {
        // Re-sorting puts the cube with the lowest Index first before the solved check.
        this.Cubes = this.Cubes.OrderBy(c => c.Index).ToArray();
        this._IsSolved = null;
        // The check and the save are skipped while help moves are playing.
        if (HelpNodes == null)
        {
            if (this.IsSolved)
            {
                this.TargetRotation = Quaternion.Euler(Vector3.zero);
                // Clearing IsInitialized stops the timer and input once the cube is solved.
                this.IsInitialized = false;

                (Instantiate(Level.Fireworks) as GameObject).SetActive(true);

                GameObject.Find("LevelCompleteSound").GetComponent<AudioSource>().Play();

                Level.SaveResult();
                this.CommandPanel.SetActive(false);

                // The end menu opens 0.8 s later, after the fireworks and the completion sound
                // have started.
                this.SetTimeoutAction(0.8f, () =>
                {
                    Level.EndLevelMenu.SetActive(true);
                    Level.EndLevelMenu.GetComponent<EndGame>().Activate();
                });
            }
            // Progress is saved after every check, whether or not the cube is solved.
            Level.Save();
        }
    }
}
