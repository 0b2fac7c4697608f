// The Blank scene that loading passes through: the game's updater steps the loader until it loads the next scene.
using QuameVio.BubbleShooter;
using UnityEngine;

public static class BlankScene
{
    public static void Create()
    {
        new GameObject("Blank").AddComponent<BlankSceneUpdater>();
    }
}
