using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Collections;
using System;

/// <summary>
/// Plays a full-screen cinematic on a shared render texture, silencing city audio until the clip
/// stops.
/// </summary>
public class ManagerCinematics : MonoBehaviour
{
    [SerializeField] private Transform cinematicImage;
    private RawImage imageVideo;
    [SerializeField] private CanvasGroup canvasGroupCinematics;
    [SerializeField] private VideoPlayer VideoPlayer;
    private Action afterClick;

    public static Action OnFinish;
    public bool IsPlaying => VideoPlayer.isPlaying;

    private void Awake()
    {
        FModHandler.Stop("event:/UserInteface/ChestId");
    }

    /// <summary>
    /// Does the needed configurations & then plays a video
    /// </summary>
    /// <param name="videoToReproduce">Video to reproduce</param>
    /// <param name="renderTexture">Not used; the cinematic render texture is loaded from resources</param>
    /// <param name="playOnAwake">Will if play on awake</param>
    /// <param name="Loop">Will it Loop</param>
    /// <param name="playBackSpeed">The speed of the video (1 for normal speed)</param>
    /// <param name="audioPath">FMOD path to play the audio</param>
    /// <param name="afterClick">An action to execute when the video ends</param>
    public void SetVideoAndPlay(VideoClip videoToReproduce, RenderTexture renderTexture,
                                bool playOnAwake, bool waitForFirstFrame, bool Loop,
                                bool skipOnDrop, float playBackSpeed, string audioPath,
                                Action afterClick = null)
    {      
        // Music and city sounds are both muted and paused so they neither play nor continue from
        // the middle while the video runs.
        FModHandler.MuteBus("bus:/MUSIC", true);
        FModHandler.PauseBus("bus:/MUSIC", true);
        FModHandler.MuteBus("bus:/ObjetosCiudad", true);
        FModHandler.PauseBus("bus:/ObjetosCiudad", true);
        FModHandler.Stop("event:/UserInteface/ChestId");
        FModHandler.Stop("event:/MiniGameDevo/Disolve");
        // The video bus follows the music toggle; a nonzero ToggleMusic value means muted.
        FModHandler.MuteBus("bus:/VIDEOS", PlayerPrefs.GetInt("ToggleMusic") != 0);
        FModHandler.Play(audioPath);
        canvasGroupCinematics.alpha = 1;
        cinematicImage.gameObject.SetActive(true);
        imageVideo = cinematicImage.GetChild(0).gameObject.GetComponent<RawImage>();

        VideoPlayer.clip = videoToReproduce;
        // The texture loaded from Resources replaces the renderTexture argument, so every
        // cinematic draws to the same texture.
        VideoPlayer.targetTexture = Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture");        
        imageVideo.texture = Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture");        

        VideoPlayer.playbackSpeed = playBackSpeed;
        
        // These flags take effect only for this Play call and stay set for later clips until
        // reassigned.
        if (playOnAwake)
            VideoPlayer.playOnAwake = true;
        else
            VideoPlayer.playOnAwake = false;

        if (waitForFirstFrame)
            VideoPlayer.waitForFirstFrame = true;        
        else
            VideoPlayer.waitForFirstFrame = false;
        
        if (Loop)
            VideoPlayer.isLooping = true;
        else
            VideoPlayer.isLooping = false;
        
        if (skipOnDrop)
            VideoPlayer.skipOnDrop = true;
        else
            VideoPlayer.skipOnDrop = false;


        // Stored before Play so the end coroutine can invoke the right callback.
        this.afterClick = afterClick;

        VideoPlayer.Play();

        // With isLooping true, isPlaying never turns false and the coroutine keeps waiting.
        StartCoroutine(CheckfinalVideo(Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture"), audioPath));
    }

    /// <summary>
    /// Coroutine that will close the cinematic when it ends
    /// </summary>
    /// <param name="rendertexture">The render texture that the video is playing on</param>
    /// <param name="pathToStop">The FMOD path of the audio to stop when the cintemaric ends</param>
    IEnumerator CheckfinalVideo(RenderTexture rendertexture, string pathToStop)
    {
        // Polls once a frame; a clip that has not started by the first check counts as finished at
        // once.
        while (VideoPlayer.isPlaying)
        {
            yield return null;
        }

        // Mute states come from the saved toggles rather than being unmuted outright, so player
        // settings survive a cinematic.
        FModHandler.MuteBus("bus:/MUSIC", PlayerPrefs.GetInt("ToggleMusic") != 0);
        FModHandler.PauseBus("bus:/MUSIC", false);
        FModHandler.MuteBus("bus:/ObjetosCiudad", PlayerPrefs.GetInt("ToggleSfx") != 0);
        FModHandler.PauseBus("bus:/ObjetosCiudad", false);
        FModHandler.MuteBus("bus:/SFX", PlayerPrefs.GetInt("ToggleSfx") != 0);
        FModHandler.Stop("event:/UserInteface/ChestId");
        FModHandler.Stop(pathToStop);
        VideoPlayer.Stop();
        // Releasing frees GPU memory so the last frame does not show when the texture is reused.
        Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture").Release();

        afterClick?.Invoke();
        // Cleared after invoking so a later clip cannot repeat this callback.
        afterClick = null;

        // The panel is hidden and OnFinish raised only after the half-second fade ends.
        canvasGroupCinematics.LeanAlpha(0, 0.5f)
            .setOnComplete(() =>
            {
                cinematicImage.gameObject.SetActive(false);
                OnFinish?.Invoke();
            });

        PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);
    }

    /// <summary>
    /// Stops the video without restoring buses; the running coroutine still performs the audio
    /// cleanup once isPlaying turns false.
    /// </summary>
    public void ClosePanelVideo()
    {
        Resources.Load<RenderTexture>("Render Texture/Cinematic RenderTexture").Release();
        VideoPlayer.Stop();
        FModHandler.Stop("event:/UserInteface/ChestId");
        PauseGameManager.Instance.Resume(PauseReason.PausedByApplication);
    }
}
