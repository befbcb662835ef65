// Stand-in for FMODUnity.RuntimeManager (FMOD for Unity): creates event instances and buses, plays one-shots; no sound.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>
    /// Entry point to the sound system. Keeps every instance created and a state per bus path; one-shots
    /// are not heard.
    /// </summary>
    public static class RuntimeManager
    {
        private static readonly Dictionary<string, Bus.State> buses = new Dictionary<string, Bus.State>();
        private static readonly List<KeyValuePair<string, string>> routes = new List<KeyValuePair<string, string>>();
        private static readonly List<EventInstance> allInstances = new List<EventInstance>();

        static RuntimeManager()
        {
            StandIn.OnReset += StandInReset;
        }

        public static EventInstance CreateInstance(string path)
        {
            EventInstance instance = new EventInstance(path);
            allInstances.Add(instance);
            return instance;
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
        }

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out Bus.State state))
            {
                state = new Bus.State(path);
                buses.Add(path, state);
            }
            return new Bus(state);
        }

        /// <summary>
        /// Stand-in only: routes events whose path starts with eventPrefix to the bus (the mixer
        /// routing an FMOD project would hold), so that bus's stopAllEvents stops them.
        /// The bus "bus:/" holds every event.
        /// </summary>
        public static void StandInRoute(string eventPrefix, string busPath)
        {
            routes.Add(new KeyValuePair<string, string>(eventPrefix, busPath));
        }

        /// <summary>
        /// Stand-in only (also run by StandIn.Reset): stops every instance and forgets the buses
        /// and routes. Handles kept by the game stay usable.
        /// </summary>
        public static void StandInReset()
        {
            foreach (EventInstance instance in allInstances)
            {
                instance.stop(STOP_MODE.IMMEDIATE);
            }
            buses.Clear();
            routes.Clear();
        }

        internal static void StopRouted(string busPath)
        {
            foreach (EventInstance instance in allInstances)
            {
                if (IsRouted(instance.StandInPath, busPath))
                {
                    instance.stop(STOP_MODE.IMMEDIATE);
                }
            }
        }

        private static bool IsRouted(string eventPath, string busPath)
        {
            if (busPath == "bus:/")
            {
                return true;
            }
            foreach (KeyValuePair<string, string> route in routes)
            {
                if (route.Value == busPath && eventPath != null && eventPath.StartsWith(route.Key))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
