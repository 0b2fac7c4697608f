/*
 * Static wrappers that forward a message to Unity's console log or warning log.
 */
using UnityEngine;

public static class QuameVioLogger
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }
}
