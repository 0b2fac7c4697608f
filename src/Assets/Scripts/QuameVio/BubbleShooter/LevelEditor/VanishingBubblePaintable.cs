using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to draw a vanishing colored bubble
    /// </summary>
    public class VanishingBubblePaintable : BubblePaintable
    {
        #region Public Variables
        /// <summary>
        /// the state to change these bubbles to
        /// </summary>
        public bool isOn = true;
        #endregion Public Variables

        #region Public Methods
        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// This places a vanishing bubble or sets the state of an existing one
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Get any bubble that is is this cell.
            IBubble bubble = levelEditor.board.GetCell(gridPosition, 0);
            // An empty layer 0 falls back to layer 1.
            if (bubble == null)
            {
                bubble = levelEditor.board.GetCell(gridPosition, 1);
            }
            ColoredBubble coloredBubble = bubble as ColoredBubble;
            if (coloredBubble == null)
            {
                // Nothing is here or no bubbles, or not supported bubble type
                return;
            }
            else if (object.ReferenceEquals(coloredBubble.GetType(), typeof(ColoredBubble)))
            {
                // Only support drawing on bubbles is ColoredBubble (not PacColoredBubble)
                VanishingBubble vanishingBubble = GetBubble(levelEditor) as VanishingBubble;
                vanishingBubble.bubbleColorMask = coloredBubble.bubbleColorMask;

                // Random info
                vanishingBubble.isRandomizable = coloredBubble.isRandomizable;
                // isOn is set, not flipped, so repeated clicks give the same state.
                vanishingBubble.isOn = isOn;

                if (vanishingBubble.isRandomizable)
                {
                    vanishingBubble.randomType = coloredBubble.randomType;
                    vanishingBubble.colorRandomizer = coloredBubble.colorRandomizer;
                    vanishingBubble.isRandomComplement = coloredBubble.isRandomComplement;
                    vanishingBubble.randomComplementMethod = coloredBubble.randomComplementMethod;
                    vanishingBubble.Normalize();
                }

                // Update the placed bubble with this new one;
                SetCell(levelEditor.board, gridPosition, vanishingBubble);
            }
            else
            {
                // This is the toggle state
                VanishingBubble targetedWhiteSpike = bubble as VanishingBubble;
                if (targetedWhiteSpike == null)
                {
                    // The layer-0 bubble is not a vanishing bubble, so layer 1 is checked as well.
                    targetedWhiteSpike = levelEditor.board.GetCell(gridPosition, 1) as VanishingBubble;
                }
                if (targetedWhiteSpike)
                {
                    // The bubble is taken out at its own layer and set again through SetCell after
                    // its state changes.
                    levelEditor.board.RemoveCell(gridPosition, targetedWhiteSpike.layer);
                    targetedWhiteSpike.isOn = isOn;
                    SetCell(levelEditor.board, gridPosition, targetedWhiteSpike);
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
