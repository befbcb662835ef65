/*
 * Holds the persistent paused and soft-paused flags and raises events when they change. Pause
 * soft-pauses first and then pauses. Resume soft-resumes first and then resumes. Each step fires
 * its event only when its flag actually flips, so repeated calls do nothing. The event accessors
 * skip duplicate subscriptions. Every subscriber list is cleared when any scene unloads, so
 * handlers must subscribe again after that, as PauseGameHandler does in Awake. The flags keep
 * their values across the unload.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseGameManager : MonoBehaviourSingleton<PauseGameManager>
{
    protected override bool Persistent => true;

    public bool paused { get; private set; }
    public bool softPaused { get; private set; }

    #region Events

    public event Action<PauseReason> OnPause
    {
        add
        {
            // Adds the handler only if it is not already in the invocation list, so a delegate
            // subscribed twice is still called once per pause.
            if (onPause == null || !onPause.GetInvocationList().Contains(value))
            {
                onPause += value;
            }
        }
        remove
        {
            if (onPause != null && onPause.GetInvocationList().Contains(value))
            {
                onPause -= value;
            }
        }
    }


    public event Action<PauseReason> OnSoftPause
    {
        add
        {
            if (onSoftPause == null || !onSoftPause.GetInvocationList().Contains(value))
            {
                onSoftPause += value;
            }
        }
        remove
        {
            if (onSoftPause != null && onSoftPause.GetInvocationList().Contains(value))
            {
                onSoftPause -= value;
            }
        }
    }

    public event Action<PauseReason> OnResume
    {
        add
        {
            if (onResume == null || !onResume.GetInvocationList().Contains(value))
            {
                onResume += value;
            }
        }
        remove
        {
            if (onResume != null && onResume.GetInvocationList().Contains(value))
            {
                onResume -= value;
            }
        }
    }

    public event Action<PauseReason> OnSoftResume
    {
        add
        {
            if (onSoftResume == null || !onSoftResume.GetInvocationList().Contains(value))
            {
                onSoftResume += value;
            }
        }
        remove
        {
            if (onSoftResume != null && onSoftResume.GetInvocationList().Contains(value))
            {
                onSoftResume -= value;
            }
        }
    }


    private Action<PauseReason> onPause;
    private Action<PauseReason> onSoftPause;
    private Action<PauseReason> onResume;
    private Action<PauseReason> onSoftResume;

    protected override void Awake()
    {
        base.Awake();

        // Each scene unload drops every subscriber, which releases the handlers of objects from
        // the scene that is leaving.
        SceneManager.sceneUnloaded += sc =>
        {
            onPause = null;
            onSoftPause = null;
            onResume = null;
            onSoftResume = null;
        };
    }

    #endregion

    /// <summary>
    /// After a scene unload this is false until some handler subscribes to OnPause again.
    /// </summary>
    public bool ExistPauseHandler() => onPause != null && onPause.GetInvocationList().Length > 0;

    public void SoftPause(PauseReason reason)
    {
        if (!softPaused)
        {
            onSoftPause?.Invoke(reason);
            softPaused = true;
        }
    }

    public void Pause(PauseReason reason)
    {
        Debug.Log("Pause");

        // Soft pause runs first, so soft handlers always fire before full-pause handlers; if the
        // game is already soft-paused, only the full step can fire.
        SoftPause(reason);
        if (!paused)
        {
            onPause?.Invoke(reason);
            paused = true;
        }
    }

    public void Resume(PauseReason reason)
    {
        Debug.Log("Resume");

        // Mirrors Pause: soft-resume handlers fire before full-resume handlers.
        SoftResume(reason);
        if (paused)
        {
            onResume?.Invoke(reason);
            paused = false;
        }
    }

    public void SoftResume(PauseReason reason)
    {
        if (softPaused)
        {
            onSoftResume?.Invoke(reason);
            softPaused = false;
        }
    }
}
