/*
 * Drives a minigame's overlay UI: the instructions panel, a 3-2-1 countdown, the stop (pause)
 * panel, the end panel, and the coin and score texts. Awake finds the instructions panel under the
 * first child, seeds the coin text and hides the other panels, and Start opens the instructions
 * when countDown is on. Closing the instructions can start CountDownCoroutine, which pauses,
 * shrinks each digit over real time, resumes and then raises OnCountdownEnded. SetPause and
 * ActivateEnd copy the HUD texts onto their panels and pause either through PauseGameManager or
 * through Time.timeScale.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Attributes;

public class TheUIManager : MonoBehaviour
{
    /// <summary>
    /// Scale of the countdown digit captured in Awake; every digit restarts from this scale before
    /// it shrinks.
    /// </summary>
    private Vector3 initialCountdownScale;
    public InstructionsPanel PinstructionPanel { get => instructionsPanel; }
    private bool escPaused;
    /// <summary>
    /// When true, opening the instructions pauses the game, and closing them runs a countdown that
    /// pauses again and then resumes.
    /// </summary>
    [SerializeField] bool pauseWhenInstructions;

    //********************
    //**** COUNT DOWN ****
    //********************
    #region COUNT DOWN
    [Subtitle("Count Down", 0, order = 1), Indent(1, order = 2)] [SerializeField] private bool countDown = true;
    #endregion

    //*******************
    //**** REFERENCE ****
    //*******************
    #region REFERENCE
    [Indent(1, order = 3)] [SerializeField] private GameObject countdownPanel;
    [Subtitle("Pause", 0, order = 4)] [Indent(1, order = 5)] [SerializeField] private GameObject stopPanel;
    [Indent(1, order = 6)] [SerializeField] private Button pauseBtn;
    [Indent(1, order = 7)] [SerializeField] private GameObject continueBtn;
    [Indent(1, order = 8)] [SerializeField] private GameObject endPanel;
    [Title("Coins", order = 9)] [SerializeField] private TextMeshProUGUI coinsHUD;
    [SerializeField] private TextMeshProUGUI coinsStop;
    [SerializeField] private TextMeshProUGUI coinsEnd;
    [Title("Score", order = 10)] [SerializeField] private TextMeshProUGUI scoreHUD;
    [SerializeField] private TextMeshProUGUI scoreStop;
    [SerializeField] private TextMeshProUGUI scoreEnd;
    #endregion

    //********************
    //**** PRIVATE VAR ***
    //********************
    #region PRIVATE
    public event Action OnCountdownEnded
    {
        add
        {
            // A handler already in the invocation list is ignored, so subscribing the same method
            // twice still calls it only once.
            if (onCountDownEnded == null || !onCountDownEnded.GetInvocationList().Contains(value))
                onCountDownEnded += value;
        }
        remove
        {
            // Removing a handler that was never added does nothing.
            if (onCountDownEnded != null && onCountDownEnded.GetInvocationList().Contains(value))
                onCountDownEnded -= value;
        }
    }
    /// <summary>
    /// Non-null while a countdown runs; StartCountDown checks it to avoid starting a second
    /// countdown, and SetPause uses it to stop the running one.
    /// </summary>
    private Coroutine countingDown;
    private bool isRunningInWindows;
    private InstructionsPanel instructionsPanel;
    private Action onCountDownEnded;
    private const float TIME_TO_OPEN_PANEL = 0.25f;
    private const float TIME_TO_COUNTDOWN = 0.75f;
    public bool PfirstMoveMade { get; set; }
    public bool PinstructionClosed { get; set; }
    public bool PisRunningInWindows { get => isRunningInWindows; }
    #endregion

    //*************************
    //**** AWAKE AND START ****
    //*************************
    #region AWAKE & START

    // Singleton preparation
    private void Awake()
    {
        // Searches inactive objects too, because the panel may start hidden; if none is found, the
        // assignment two lines below throws.
        instructionsPanel = transform.GetChild(0).GetComponentInChildren<InstructionsPanel>(true);
        // The coin text starts at the value returned when the minigame's money starts.
        coinsHUD.text = Money.Pinstance.StartMiniGameMoney(null).ToString();
        initialCountdownScale = countdownPanel.GetComponentInChildren<TextMeshProUGUI>().GetComponent<RectTransform>().localScale;
        // Stored both here and on the panel so each can branch on Windows, whether in the editor
        // or in a player build.
        isRunningInWindows = instructionsPanel.isRunningInWindows =
                             Application.platform == RuntimePlatform.WindowsEditor
                             || Application.platform == RuntimePlatform.WindowsPlayer;
        escPaused = false;
        endPanel.SetActive(false);
        stopPanel.SetActive(false);
        countdownPanel.SetActive(false);
    }

    // Called on the first frame
    private void Start()
    {
        // With countDown off, nothing here opens the instructions.
        if (countDown) ToggleInstructionInitial();
    }
    #endregion

    //*****************
    //**** RUNNING ****
    //*****************
    #region RUNNING

    // Called every frame
    private void Update()
    {
        // While the instructions are showing, testInput closes them, and that close may start the
        // countdown.
        if (instructionsPanel.testInput && instructionsPanel.gameObject.activeSelf)
        {
            ToggleInstructionInitial();
        }
    }

    #endregion

    //***************************
    //**** FUNCIONES DE BOTÓN ***
    //***************************
    #region BUTONATION
    public void SetPause(bool state)
    {
        if (state)
        {
            // Panels are hidden and any running countdown is stopped so it cannot resume the game
            // behind the stop panel.
            TurnOffAllPanels();
            if (countingDown != null)
            {
                StopCoroutine(countingDown);
                countingDown = null;
            }
            escPaused = true;
            stopPanel.SetActive(true);
            // The stop panel copies the current HUD texts instead of recomputing them.
            coinsStop.text = coinsHUD.text;
            scoreStop.text = scoreHUD.text;
            pauseBtn.gameObject.SetActive(false);
        }
        else
        {
            escPaused = false;
            stopPanel.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
        }
        // When a PauseGameManager with a pause handler exists, pausing goes through it; otherwise
        // Time.timeScale is set directly to 0 or 1.
        if (PauseGameManager.Instance != null)
        {
            if (PauseGameManager.Instance.ExistPauseHandler())
            {
                if (state)
                {
                    PauseGameManager.Instance.Pause(PauseReason.PausedByUser);
                }
                else
                {
                    // With countDown on, the countdown starts and the user pause is lifted right
                    // away; the early return keeps Resume from being called a second time below.
                    if (countDown)
                    {
                        StartCountDown(false);
                        PauseGameManager.Instance.Resume(PauseReason.PausedByUser);
                        return;
                    }
                    PauseGameManager.Instance.Resume(PauseReason.PausedByUser);
                }
            }
            else
            {
                Time.timeScale = state ? 0 : 1;
            }
        }
        else
        {
            Time.timeScale = state ? 0 : 1;
        }
    }

    public void UpdateScore(float score, string suffix)
    {
        scoreHUD.text = string.Format("{0} {1}", score, suffix);
    }

    public void UpdateCoins(int coins)
    {
        // Adds to the stored total and shows the new total; for example, holding 40 and adding 5
        // shows 45.
        coinsHUD.text = (Money.Pinstance.Pmoney += coins).ToString();

        FModHandler.Play("event:/UserInteface/Reclamar");
    }

    public void ToggleInstructionInitial()
    {
        // Opens the panel when it is hidden and closes it otherwise, so the same call serves both
        // to open and to close.
        if (!instructionsPanel.gameObject.activeSelf)
        {
            if (pauseWhenInstructions)
            {
                PauseGameManager.Instance.Pause(PauseReason.PausedByApplication);
            }
            instructionsPanel.gameObject.SetActive(true);
            PinstructionClosed = false;
        }
        else
        {
            instructionsPanel.gameObject.SetActive(false);
            PinstructionClosed = true;
            if (pauseWhenInstructions)
            {
                // The countdown starts with pause true, so it pauses for PausedByApplication again
                // and ends by calling Resume twice for that reason.
                StartCountDown(true);
            }
        }
    }

    public void ActivateEnd()
    {
        TurnOffAllPanels();

        // Actions
        pauseBtn.interactable = false;
        // The texts are copied before EndMiniGameMoney runs, so the end panel shows the HUD values
        // as they were at that moment.
        coinsEnd.text = coinsHUD.text;
        scoreEnd.text = scoreHUD.text;
        Money.Pinstance.EndMiniGameMoney(null);
        continueBtn.SetActive(false);

        // Enable panel
        endPanel.SetActive(true);
        PauseGameManager.Instance.SoftPause(PauseReason.PausedByApplication);
    }

    /// <summary>
    /// Starts at most one countdown at a time; a call made while one is running only re-applies the
    /// music settings.
    /// </summary>
    public float StartCountDown(bool pause = false)
    {
        // Check if there is no other counting down
        if (countingDown == null)
            countingDown = StartCoroutine(CountDownCoroutine(pause));

        FModHandler.SetEventParam("event:/MUSICAS/MusicaTowerBox", "Pause", 0f);
        FModHandler.SetEventParam("event:/MUSICAS/MusicaTaxy", "Pause", 0f);
        FModHandler.SetBusVolume("bus:/MUSIC", 1f);

        // Always returns 1.
        return 1f;
    }

    private IEnumerator CountDownCoroutine(bool pause)
    {
        Debug.Log("A");
        if (pause)
        {
            // Pauses for the application reason so the game stays still during the count.
            PauseGameManager.Instance.Pause(PauseReason.PausedByApplication);
        }
        TurnOffAllPanels();
        countdownPanel.SetActive(true);
        TextMeshProUGUI countdownTxt = countdownPanel.GetComponentInChildren<TextMeshProUGUI>();
        RectTransform count = countdownTxt.gameObject.GetComponent<RectTransform>();
        Vector3 initialScale = initialCountdownScale;

        // Countdown loop
        for (int i = 3; i > 0; i--)
        {
            // Change number
            countdownTxt.text = i.ToString();
            // Only the digit 3 waits an extra 0.1 s of real time before it starts to shrink.
            if (countdownTxt.text == "3")
                yield return new WaitForSecondsRealtime(0.1f);
            count.localScale = initialScale;
            if (!count.gameObject.activeSelf) count.gameObject.SetActive(true);

            // Zoom out
            Vector3 finalScale = Vector3.zero;
            // Real time is used because the game may be paused with a time scale of 0, which would
            // stop scaled timers.
            float t = Time.realtimeSinceStartup;
            // Loop
            while (Time.realtimeSinceStartup <= t + TIME_TO_COUNTDOWN)
            {
                // Linear shrink: after 0.375 s of the 0.75 s the factor is 0.5, so the digit is at
                // half its initial scale, and it reaches zero at the end.
                count.localScale = initialScale + ((finalScale - initialScale) * ((Time.realtimeSinceStartup - t) / TIME_TO_COUNTDOWN));
                // Yielding 0 waits one frame before the next scale step.
                yield return 0;
            }
            // Snaps to exactly zero, because the last frame can end just short of it.
            count.localScale = finalScale;
        }

        countdownPanel.SetActive(false);
        // Resume runs here after every countdown, and when pause is true it runs once more below.
        PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);

        // Listeners run before countingDown is cleared, so a StartCountDown call from a listener
        // does not start a new countdown.
        onCountDownEnded?.Invoke();
        countingDown = null;

        // Check if it is paused to undo the pause
        if (pause) PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);
    }
    #endregion

    //******************
    //**** UTILITIES ***
    //******************
    #region UTILITIES
    public void ToCity()
    {
        // Money is cleared only when leaving from the open stop panel, not from the end panel.
        if (stopPanel.activeSelf)
        {
            Money.Pinstance.ClearMiniGame();
        }
        Resources.Load<SceneRedirector>("Scene Redirector").ToUlumina1();

        FModHandler.SetEventParam("event:/MUSICAS/MusicaMundo", "Pause", 0f);
        FModHandler.SetBusVolume("bus:/MUSIC", 1f);
        FModHandler.SetBusVolume("bus:/SFX", 1f);
        FModHandler.SetBusVolume("bus:/ObjetosCiudad", 1f);
    }
   
    public void TurnOffAllPanels()
    {
        // Hides every direct child of the first child except those tagged "Base"; deeper objects
        // keep their own active flag but disappear along with their parent.
        foreach (Transform child in transform.GetChild(0))
        {
            if (!child.CompareTag("Base"))
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    private void ActivateInstructionspanel()
    {
        instructionsPanel.gameObject.SetActive(true);
    }
    #endregion
}
