// Stand-in for UnityEngine.Debug (engine logging; the debug lines are not drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message as one line to the console and keeps it in <see cref="StandInLog"/>.
    /// </summary>
    public static class Debug
    {
        /// <summary>Stand-in only: every line logged so far, with the same prefix as on the console.</summary>
        public static readonly List<string> StandInLog = new List<string>();

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("[warn] ", message);
        }

        public static void LogError(object message)
        {
            Write("[error] ", message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        private static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            lock (StandInLog)
            {
                StandInLog.Add(line);
            }
            Console.Out.WriteLine(line);
        }
    }
}
