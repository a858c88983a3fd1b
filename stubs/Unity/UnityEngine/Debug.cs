// Stand-in for Unity's UnityEngine.Debug and LogType (stubs/Unity): writes to the console; LogMessage is the stand-in's hook for the player and tests.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public class Logger { public bool logEnabled = true; }
        public static readonly Logger unityLogger = new();
        public static event Action<string, LogType> LogMessage;

        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
        /// <summary>
        /// Draws nothing, while in Unity the line shows in the Scene view, and in the Game view
        /// when Gizmos are on, for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }

        static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            if (unityLogger.logEnabled)
            {
                if (type == LogType.Log) Console.Out.WriteLine("[Log] " + text);
                else Console.Error.WriteLine($"[{type}] {text}");
            }
            LogMessage?.Invoke(text, type);
        }
    }
}
