// Stand-in for Unity's Debug: log lines go to the console (messages and warnings to stdout, errors to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This is always false here, where Unity gives true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Out("", message);
        public static void Log(object message, Object context) => Out("", message);
        public static void LogWarning(object message) => Out("Warning: ", message);
        public static void LogWarning(object message, Object context) => Out("Warning: ", message);
        public static void LogError(object message) => Err("Error: ", message);
        public static void LogError(object message, Object context) => Err("Error: ", message);
        public static void LogException(Exception exception) => Err("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Err("Exception: ", exception);
        public static void LogFormat(string format, params object[] args) => Out("", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Out("Warning: ", string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Err("Error: ", string.Format(format, args));

        public static void Assert(bool condition)
        {
            if (!condition) Err("Assertion failed", "");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Err("Assertion failed: ", message);
        }

        /// <summary>
        /// The DrawLine and DrawRay overloads do nothing, where Unity draws these lines in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        private static void Out(string prefix, object message)
        {
            lock (typeof(Debug)) Console.Out.WriteLine(prefix + Text(message));
        }

        private static void Err(string prefix, object message)
        {
            lock (typeof(Debug)) Console.Error.WriteLine(prefix + Text(message));
        }
    }
}
