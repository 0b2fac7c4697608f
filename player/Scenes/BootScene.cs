// The Boot scene.
using UnityEngine;

public static class BootScene
{
    public static void Build()
    {
    }
}
