/*
 * Minigame UI manager with pausing. SetUp installs a one-shot OnVerifyingFirstMove handler and
 * enlists the pause, countdown, sound and instructions modules. After the first move, TogglePause
 * is registered with City.ExitController. It is removed again when the scene's IMinigameFinished
 * reports the end, or when this object is destroyed. Pausing runs the Pause hook and turns the
 * pause module on; resuming first runs a countdown coroutine, then turns the module off and calls
 * the Resume hook.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Serializable]
public abstract class PauseableMinigameUIManager : MinigameUIManager
{
    protected const string PAUSE = "pause";
    protected const string PANELS = "panels";
    
    protected const string COUNTDOWN = "countdown";

    protected const string INSTRUCTIONS = "instructions";
    
    [SerializeField] protected PauseModule pause;
    [SerializeField] protected TimerModule countdown;
    [SerializeField] protected InstructionsModule instructions;

    public static Action<IFirstInputDetector> OnVerifyingFirstMove;

    IMinigameFinished iMinigame;

    public bool _FirstMoveMade => instructions._FirstMoveMade;

    void SuscribeEvents()
    {
        City.ExitController.AddNone();
        City.ExitController.AddAction(TogglePause);

        // The scene is searched once for a MonoBehaviour implementing IMinigameFinished; if none
        // exists, iMinigame stays null and the subscription below throws.
        if(iMinigame == null)
        {
            iMinigame = FindObjectsOfType<MonoBehaviour>().OfType<IMinigameFinished>().FirstOrDefault();
        }
        iMinigame.OnGameFinished += RemoveAction;
    }

    private void OnDisable()
    {
        if(iMinigame != null)
        {
            iMinigame.OnGameFinished -= RemoveAction;
        }
    }

    void RemoveAction()
    {
        City.ExitController.RemoveAction(TogglePause);
    }

    private void OnDestroy()
    {
        RemoveAction();
        City.ExitController.RemoveNone();
    }

    public override void SetUp()
    {
        // The handler clears itself after its first use, so input validation and event
        // subscription happen once per SetUp.
        OnVerifyingFirstMove = (firstInputDetector) => { instructions.ValidateUserInput(firstInputDetector); SuscribeEvents(); OnVerifyingFirstMove = null; };
        EnlistModules(new MinigameUIModule[] { pause, countdown, soundModule, instructions });
        base.SetUp();
    }
   
    
    IEnumerator ResumeCoroutine(Action output = null)
    {
        ExecuteModuleByName(PANELS);
        ExecuteModuleByName(COUNTDOWN);

        OnCountdown();
        
        City.ExitController.AddNone();

        // Real time ignores Time.timeScale, so the wait runs while the game is paused; 3 ticks of
        // 1 second give 3 seconds, bracketed by AddNone and RemoveNone.
        yield return new WaitForSecondsRealtime(countdown._Duration);

        City.ExitController.RemoveNone();

        // PauseModule.Execute flips paused, so this call turns the pause off and resumes
        // PauseGameManager.
        ExecuteModuleByName(PAUSE);
        ExecuteModuleByName(PANELS);

        Resume();
        output?.Invoke();
    }

    void TogglePause()
    {
        if(pause._IsPaused)
        {
            OnResume();
        }
        else
        {
            OnPause();
        }
    }
    
    public void OnPause()
    {
        Pause();
        ExecuteModuleByName(PAUSE);
    }
    
    public void OnResume(Action output = null)
    {
        StartCoroutine(ResumeCoroutine(output));
    }

    void OnCountdown()
    {
        soundModule.SetEventsParams("event:/MUSICAS/MusicaTowerBox","event:/MUSICAS/MusicaTaxy","event:/MUSICAS/MusicaUrbanK","event:/MUSICAS/MusicaFlappy");
        soundModule.SetBusesVolume(1f, "bus:/MUSIC");
        
        ExecuteModuleByName(_SOUND);
    }
    
    public virtual void CountDown(Action exitAction = null)
    {
        OnCountdown();
        
        City.ExitController.AddNone();
        // With a null exitAction, += leaves only this call, which undoes the AddNone above when
        // the countdown ends.
        exitAction += () => City.ExitController.RemoveNone();

        ExecuteModuleByName(COUNTDOWN, exitAction);
    }
    
    public virtual void CountDown()
    {
        CountDown(null);
    }
    

    public virtual void Pause() 
    { }
    
    public virtual void Resume() 
    { }

}
