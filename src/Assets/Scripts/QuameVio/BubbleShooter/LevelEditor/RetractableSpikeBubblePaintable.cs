using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to toggle the state of a retractable spike
    /// </summary>
    public class RetractableSpikeBubblePaintable : BubblePaintable
    {
        #region Public Variables
        /// <summary>
        /// the state to change these spikes to
        /// </summary>
        public bool isOn = true;
        #endregion Public Variables

        #region Public Methods
        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// This effectively toggles the state of the retractable spike 
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Get any bubble that is is this cell.
            IBubble bubble = levelEditor.board.GetCell(gridPosition, 0);
            // Only layer 0 is examined. An empty cell or a non-colored bubble is left untouched.
            ColoredBubble coloredBubble = bubble as ColoredBubble;
            if (coloredBubble == null)
            {
                // Nothing is here or no bubbles, or not supported bubble type
                return;
            }
            else if (object.ReferenceEquals(coloredBubble.GetType(), typeof(ColoredBubble)))
            {
                // Only support drawing on bubbles is ColoredBubble (not PacColoredBubble)
                RetractableSpikeBubble retractableSpike = GetBubble(levelEditor) as RetractableSpikeBubble;
                // The spike takes over the color of the bubble it replaces.
                retractableSpike.bubbleColorMask = coloredBubble.bubbleColorMask;

                // Random info
                retractableSpike.isRandomizable = coloredBubble.isRandomizable;
                // The state is set from isOn rather than flipped, so repeated clicks with one
                // paintable give the same result.
                retractableSpike.isOn = isOn;

                // Random settings are copied only for randomizable bubbles; otherwise the spike
                // keeps its own defaults.
                if (retractableSpike.isRandomizable)
                {
                    retractableSpike.randomType = coloredBubble.randomType;
                    retractableSpike.colorRandomizer = coloredBubble.colorRandomizer;
                    retractableSpike.isRandomComplement = coloredBubble.isRandomComplement;
                    retractableSpike.randomComplementMethod = coloredBubble.randomComplementMethod;
                    retractableSpike.Normalize();
                }

                // Update the placed bubble with this new one;
                SetCell(levelEditor.board, gridPosition, retractableSpike);
            }
            else
            {
                // This is the toggle state
                RetractableSpikeBubble targetedWhiteSpike = bubble as RetractableSpikeBubble;
                // Unity's bool conversion is false both for null and for a destroyed object.
                if (targetedWhiteSpike)
                {
                    targetedWhiteSpike.isOn = isOn;
                    return;
                }
            }
            return;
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
