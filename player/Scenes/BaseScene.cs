// The Base scene.
using UnityEngine;

public static class BaseScene
{
    public static void Build()
    {
    }
}
