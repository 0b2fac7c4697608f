/*
 * Thin wrappers over Unity's Debug log, warning and error calls; the two-argument forms put the
 * context's ToString and a colon before the message.
 */
using UnityEngine;

public static class LogIt
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void Log(object context, string message)
    {
        // A context whose ToString gives "Shop" and the message "failed" log "Shop: failed".
        Debug.Log(context + ": " + message);
    }

    public static void Warn(object message)
    {
        Debug.LogWarning(message);
    }

    public static void Warn(object context, string message)
    {
        Debug.LogWarning(context + ": " + message);
    }

    public static void Error(object context, string message)
    {
        Debug.LogError(context + ": " + message);
    }

    /// <summary>
    /// This and the next three methods log at info level, the same as the matching Log overloads.
    /// </summary>
    public static void Tom(object message)
    {
        Debug.Log(message);
    }

    public static void David(object message)
    {
        Debug.Log(message);
    }

    public static void Garth(object context, string message)
    {
        Debug.Log(context + ": " + message);
    }

    public static void Bribetia(object context, string message)
    {
        Debug.Log(context + ": " + message);
    }
}
