using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to draw a smoke bubble
    /// </summary>
    public class SmokeBubblePaintable : BubblePaintable
    {
        #region Public Variables
        public int state;
        #endregion Public Variables

        #region Public Methods
        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// This sets the state of the smoke bubble, placing one if needed
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Get any bubble that is is this cell.
            IBubble bubble = levelEditor.board.GetCell(gridPosition, 0);
            bool setCell = false;
            SmokeBubble smokeBubble;
            // An existing smoke bubble on layer 0 is updated in place. Anything else in the cell
            // is replaced by a new one.
            if (bubble is SmokeBubble)
            {
                smokeBubble = bubble as SmokeBubble;
            }
            else
            {
                // GetBubble must yield a SmokeBubble, or the state assignment below throws.
                smokeBubble = GetBubble(levelEditor) as SmokeBubble;
                setCell = true;
            }

            smokeBubble.state = state;
            // Only a new bubble needs placing; an existing one already occupies the cell.
            if (setCell)
            {
                SetCell(levelEditor.board, gridPosition, smokeBubble);
            }
        }

        #endregion Public Methods
    }
}
