using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to remove bubble layers from a cell of the board
    /// </summary>
    public class RemoveBubbleLayerPaintable : BubblePaintable
    {
        #region Public Methods
        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// Removes the layered bubbles from the grid cell
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            var cells = levelEditor.board.GetCells(gridPosition);

            // For each layered colored bubble, a fresh bubble is built from its saved state and
            // put in its place.
            foreach (var cell in cells)
            {
                ColoredBubble bubble = null;
                if (cell != null)
                {
                    bubble = cell as ColoredBubble;
                }
                if (bubble != null && bubble.isLayer)
                {
                    // The save string is a snapshot of the layered bubble, so the copy keeps its
                    // color and random settings.
                    string originalState = bubble.ToSaveString();

                    ColoredBubble coloredBubble = GetBubble(levelEditor) as ColoredBubble;
                    coloredBubble.Load(originalState);

                    // The randomizer is a live reference, so it is handed over directly from the
                    // old bubble.
                    if (coloredBubble.isRandomizable)
                    {
                        coloredBubble.colorRandomizer = bubble.colorRandomizer;
                        coloredBubble.Normalize();
                    }

                    // The old bubble leaves the board before it is destroyed. Destroy only takes
                    // effect at the end of the frame, so the board entry has to be removed
                    // explicitly.
                    levelEditor.board.RemoveCell(gridPosition, bubble.layer);
                    Destroy(bubble.gameObject);
                    SetCell(levelEditor.board, gridPosition, coloredBubble);
                }
            }

            // The board changed above, so the cells are fetched again.
            cells = levelEditor.board.GetCells(gridPosition);

            foreach (var cell in cells)
            {
                // Whatever is still above layer 0 after the conversion is removed and destroyed.
                if (cell.layer > 0)
                {
                    levelEditor.board.RemoveCell(cell.col, cell.row, cell.layer);
                    Destroy(cell.gameObject);
                }
            }
        }

        /// <summary>
        /// Part of Unity's lifecycle; creates a link to the level editor and board. Only called if IHoverable is implemented.
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
        {
            base.OnHoverEnter(levelEditor, gridPosition);

        }

        /// <summary>
        /// Part of Unity's lifecycle; update function on hover. Only called if IHoverable is implemented.
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {

        }

        /// <summary>
        /// Part of Unity's lifecycle; update function on hover. Only called if IHoverable is implemented.
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
        }
        #endregion Public Methods
    }
}
