/*
 * Base for components that react to pausing: on Awake it subscribes its four abstract handlers to
 * the pause manager's events, so subclasses only implement the reactions.
 */
using UnityEngine;

public abstract class PauseGameHandler : MonoBehaviour
{
    protected abstract void HandlePause(PauseReason reason);
    protected abstract void HandleResume(PauseReason reason);
    protected abstract void HandleSoftPause(PauseReason reason);
    protected abstract void HandleSoftResume(PauseReason reason);

    protected void Awake()
    {
        var pauseGameManager = PauseGameManager.Instance;
        pauseGameManager.OnPause += HandlePause;
        pauseGameManager.OnResume += HandleResume;
        pauseGameManager.OnSoftPause += HandleSoftPause;
        pauseGameManager.OnSoftResume += HandleSoftResume;
    }
}
