/*
 * Persistent singleton that starts a scene's music whenever a scene loads: eventPairs maps event
 * paths to scene names, and the first entry listing the loaded scene wins. Music restarts only
 * when the matched path differs from the current one, so scenes that share an entry keep playing
 * without a break, and scenes with no entry leave the music as it is.
 */
using Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FModMusicManager : MonoBehaviourSingleton<FModMusicManager>
{
    [Foldout("Information")]
    [SerializeField]
    private SceneMusicInfo[] eventPairs;
    SceneMusicInfo current;
    # region MonoBehavioursSingleton

    protected override void Awake()
    {
        base.Awake();        
        SceneManager.sceneLoaded += SetMusic;
        if (Instance.current == null)
        {
            SetMusic(SceneManager.GetActiveScene(), LoadSceneMode.Additive);
        }
    }
    protected override bool Persistent => true;
    private void Start()
    {
    }


    #endregion

    void SetMusic(Scene scene, LoadSceneMode mode)
    {
        try
        {
            if (gameObject != null)
            {
                StartCoroutine(SetMusicSequence(scene, mode));
            }          
        }
        catch (Exception e)
        { }
     
    }

    IEnumerator SetMusicSequence(Scene scene, LoadSceneMode mode)
    {
        yield return null;
        // FirstOrDefault gives null when no entry lists the scene, so the music is left untouched.
        SceneMusicInfo newEvent = eventPairs.FirstOrDefault(x => x.Scenes.Contains(scene.name));

        if (newEvent != null)
        {
            if (current == null || current.EventPath != newEvent.EventPath)
            {   
                // Stopping the whole MUSIC bus first keeps the previous track from overlapping the
                // new one.
                FModHandler.StopBusEvents("bus:/MUSIC");
                current = newEvent;
                FModHandler.Play(newEvent.EventPath);
            }
        }
        
    }
}

[Serializable]
public class SceneMusicInfo
{
    public string EventPath;
    public string[] Scenes;    
}
