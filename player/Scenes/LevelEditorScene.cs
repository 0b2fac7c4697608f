// The LevelEditor scene, as a designer opens it: PacPopLevelEditor with its palette, tuning and Pac-Pop panels. Levels are
// saved where TestGame and the game read them: Resources/PlaceholderLevelData/ under Application.dataPath.
using QuameVio.Emoji;

public static class LevelEditorScene
{
    public static void Create()
    {
        EditorPrefabs.Scene<PacPopLevelEditor>("/Resources/PlaceholderLevelData/", EditorPrefabs.PacPop);
    }
}
