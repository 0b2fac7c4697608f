using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to remove bubbles from the main board
    /// </summary>
    public class RemoveBubblePaintable : BasePaintable
    {
        #region Public Methods
        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// Removes a bubble from the grid
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // The cells are captured before RemoveCells, so their GameObjects can still be
            // destroyed afterwards.
            var cells = levelEditor.board.GetCells(gridPosition);
            levelEditor.board.RemoveCells(gridPosition);
            foreach(var cell in cells)
            {
                // Destroy is deferred to the end of the frame, but the board no longer references
                // these cells.
                Destroy(cell.gameObject);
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
