/*
 * Base for minigame UI managers that drive named UI modules. SetUp registers the panels and
 * ranking modules, hooks the end-screen exit button, starts the minigame money tracking and then
 * calls the subclass's Initialize. Modules are found by lower-cased name through the
 * ExecuteModuleByName overloads, which log a warning and do nothing when a name is unknown. OnExit
 * sets the music event and bus volumes and settles the minigame money. Once that completes, it
 * runs the exit callbacks and calls ToUlumina1 on the Scene Redirector resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public abstract class MinigameUIManager : MonoBehaviour
{
    protected const string PANELS = "panels";
    protected const string _SOUND = "sound";
    protected const string END = "end";
    [SerializeField] protected TurnOffPanelsModule panelsModule;
    [SerializeField] protected RankingModule ranking;
    [SerializeField] protected SoundsModule soundModule; // <-- Sonido
    [SerializeField] protected Button endExitBtn; 

    protected Dictionary<string, MinigameUIModule> modules;

    /// <summary>
    /// Shared by all managers and invoked on every exit after the money is settled.
    /// </summary>
    public static Action OnExitEvent = null;

    public abstract void Initialize();

    public virtual void SetUp()
    {
        EnlistModules(panelsModule, ranking);

        endExitBtn.onClick.AddListener(() =>
        {
            Debug.Log("END PANEL");
            OnExit();
        });

        // Passes a null callback, so nothing runs when the money start completes.
        Money.Pinstance.StartMiniGameMoney(null);

        Initialize();
    }

    // ------------------
    // Modules MANAGEMENT
    // ------------------
    public void EnlistModules(params MinigameUIModule[] modules)
    {
        // Created lazily so repeated calls add to the same set of modules.
        if(this.modules == null)
        {
            this.modules = new Dictionary<string, MinigameUIModule>();
        }

        // Each module gets this manager through SetUp before it is registered under its
        // lower-cased name; a duplicate name makes Dictionary.Add throw and stops the loop.
        for(int i = 0; i < modules.Length;i ++)
        {
            modules[i].SetUp(this);
            this.modules.Add(modules[i]._ModuleName.ToLower(), modules[i]);
        }
    }

    public bool ExecuteModuleByName(string moduleName)
    {
        // The name is looked up exactly as passed, not lower-cased, so callers must pass
        // lower-case names; calling this before any EnlistModules finds no dictionary and throws.
        if(modules.TryGetValue(moduleName, out var module))
        {
            module.Execute();
            return true;
        }
        
        Debug.LogWarning($"The module {moduleName} is not enlisted in this UI manager. Enlist all modules at SetUp function.");
        return false;
    }

    public bool ExecuteModuleByName(string moduleName, string specialID)
    {
        if(modules.TryGetValue(moduleName, out var module))
        {
            module.Execute(specialID);
            return true;
        }
        
        Debug.LogWarning($"The module {moduleName} is not enlisted in this UI manager. Enlist all modules at SetUp function.");
        return false;
    }

    public bool ExecuteModuleByName(string moduleName, int specialID)
    {
        // The number is sent as its decimal text; for example, 5 becomes "5".
        return ExecuteModuleByName(moduleName, specialID.ToString());
    }

    public void ExecuteModuleByName(string moduleName, bool specialID)
    {
        if(modules.TryGetValue(moduleName, out var module))
        {
            // The flag arrives as "True" or "False".
            module.Execute(specialID.ToString());
            return;
        }
        
        Debug.LogWarning($"The module {moduleName} is not enlisted in this UI manager. Enlist all modules at SetUp function.");
    }

    public bool ExecuteModuleByName(string moduleName, Action exitFunction)
    {
        if(modules.TryGetValue(moduleName, out var module))
        {
            module.Execute(exitFunction);
            return true;
        }
        
        Debug.LogWarning($"The module {moduleName} is not enlisted in this UI manager. Enlist all modules at SetUp function.");
        return false;
    }

    // -------------
    // EXIT EVENTS
    // -------------

    public virtual void OnExit(Action onExit) 
    {
        FModAudioManager.ResetPauseMusic();
        soundModule.SetEventsParams("event:/MUSICAS/MusicaMundo");
        soundModule.SetBusesVolume(1, "bus:/MUSIC", "bus:/SFX", "bus:/ObjetosCiudad");
        // Runs the module enlisted as "sound"; SetUp here doesn't enlist one, so unless a subclass
        // does, only the warning is logged.
        ExecuteModuleByName(_SOUND);

        // The callbacks and scene change wait for the money system to finish, and onExit runs
        // before the static OnExitEvent.
        Money.Pinstance.EndMiniGameMoney(()=>
        {
            onExit?.Invoke();
            OnExitEvent?.Invoke();
            Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();
        });
    }

    public virtual void OnExit()
    {
        OnExit(onExit: null);
    }
}
