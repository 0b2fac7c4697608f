/*
 * Parses strings to enums without throwing, and reparents a transform onto its parent's origin.
 */
using System;
using UnityEngine;

public static class Extensions
{
    public static T ToEnum<T>(this string value) where T : struct
    {
        T result;
        // Case is ignored; on failure result stays default(T), so "rescue" gives GameType.Rescue
        // and "xyz" gives Default.
        Enum.TryParse<T>(value, true, out result);
        return result;
    }

    public static void ParentToAndReset(this Transform transform, Transform parent)
    {
        transform.SetParent(parent, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
