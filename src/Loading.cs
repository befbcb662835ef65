/*
 * Runs a full-screen circular transition around an asynchronous scene load, plus a standalone
 * close-and-reopen transition for any Image. Load keeps the object alive across the load, then a
 * coroutine grows the circle over one second, loads the scene, fades the splash to black, shrinks
 * the circle, lifts any application pause and destroys the object. The static isPlaying flag is
 * true from the start of the scene load until the reveal finishes. The scene-name properties let
 * other code test which scene is active.
 */
using System;
using System.Collections;
using Attributes;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    public enum Transition
    {
        open,
        close,
        all,
        inverse
    }

    /// <summary>
    /// Set only by LoadingCoroutine and read through LoadingIsPlaying.
    /// </summary>
    public static bool isPlaying;

    [Title("Components", order = 1)] [SerializeField]
    private Image splash;

    public static bool _IsLogInScene => SceneManager.GetActiveScene().name == "0 Log In";

    public static bool _IsTutorialScene => SceneManager.GetActiveScene().name == "Tutorial";

    public static bool _IsBelvivexScene => SceneManager.GetActiveScene().name == "Ulumina 1";

    public static bool _IsPersonalizationScene => SceneManager.GetActiveScene().name == "Personalization";

    public static bool _IsConductionScene => SceneManager.GetActiveScene().name == "Conduction";

    public static bool _IsUrbanKeeperScene => SceneManager.GetActiveScene().name == "Urban Keeper";

    public static bool _IsTowerBloxScene => SceneManager.GetActiveScene().name == "Tower Blox";

    public void Load(string scene, Sprite sprt, ScreenOrientation orientation, bool pauseBeforeStart = false)
    {
        // Without this the single-mode scene load would destroy the object and stop the coroutine
        // midway.
        DontDestroyOnLoad(gameObject);
        var canvasRect = splash.GetComponent<RectTransform>().parent.parent.gameObject.GetComponent<RectTransform>();
        splash.sprite = sprt;
        splash.preserveAspect = true;
        StartCoroutine(LoadingCoroutine(scene, orientation, pauseBeforeStart));
    }

    private IEnumerator LoadingCoroutine(string scene, ScreenOrientation screenOrientation,
        bool pauseBeforeStart = false)
    {
        var loadMaterial = splash.GetComponent<Image>().material;
        // _Width is the larger screen side times the square root of two, the diagonal of a square
        // of that side; a 1920 × 1080 screen gives about 2715.
        if (Screen.currentResolution.width > Screen.currentResolution.height)
        {
            loadMaterial.SetFloat("_Width", Mathf.Sqrt(Mathf.Pow(Screen.currentResolution.width, 2f) * 2f));
        }
        else
        {
            loadMaterial.SetFloat("_Width", Mathf.Sqrt(Mathf.Pow(Screen.currentResolution.height, 2f) * 2f));
        }

        var canvasRect = splash.gameObject.GetComponent<RectTransform>().parent.parent.gameObject
            .GetComponent<RectTransform>();
        // A shrunken canvas needs a proportionally larger width: at scale 0.5 the 2715 becomes
        // about 5430.
        if (canvasRect.localScale.x < 1f)
        {
            loadMaterial.SetFloat("_Width", loadMaterial.GetFloat("_Width") / canvasRect.localScale.x);
        }

        loadMaterial.SetFloat("_Radius", 0f);
        loadMaterial.SetFloat("_Alpha", 1f);
        // With a normal time scale the circle grows over one scaled second; otherwise unscaled
        // time is used so the animation still runs while paused.
        if (Time.timeScale == 1f)
        {
            var startTime = Time.time;
            while (Time.time <= startTime + 1f)
            {
                loadMaterial.SetFloat("_Radius", (Time.time - startTime) / 1f);
                yield return null;
            }
        }
        else
        {
            var startTime = Time.unscaledTime;
            while (Time.unscaledTime <= startTime + 1f)
            {
                loadMaterial.SetFloat("_Radius", (Time.unscaledTime - startTime) / 1f);
                yield return null;
            }
        }

        loadMaterial.SetFloat("_Radius", 1f);
        isPlaying = true;
        var loadScene = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
        // Unity holds an async load at 0.9 progress while activation is off; activation is
        // switched on once that point is reached, so the loop ends only when the new scene is
        // active.
        loadScene.allowSceneActivation = false;
        while (!loadScene.isDone)
        {
            if (loadScene.progress >= 0.9f) loadScene.allowSceneActivation = true;
            yield return null;
        }

        // Pausing here sends the fade and reveal below down their unscaled-time branches.
        if (pauseBeforeStart) Time.timeScale = 0f;
        Configuration.PscreenOrientation = screenOrientation;
        loadMaterial.SetFloat("_Alpha", 0f);
        loadMaterial.SetFloat("_Reverso", 1f);
        // The splash colour goes from white to black over a quarter second; at 0.125 s each
        // channel is 0.5.
        if (Time.timeScale == 1f)
        {
            var startTime = Time.time;
            while (Time.time <= startTime + 0.25f)
            {
                splash.GetComponent<Image>().color = new Color(1f - (Time.time - startTime) / 0.25f,
                    1f - (Time.time - startTime) / 0.25f, 1f - (Time.time - startTime) / 0.25f, 1f);
                yield return null;
            }
        }
        else
        {
            var startTime = Time.unscaledTime;
            while (Time.unscaledTime <= startTime + 0.25f)
            {
                splash.GetComponent<Image>().color = new Color(1f - (Time.unscaledTime - startTime) / 0.25f,
                    1f - (Time.unscaledTime - startTime) / 0.25f, 1f - (Time.unscaledTime - startTime) / 0.25f, 1f);
                yield return null;
            }
        }

        splash.GetComponent<Image>().color = Color.black;
        if (Time.timeScale == 1f)
        {
            var startTime = Time.time;
            while (Time.time <= startTime + 1f)
            {
                loadMaterial.SetFloat("_Radius", 1f - (Time.time - startTime) / 1f);
                yield return null;
            }
        }
        else
        {
            var startTime = Time.unscaledTime;
            while (Time.unscaledTime <= startTime + 1f)
            {
                loadMaterial.SetFloat("_Radius", 1f - (Time.unscaledTime - startTime) / 1f);
                yield return null;
            }
        }

        // Resetting _Reverso and _Radius leaves the material ready for the next load.
        loadMaterial.SetFloat("_Reverso", 0f);
        loadMaterial.SetFloat("_Radius", 0f);
        isPlaying = false;
        // A pause raised by the application during the load is lifted, soft pause first, then full
        // pause.
        if (PauseGameManager.Instance != null && PauseGameManager.Instance.ExistPauseHandler())
        {
            if (PauseGameManager.Instance.softPaused)
            {
                PauseGameManager.Instance.SoftResume(PauseReason.PausedByApplication);
            }

            if (PauseGameManager.Instance.paused)
            {
                PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);
            }
        }

        // Time scale is forced back to 1 here even when pauseBeforeStart paused the game.
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }

        splash.GetComponent<Image>().color = Color.white;
        Destroy(gameObject);
    }

    /// <summary>
    /// The coroutine runs on the target's own runner, so it stops if the target is disabled or
    /// destroyed.
    /// </summary>
    public static void LoadInverseTransition(Image target, Image img, float time, Action onClose = null,
        Action onOpen = null)
    {
        target.StartCoroutine(LoadInverseTransitionCoroutine(target.gameObject.GetComponent<RectTransform>(), img, time,
            onClose, onOpen));
    }

    private static IEnumerator LoadInverseTransitionCoroutine(RectTransform target, Image img, float time,
        Action onClose = null, Action onOpen = null)
    {
        var material = img.material;
        if (Screen.currentResolution.width > Screen.currentResolution.height)
        {
            material.SetFloat("_Width", Mathf.Sqrt(Mathf.Pow(Screen.currentResolution.width, 2f) * 2f));
        }
        else
        {
            material.SetFloat("_Width", Mathf.Sqrt(Mathf.Pow(Screen.currentResolution.height, 2f) * 2f));
        }

        var canvasRect = img.gameObject.GetComponent<RectTransform>().parent.parent.gameObject.GetComponent<RectTransform>();
        if (canvasRect.localScale.x < 1f)
        {
            material.SetFloat("_Width", material.GetFloat("_Width") / canvasRect.localScale.x);
        }

        material.SetFloat("_Radius", 1f);
        material.SetFloat("_Alpha", 1f);
        var t = Time.time;
        // The circle closes over half of time, onClose runs, a half-second wait follows, then it
        // reopens over the other half and onOpen runs; time = 2 takes about 2.5 seconds of scaled
        // time.
        var openTime = time / 2f;
        while (Time.time <= t + openTime)
        {
            material.SetFloat("_Radius", 1f - (Time.time - t) / openTime);
            yield return null;
        }

        material.SetFloat("_Radius", 0f);
        onClose?.Invoke();
        yield return new WaitForSeconds(0.5f);
        t = Time.time;
        var closeTime = time / 2f;
        while (Time.time <= t + closeTime)
        {
            material.SetFloat("_Radius", (Time.time - t) / closeTime);
            yield return null;
        }

        material.SetFloat("_Radius", 1f);
        onOpen?.Invoke();
    }

    public static bool LoadingIsPlaying()
    {
        return isPlaying;
    }
}
