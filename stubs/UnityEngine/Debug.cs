// Stand-in for Unity's UnityEngine.Debug: prints to standard output (engine not rebuilt; see README "Stand-ins").
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => true;
        static void Print(string prefix, object message) => Console.Out.WriteLine(prefix + (message ?? "Null"));
        public static void Log(object message) => Print("", message);
        public static void Log(object message, Object context) => Print("", message);
        public static void LogWarning(object message) => Print("Warning: ", message);
        public static void LogWarning(object message, Object context) => Print("Warning: ", message);
        public static void LogError(object message) => Print("Error: ", message);
        public static void LogError(object message, Object context) => Print("Error: ", message);
        public static void LogException(Exception e) => Print("", e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        public static void LogException(Exception e, Object context) => LogException(e);
        /// <summary>
        /// The DrawLine overloads draw nothing in this stub, while Unity draws the line in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
