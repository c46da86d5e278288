// Stand-in for UnityEngine.Debug: each message goes to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Log(message); }
    }
}
