using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to draw a yarn ball bubble
    /// </summary>
    public class YarnBallBubblePaintable : BubblePaintable
    {
        public HexDirection direction;
        #region Public Methods
        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// This sets the direction of the yarn ball, placing one if needed
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Get any bubble that is is this cell.
            IBubble bubble = levelEditor.board.GetCell(gridPosition, 0);
            YarnBallBubble yarnBallBubble;
            bool setCell = false;
            // An existing yarn ball on layer 0 is kept and only re-aimed. Anything else is
            // replaced.
            if (bubble is YarnBallBubble)
            {
                yarnBallBubble = (bubble as YarnBallBubble);
            }
            else
            {
                // GetBubble must yield a YarnBallBubble, or the direction assignment throws.
                yarnBallBubble = (GetBubble(levelEditor) as YarnBallBubble);
                setCell = true;
            }
            yarnBallBubble.direction = this.direction;
            if(setCell)
            {
                SetCell(levelEditor.board, gridPosition, yarnBallBubble);    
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
