/*
 * The game's logging entry points, passed on to Unity's log. The context object, when given,
 * is the object the message is about. debugMode marks the messages also wanted outside debug
 * sessions (build info); every message is logged.
 */
using System;
using UnityEngine;

public static class DebugHelper
{
    public static void Log(object message, bool debugMode = false, UnityEngine.Object context = null)
    {
        Debug.Log(message, context);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message, UnityEngine.Object context = null)
    {
        Debug.LogError(message, context);
    }

    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
    }
}
