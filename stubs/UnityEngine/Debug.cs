// Stand-in for Unity's engine (core): UnityEngine.Debug and LogType. Messages go to EngineHost.Log;
// errors and exceptions are counted in EngineHost.ErrorCount. Drawing gizmo lines does nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.log(LogType.Log, text(message));
        }

        public static void LogWarning(object message)
        {
            EngineHost.log(LogType.Warning, text(message));
        }

        public static void LogError(object message)
        {
            EngineHost.log(LogType.Error, text(message));
        }

        public static void LogException(Exception exception)
        {
            EngineHost.log(LogType.Exception, exception.ToString());
        }

        // Pauses the editor; there is none.
        public static void Break()
        {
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

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        private static string text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
