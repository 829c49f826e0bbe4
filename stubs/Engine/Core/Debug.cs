// Stand-in for UnityEngine.Debug: one console line per message, also raised as EngineHost.LogMessage.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only the one-argument forms exist here. Unity also has overloads that take a context object,
    /// and LogFormat.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }

        static void Write(string type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == "Log" ? text : type + ": " + text);
            EngineHost.RaiseLog(type, text);
        }
    }
}
