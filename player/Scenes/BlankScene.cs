// The Blank scene.
using UnityEngine;

public static class BlankScene
{
    public static void Build()
    {
    }
}
