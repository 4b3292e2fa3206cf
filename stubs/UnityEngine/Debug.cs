// Stand-in for Unity's engine (UnityEngine.Debug): the console log, written to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message, Object context) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message, Object context) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
