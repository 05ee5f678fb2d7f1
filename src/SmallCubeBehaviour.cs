/*
 * Drives one small cube of a 2×2×2 sliding puzzle. Each cube sits at one of eight corners, tracked
 * as 0/1 grid coordinates X, Y, Z, and its local position is ±MAX_POS on each axis. The cube whose
 * Value is 0 acts as the empty slot. Clicking a cube next to that empty cube swaps the two: the
 * clicked cube slides over several frames in Update while the empty one jumps at once. When a
 * slide ends, the grid coordinates are refreshed from the position and the shared Level.Cube is
 * asked to check for a solution.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;
using UnityEngine.Events;
using UnityEngine.UI;

public class SmallCubeBehaviour : GeneralBehaviour
{
    public static AudioSource _MovementSound;
    /// <summary>
    /// Resolved lazily from the scene object named MovementSound and cached in a static field
    /// shared by every cube.
    /// </summary>
    public static AudioSource MovementSound
    {
        get
        {
            if (_MovementSound == null)
                _MovementSound = GameObject.Find("MovementSound").GetComponent<AudioSource>();
            return _MovementSound;
        }
    }

    public float speed;

    /// <summary>
    /// Destination local position while a slide is in progress; null when still, which is what
    /// IsMoving reports.
    /// </summary>
    public Vector3? target;

    public int X;
    public int Y;
    public int Z;
    private const float MAX_POS = 1.05F;
    /// <summary>
    /// Corner number 0–7 with X, Y, Z as bits; for example X=1, Y=0, Z=1 gives 5.
    /// </summary>
    public int Index
    {
        get
        {
            return X * 4 + Y * 2 + Z;
        }
        set
        {
            // Decodes bit by bit, e.g. 6 gives X=1, Y=1, Z=0; a value above 7 cannot round-trip (8
            // decodes to 7), so the check below throws.
            X = Convert.ToInt32(value / 4 >= 1);
            Y = Convert.ToInt32((value - 4 * X) / 2 >= 1);
            Z = Convert.ToInt32(value - 4 * X - 2 * Y > 0);

            if (Index != value)
                throw new Exception("A!!!");

            // A forced move snaps the cube straight to the corner, with 0 mapping to -MAX_POS and
            // 1 to +MAX_POS.
            Move(new Vector3(X, Y, Z), true);
        }
    }

    private byte? _Value;
    public byte Value
    {
        get
        {
            // Parsed once from the object name with the cube__ prefix removed, so cube__3 yields
            // 3; the setter only succeeds while no value is known yet.
            if (!_Value.HasValue)
                _Value = Convert.ToByte(name.Replace("cube__", string.Empty));
            return _Value.Value;
        }
        set
        {
            if (_Value.HasValue)
                throw new Exception();
            _Value = value;
        }
    }

    private Transform _transformCache;
    public Transform transformCache
    {
        get
        {
            if (_transformCache == null)
                _transformCache = transform;
            return _transformCache;
        }
    }

    private SmallCubeBehaviour _Hidden;
    public SmallCubeBehaviour Hidden
    {
        get
        {
            if (_Hidden == null)
                _Hidden = transformCache.parent.FindChild("cube__0").GetComponent<SmallCubeBehaviour>();
            return _Hidden;
        }
    }

    public bool IsMoving
    {
        get
        {
            return target != null;
        }
    }

    public override void Start()
    {
        UpdatePositionInfo();
    }

    private Vector3 SourcePosition;
    private byte SourceValue;

    private float moveTime;
    private float OnMouseDownTime = float.NaN;

    public override void Update()
    {
        // On arrival moveTime is set to -1, so later frames skip this block until the deferred
        // completion resets it to 0.
        if (IsMoving && moveTime >= 0)
        {
            transformCache.localPosition = Vector3.MoveTowards(transformCache.localPosition, target.Value, Time.deltaTime * speed);
            if (transformCache.localPosition == target.Value)
            {
                // Completion runs through SetTimeoutAction rather than inline; target stays set
                // until then, so IsMoving remains true until the action clears it, refreshes X, Y,
                // Z and runs the solution check.
                SetTimeoutAction(0, () =>
                {
                    target = null;
                    UpdatePositionInfo();
                    CheckSolution();
                    moveTime = 0;
                });
                moveTime = -1;
            }

            else
                moveTime += Time.deltaTime;
        }
    }

    public void Reset()
    {
        // Returns the cube to its starting corner: values 1–6 go to Index Value-1, the empty cube
        // 0 goes to Index 6 and value 7 goes to Index 7.
        switch (Value)
        {
            case 1:
                X = 0;
                Y = 0;
                Z = 0;
                break;
            case 2:
                X = 0;
                Y = 0;
                Z = 1;
                break;
            case 3:
                X = 0;
                Y = 1;
                Z = 0;
                break;
            case 4:
                X = 0;
                Y = 1;
                Z = 1;
                break;
            case 5:
                X = 1;
                Y = 0;
                Z = 0;
                break;
            case 6:
                X = 1;
                Y = 0;
                Z = 1;
                break;
            case 0:
                X = 1;
                Y = 1;
                Z = 0;
                break;
            case 7:
                X = 1;
                Y = 1;
                Z = 1;
                break;
        }

        // E.g. Value 3 gives (0,1,0) and a local position of (-1.05, 1.05, -1.05).
        transformCache.localPosition = new Vector3(X == 0 ? -MAX_POS : MAX_POS, Y == 0 ? -MAX_POS : MAX_POS, Z == 0 ? -MAX_POS : MAX_POS);
    }

    public SmallCubeBehaviour UpdatePositionInfo()
    {
        // While sliding, the destination rather than the current position decides the grid cell,
        // so X, Y, Z already name where the cube is going; each axis is 1 if positive, else 0.
        Vector3 pos = target == null ? transformCache.localPosition : target.Value;
        X = pos.x > 0 ? 1 : 0;
        Y = pos.y > 0 ? 1 : 0;
        Z = pos.z > 0 ? 1 : 0;
        return this;
    }

    public float Distance
    {
        get
        {
            // Measured in grid units: 1 for a neighbouring corner, about 1.41 across a face and
            // about 1.73 across the cube.
            return Vector3.Distance(new Vector3(X, Y, Z), new Vector3(Hidden.X, Hidden.Y, Hidden.Z));
        }
    }

    public void Move()
    {
        // Counts the axes shared with the empty cube; exactly 2 means the cubes differ on one axis
        // and are neighbours.
        int c = Convert.ToInt32(X == Hidden.X) + Convert.ToInt32(Y == Hidden.Y) + Convert.ToInt32(Z == Hidden.Z);

        // The swap also requires the current state's hash to be present in Finder.Table.
        if (c == 2 && Finder.Table.ContainsKey(Level.Cube.GetNode().Hash))
        {
            // Restarting the shared sound makes it play from the start for each swap.
            if (MovementSound.isPlaying)
                MovementSound.Stop();
            MovementSound.Play();
            // Both positions are read before either changes. This cube only gets a target and
            // slides, while the empty cube, having Value 0, snaps immediately into the vacated
            // corner.
            Move(Hidden.transformCache.localPosition);
            Hidden.Move(transformCache.localPosition);
        }
    }

    private void Move(Vector3 target, bool force = false)
    {
        // Snaps the requested point to a corner by the sign of each axis.
        target = new Vector3(target.x > 0 ? MAX_POS : -MAX_POS, target.y > 0 ? MAX_POS : -MAX_POS, target.z > 0 ? MAX_POS : -MAX_POS);

        // The empty cube and forced moves jump instantly; any other cube is animated through
        // Update.
        if (Value == 0 || force)
        {
            transformCache.localPosition = target;
            UpdatePositionInfo();
            this.target = null;
        }
        else
            this.target = target;
    }

    public override string ToString()
    {
        return string.Format("[{0}, {1}, {2}]", X, Y, Z);
    }

    public void OnMouseDown()
    {
        // Ignored during multi-touch. The press time is kept for 0.15 s and then cleared.
        if (Input.touchCount <= 1)
        {
            OnMouseDownTime = Time.time;
            SetTimeoutAction(.15f, () =>
            {
                OnMouseDownTime = float.NaN;
            });

            Level.Cube.MouseDownTrace = true;
        }
    }

    public void OnMouseUpAsButton()
    {
        // If this cube's own press time has expired or was never set, the press time held by
        // Level.Cube is used instead.
        if (float.IsNaN(OnMouseDownTime) && Level.Cube.MouseDownTime != null)
            OnMouseDownTime = Level.Cube.MouseDownTime.Value;

        if (Input.touchCount == 0
            || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            if (!float.IsNaN(OnMouseDownTime))
            {
                // Counts as a click only when the release comes within 0.25 s of the press.
                if (Time.time - OnMouseDownTime < .25f)
                    OnMouseClick();
                
                OnMouseDownTime = float.NaN;
                Level.Cube.MouseDownTrace = false;
            }
        }
    }

    public void OnMouseClick()
    {
        // Distance*10 rounded to 10 accepts only neighbouring corners; the click is also refused
        // while Level.Cube reports moving, once it is solved, or before it is initialized.
        if (Mathf.Round(Distance * 10) == 10 && !Level.Cube.IsMoving && !Level.Cube.IsSolved && Level.Cube.IsInitialized)
        {
            Move();
            Level.TurnsCount++;
        }
    }

    public void CheckSolution()
    {
        Level.Cube.CheckSolution();
    }
    public void MoveToZero()
    {
        // Pulls the cube 0.05 inward from its corner, to ±1.0 on each axis, animated through
        // Update.
        target = new Vector3(transform.localPosition.x > 0 ? MAX_POS - 0.05F : -MAX_POS + 0.05F, transform.localPosition.y > 0 ? MAX_POS - 0.05F : -MAX_POS + 0.05F, transform.localPosition.z > 0 ? MAX_POS - 0.05F : -MAX_POS + 0.05F);
    }
    public void MoveFromZero()
    {
        // Sends the cube back out to its ±MAX_POS corner.
        target = new Vector3(transform.localPosition.x > 0 ? MAX_POS : -MAX_POS, transform.localPosition.y > 0 ? MAX_POS : -MAX_POS, transform.localPosition.z > 0 ? MAX_POS : -MAX_POS);
    }
}
