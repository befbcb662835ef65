// Stand-in for UnityEngine.Application (engine application info and control).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Platform, data folders, frame rate, URL opening and quitting. The host sets the platform and
    /// the data folder through the StandIn* members.
    /// </summary>
    public static class Application
    {
        /// <summary>Stand-in only: the folder behind persistentDataPath; null means &lt;temp&gt;/program-data.</summary>
        public static string StandInPersistentDataPath { get; set; }

        /// <summary>Stand-in only: the folder behind temporaryCachePath; null means &lt;temp&gt;/program-cache.</summary>
        public static string StandInTemporaryCachePath { get; set; }

        /// <summary>Stand-in only: every URL given to OpenURL, in order (no browser is opened).</summary>
        public static readonly List<string> StandInOpenedUrls = new List<string>();

        /// <summary>Stand-in only: set by Quit (which also raises quitting).</summary>
        public static bool StandInQuitRequested { get; set; }

        public static event Action quitting;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        public static bool isMobilePlatform =>
            platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath =>
            Folder(StandInPersistentDataPath ?? Path.Combine(Path.GetTempPath(), "program-data"));

        public static string temporaryCachePath =>
            Folder(StandInTemporaryCachePath ?? Path.Combine(Path.GetTempPath(), "program-cache"));

        public static void OpenURL(string url)
        {
            StandInOpenedUrls.Add(url);
        }

        public static void Quit()
        {
            StandInQuitRequested = true;
            quitting?.Invoke();
        }

        /// <summary>
        /// Stand-in only: back to the defaults (platform, folders, frame rate, opened URLs, quit flag,
        /// quitting listeners), and the same for Screen and Debug.StandInLog.
        /// </summary>
        public static void StandInReset()
        {
            StandInPersistentDataPath = null;
            StandInTemporaryCachePath = null;
            StandInOpenedUrls.Clear();
            StandInQuitRequested = false;
            quitting = null;
            platform = RuntimePlatform.WindowsPlayer;
            targetFrameRate = -1;
            Screen.StandInReset();
            lock (Debug.StandInLog)
            {
                Debug.StandInLog.Clear();
            }
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
