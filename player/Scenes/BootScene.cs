// The Boot scene (build index 0): an Animator whose state carries the game's LoadScene behaviour, which loads index 1.
using UnityEngine;

public static class BootScene
{
    public static void Create()
    {
        var animator = new GameObject("Boot").AddComponent<Animator>();
        animator.AddState("LoadScene").behaviours.Add(ScriptableObject.CreateInstance<LoadScene>());
    }
}
