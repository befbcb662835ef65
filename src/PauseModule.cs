/*
 * Drives a minigame's pause panel. SetUp finds the resume and exit buttons inside the panel by
 * name, shows the objective text and wires the three buttons to the manager's OnResume, OnExit and
 * OnPause. Execute toggles the paused flag, the panel and a hard pause in PauseGameManager.
 * Execute with "True" or "False" instead forces one state, using a soft pause or resume. The
 * inspector copy passed to the constructor supplies the serialized references.
 */
using System;
using System.Linq;
using Attributes;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PauseModule : MinigameUIModule
{
    [SerializeField] protected RectTransform _panel;
    [SerializeField] protected Button pauseBtn;
    [SerializeField] TMPro.TextMeshProUGUI objectiveTextField;
    [SerializeField] string objectiveText;

    protected Button exitBtn;
    protected Button resumeBtn;
    
    protected bool paused;
    protected Action OnPauseBtn;
    protected Action OnResumeBtn;
    protected Action OnExitBtn;

    public bool _IsPaused => paused;

    /// <summary>
    /// The panel, pauseBtn, objectiveTextField and objectiveText are copied from the serialized
    /// data.
    /// </summary>
    public PauseModule(string moduleName, PauseModule serializedData) : base(moduleName)
    {
        this.paused = false;
        this._panel = serializedData._panel;
        this.pauseBtn = serializedData.pauseBtn;
        this.objectiveTextField = serializedData.objectiveTextField;
        this.objectiveText = serializedData.objectiveText;
    }
    
    public override void SetUp(MinigameUIManager uiManager)
    {
        // Inactive buttons are skipped, and when several names match, the last match is kept;
        // exitBtn and resumeBtn must both be found or AddListener below throws.
        Button[] buttons = _panel.GetComponentsInChildren<Button>();
        
        foreach(Button b in buttons)
        {
            string name = b.name.ToLower();
            if(name.Contains("continue"))
            {
                resumeBtn = b;
            }
            else if(name.Contains("salir"))
            {
                exitBtn = b;
            }
        }

        objectiveTextField.text = objectiveText;

        // Each listener reads its delegate field at click time, so the fields assigned after this
        // still take effect.
        exitBtn.onClick.AddListener(()=>OnExitBtn());
        pauseBtn.onClick.AddListener(()=>OnPauseBtn());
        resumeBtn.onClick.AddListener(()=>OnResumeBtn());

        // If uiManager is not a PauseableMinigameUIManager, the casts yield null and the buttons
        // do nothing.
        OnExitBtn = ()=>(uiManager as PauseableMinigameUIManager)?.OnExit();
        OnPauseBtn = ()=>(uiManager as PauseableMinigameUIManager)?.OnPause();
        OnResumeBtn = ()=>(uiManager as PauseableMinigameUIManager)?.OnResume();
    }
    
    public override void Execute()
    {
        paused = !paused;
        _panel.gameObject.SetActive(paused);

        if(paused) MonoBehaviourSingleton<PauseGameManager>.Instance.Pause(PauseReason.PausedByUser);
        else MonoBehaviourSingleton<PauseGameManager>.Instance.Resume(PauseReason.PausedByUser);
    }
    
    public override void Execute(string specialID)
    {
        // bool.ToString gives "True" or "False"; any other ID leaves the state unchanged.
        if(specialID == true.ToString())
        {
            paused = true;
            _panel.gameObject.SetActive(true);
            MonoBehaviourSingleton<PauseGameManager>.Instance.SoftPause(PauseReason.PausedByUser);
        }
        else if(specialID == false.ToString())
        {
            paused = false;
            _panel.gameObject.SetActive(false);
            MonoBehaviourSingleton<PauseGameManager>.Instance.SoftResume(PauseReason.PausedByUser);
        }
    }    
}
