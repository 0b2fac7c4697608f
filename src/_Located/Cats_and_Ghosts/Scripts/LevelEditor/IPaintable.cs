/*
 * Gets level-editor clicks and hover enter, stay and exit at grid positions; exit gets no
 * position.
 */
namespace QuameVio.BubbleShooter.LevelEditor
{
    public interface IPaintable : INeedLevelEditorIcon
    {
        bool isHovering { get; }
        bool clickOnly { get; }

        void OnClick(LevelEditor levelEditor, GridPosition gridPosition);
        void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition);
        void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition);
        void OnHoverExit(LevelEditor levelEditor);
    }
}
