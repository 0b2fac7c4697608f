// The scenes of the build (Boot is index 0, Base 1) and the prefabs the game loads by path.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Boot", 0, BootScene.Create);
        Engine.RegisterScene("Base", 1, BaseScene.Create);
        Engine.RegisterScene("Blank", 2, BlankScene.Create);
        Engine.RegisterScene("Gameplay", 3, GameplayScene.Create);
        Engine.RegisterScene("LevelEditor", 4, LevelEditorScene.Create);
        Engine.RegisterScene("LevelEditor_mc", 5, LevelEditorMcScene.Create);
        BasePrefabs.Register();
    }
}
