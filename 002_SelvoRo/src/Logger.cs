/*
 * Extension methods let any object write a colour-tagged console line prefixed with a level tag
 * and the caller's runtime type name. Each method returns early when the shared static Level is
 * below its own threshold.
 */
using UnityEngine;
using System.Diagnostics;

public static class Logger
{
    /// <summary>
    /// Higher levels let more through: VERBOSE passes all three methods, ERROR only errors.
    /// </summary>
    public static LogLevel Level = LogLevel.VERBOSE;
    
    
    /// <summary>
    /// The caller must not be null, because its type name is read.
    /// </summary>
    public static void Log(this object caller, object message)
    {
        if (Level < LogLevel.VERBOSE) return;
        UnityEngine.Debug.Log($"<color=#ffffff>[VERBOSE][{caller.GetType().Name}] {message}</color>");
    }

    public static void LogWarning(this object caller, object message)
    {
        if (Level < LogLevel.WARNING) return;
        UnityEngine.Debug.Log($"<color=#ff9900>[WARNING][{caller.GetType().Name}] {message}</color>");
    }

    public static void LogError(this object caller, object message)
    {
        if (Level < LogLevel.ERROR) return;
        UnityEngine.Debug.LogError($"<color=#ff0000>[ERROR][{caller.GetType().Name}] {message}</color>");
    }
}
