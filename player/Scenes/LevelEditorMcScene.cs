// The LevelEditor_mc scene: the MessageCollect example's editor (LevelEditor_mc), saving where it finds its levels and
// TestGame reads them: Resources/PlaceholderLevelData_mc/ under Application.dataPath.
using QuameVio.BubbleShooter.LevelEditor;

public static class LevelEditorMcScene
{
    public static void Create()
    {
        EditorPrefabs.Scene<LevelEditor_mc>("/Resources/PlaceholderLevelData_mc/");
    }
}
