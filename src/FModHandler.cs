/*
 * Wraps FMOD Studio calls in static helpers. Play, Stop and SetEventParam all go through
 * PullEventInstance, which creates one EventInstance per event path on first use and reuses it
 * afterwards, so repeated Play calls restart that same instance instead of stacking copies.
 * PlayOneShot skips the cache entirely, and the bus helpers look the bus up by path on every call.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public static class FModHandler
{
    /// <summary>
    /// Keyed by event path. Entries are only ever added, so each path keeps a single instance for
    /// the rest of the program.
    /// </summary>
    static Dictionary<string, EventInstance> cachedEvents = new Dictionary<string, EventInstance>();
    public static void PlayOneShot(string path, Vector3 pos) => RuntimeManager.PlayOneShot(path, pos);
    public static EventInstance Play(string path)
    {
        EventInstance instance = PullEventInstance(path);
        instance.start();

        return instance;
    }

    public static EventInstance Stop(string path)
    {
        EventInstance instance = PullEventInstance(path);
        // IMMEDIATE cuts the sound with no fade-out, and the instance stays cached for a later
        // Play.
        instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        return instance;
    }

    public static void MuteBus(string bus, bool mute) => RuntimeManager.GetBus(bus).setMute(mute);

    public static void PauseBus(string bus, bool paused) => RuntimeManager.GetBus(bus).setPaused(paused);

    // 0 to 1
    public static void SetBusVolume(string bus, float volume)
    {
        // Out-of-range input is clamped, e.g. 1.5 becomes 1 and -0.2 becomes 0.
        volume = Mathf.Clamp01(volume);
        RuntimeManager.GetBus(bus).setVolume(volume);
    }

    public static void StopBusEvents(string bus) => RuntimeManager.GetBus(bus).stopAllEvents(FMOD.Studio.STOP_MODE.IMMEDIATE);

    public static void SetEventParam(string path, string paramName, float value)
    {
        EventInstance instance = PullEventInstance(path);
        // Calling this for a path that was never played still creates and caches its instance.
        instance.setParameterByName(paramName, value, false);
    }

    private static EventInstance PullEventInstance(string path)
    {
        EventInstance eventInstance = new EventInstance();

        if (cachedEvents.ContainsKey(path))
            eventInstance = cachedEvents[path];
        else
        {
            eventInstance = RuntimeManager.CreateInstance(path);
            cachedEvents.Add(path, eventInstance);
        }

        return eventInstance;
    }
}
