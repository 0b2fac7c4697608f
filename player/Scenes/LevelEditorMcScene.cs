// The LevelEditor_mc scene: the MessageCollect example's editor (LevelEditor_mc), saving to its own example folder.
using QuameVio.BubbleShooter.LevelEditor;

public static class LevelEditorMcScene
{
    public static void Create()
    {
        EditorPrefabs.Scene<LevelEditor_mc>(null);
    }
}
