/*
 * A concrete minigame UI manager that maps game events to money, tally, panels, countdown,
 * instructions, pause and sound modules by name. Its SetUp replaces the base one, so it neither
 * enlists modules nor hooks the exit button; the modules must already be enlisted under the
 * lower-case keys below. Resume shows a countdown and unpauses once it has elapsed in real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinigameUIManagerTemplate : MinigameUIManager, IMinigameLocalUI
{
    const string MONEY = "money";
    const string DISTANCE = "tally";
    const string PANELS = "panels";
    const string COUNTDOWN = "countdown";
    const string INSTRUCTIONS = "instructions";
    const string PAUSE = "pause";
    const string _SOUND = "sound";
    const string END = "end";

    // UI modulos
    [SerializeField] private CounterModule money;
    [SerializeField] private CounterModule distance;
    [SerializeField] private TurnOffPanelsModule panels;
    [SerializeField] private TimerModule countdown;
    [SerializeField] private InstructionsModule instructions;
    [SerializeField] private PauseModule pause;
    [SerializeField] private SoundsModule sound; // <-- Sonido

    public static Action<IFirstInputDetector> OnVerifyingFirstMove;
    /// <summary>
    /// True once the instructions module has recorded the first move.
    /// </summary>
    public bool _FirstMoveMade => instructions._FirstMoveMade;

    public override void SetUp()
    {
        // Adding 0 to both counters only refreshes their labels; INSTRUCTIONS with true shows the
        // instructions panel and resets the first-move flag.
        ExecuteModuleByName(MONEY, 0);
        ExecuteModuleByName(DISTANCE, 0);
        ExecuteModuleByName(PANELS);
        ExecuteModuleByName(INSTRUCTIONS, true);
    }

    public override void Initialize()
    {
    }

    public void UpdateCoins()
    {
        // Adds the money counter's configured step, which defaults to 1.
        ExecuteModuleByName(MONEY);      
    }

    public void UpdateCoins(int coins)
    {
    }

    public void UpdateCoins(Action onCoinsUpdate)
    {
    }

    public void UpdateTally()
    {
        ExecuteModuleByName(DISTANCE);
    }

        
    // ---------------------
    // PLAY/PAUSE FUNCTIONS
    // ---------------------
    public void TogglePause()
    { 
        ExecuteModuleByName(PAUSE);
        
    }

    // --------------
    // CHANGE SCENE
    // --------------
    public void EndGame()
    {
        // Passes "end" to the panels module as its id.
        ExecuteModuleByName(PANELS, END);
    }

    public void ToCity()
    {
        // Money is cleared only when the panels module reports that the end panel is not off.
        if(!panels.IsOff($"{END}"))
        {
            Money.Pinstance.ClearMiniGame();
        }

        // The scene redirect is requested before the music is reset, and both happen in the same
        // call.
        Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();

        // Reactivación maestra
        sound.SetEventsParams("event:/MUSICAS/MusicaMundo");
        sound.SetBusesVolume(1, "bus:/MUSIC", "bus:/SFX", "bus:/ObjetosCiudad");
        ExecuteModuleByName(_SOUND);
    }

    // -----------------
    // RESUME FUNCTIONS
    // -----------------
    void Update()
    {

    }

    /// <summary>
    /// Runs the panels module, starts the countdown and switches the music. It then waits
    /// countdown._Duration seconds of real time, which pass even when Time.timeScale is 0, then
    /// toggles pause and runs the panels module again.
    /// </summary>
    System.Collections.IEnumerator ResumeCoroutine()
    {
        ExecuteModuleByName(PANELS);

        ExecuteModuleByName(COUNTDOWN);
        
        sound.SetEventsParams("event:/MUSICAS/MusicaTowerBox", "event:/MUSICAS/MusicaTaxy");
        sound.SetBusesVolume(1, "bus:/MUSIC");
        ExecuteModuleByName(_SOUND);

        yield return new WaitForSecondsRealtime(countdown._Duration);
        
        TogglePause();

        ExecuteModuleByName(PANELS);
    }

    public void Resume()
    {
        StartCoroutine(ResumeCoroutine());
    }
}
