/*
 * Base class for behaviours that need the level or delayed callbacks. Level finds the
 * LevelBehaviour on the object named Game once and caches it. SetTimeoutAction runs an action from
 * a coroutine after a delay in seconds.
 */
using UnityEngine;
using System.Collections;
using System;
public abstract class GeneralBehaviour : MonoBehaviour
{
    public class TimeoutActionArgs
    {
        public float Timeout;
        public Action Action;
    }

    private LevelBehaviour _Level;

    public abstract void Start ();
    public abstract void Update ();

    public LevelBehaviour Level
    {
        get
        {
            if (_Level == null)
            {
                _Level = GameObject.Find("Game").GetComponent<LevelBehaviour>();
            }
            return _Level;
        }
        
    }

    public void SetTimeoutAction(Action action)
    {
        // With no timeout given, Timeout stays 0, so the action runs on the next frame.
        StartCoroutine("TimeoutAction", new TimeoutActionArgs {Action = action});
    }

    public void SetTimeoutAction(float timeout, Action action)
    {
        StartCoroutine("TimeoutAction", new TimeoutActionArgs {Timeout = timeout, Action = action});
    }

    /// <summary>
    /// The coroutine is started by name so that it can receive the argument object; it expects a
    /// TimeoutActionArgs.
    /// </summary>
    public IEnumerator TimeoutAction(object argument)
    {
        var args = argument as TimeoutActionArgs;
        // A zero or negative timeout waits one frame instead of a timed delay.
        if (args.Timeout > 0) 
		{
			yield return new WaitForSeconds(args.Timeout);
		}
		else 
		{
			yield return null;
		}
        
        args.Action();
    }
}
