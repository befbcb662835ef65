using System;
using System.Collections;
using City;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Class that stores the configuration of the video player (VideoClip and lopping)
/// for the narration of the chest panel until the animation was developed.
/// </summary>
[System.Serializable]
public class VideoPlayerSettings
{
    [SerializeField]
    private string name;
    [SerializeField]
    private VideoClip clip;
    public bool looping;

    public void Apply(VideoPlayer target, ChestMenu chest)
    {
        // The coroutine runs on the chest because this plain serializable class cannot start one.
        chest.StartCoroutine(ApplyCoroutine(target, chest));

    }

    private IEnumerator ApplyCoroutine(VideoPlayer target, ChestMenu chest)
    {
        target.playOnAwake = false;
        target.Stop();
        target.isLooping = looping;
        target.clip = clip;

        // Play waits until preparation completes, so the chest is clickable only once the clip is
        // ready.
        target.Prepare();
        while (!target.isPrepared)
        {
            yield return null;
        }
        target.Play();
        chest.clickable = true;
    }

    /// <summary>
    /// Method to get the video length
    /// </summary>
    /// <returns>Length of the video clip</returns>
    public double GetLenght()
    {
        return clip.length;
    }
}
