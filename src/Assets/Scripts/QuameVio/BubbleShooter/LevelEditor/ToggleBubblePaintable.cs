using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to toggle the on/off state of a bubble
    /// </summary>
    public class ToggleBubblePaintable : BubblePaintable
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
        /// This effectively toggles the state of the bubble
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Get any bubble that is is this cell.
            IBubble bubble = levelEditor.board.GetCell(gridPosition, 0);
            ColoredBubble coloredBubble = bubble as ColoredBubble;
            if(coloredBubble == null)
            {
                // Nothing is here or no bubbles, or not supported bubble type
                return;
            }
            else if (object.ReferenceEquals(coloredBubble.GetType(), typeof(PacColoredBubble)))
            {
                // If this is a PacColored bubble, then it is replaced by a new bubble of this paintable's type
                BaseBubble newBubble = (GetBubble(levelEditor) as BaseBubble);

                IOnOffToggle toggleBubble = newBubble as IOnOffToggle;
                // The new bubble may not support on/off, in which case only its color and random
                // settings are carried over.
                if(toggleBubble != null)
                {
                    toggleBubble.isOn = isOn;
                }

                ColoredBubble cb = newBubble as ColoredBubble;
                if (cb != null)
                {
                    cb.bubbleColorMask = coloredBubble.bubbleColorMask;
                    cb.isRandomizable = coloredBubble.isRandomizable;
                    if (coloredBubble.isRandomizable)
                    {
                        cb.randomType = coloredBubble.randomType;
                        cb.colorRandomizer = coloredBubble.colorRandomizer;
                        cb.isRandomComplement = coloredBubble.isRandomComplement;
                        cb.randomComplementMethod = coloredBubble.randomComplementMethod;
                        cb.Normalize();
                    }
                }
                SetCell(levelEditor.board, gridPosition, newBubble);
            }
            else
            {
                // The prefab is only inspected to see whether this paintable's bubble type
                // supports on/off; nothing is instantiated.
                GameObject bubblePrefab = levelEditor.bubbleDatabase.GetBubblePrefab(bubbleType);
                BaseBubble bubbleOfType = bubblePrefab.GetComponent<BaseBubble>();
                if(bubbleOfType != null)
                {
                    IOnOffToggle targetedToggle = coloredBubble as IOnOffToggle;
                    IOnOffToggle sourcedToggle = bubbleOfType as IOnOffToggle;

                    // The state is set only when both the target and this paintable's type
                    // implement IOnOffToggle.
                    if (targetedToggle != null && sourcedToggle != null)
                    {
                        targetedToggle.isOn = isOn;
                    }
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
        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
        }

        /// <summary>
        /// A bubble with layer above 0 is set directly at its own layer; layer 0 goes through the
        /// base placement.
        /// </summary>
        protected override void SetCell(Board board, GridPosition gridPosition, IBubble bubble)
        {
            if (bubble.layer > 0)
            {
                board.SetCell(gridPosition, bubble, bubble.layer);
            }
            else
            {
                base.SetCell(board, gridPosition, bubble);
            }
        }
        #endregion Public Methods
    }
}
