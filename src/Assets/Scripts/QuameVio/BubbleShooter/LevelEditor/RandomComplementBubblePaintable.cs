using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A bubble paintable to draw a random complement bubble
    /// </summary>
    public class RandomComplementBubblePaintable : BubblePaintable
    {
        #region Public Variables
        /// <summary>
        /// Set per instance, so the once and each paintables differ only in this value.
        /// </summary>
        public RandomComplementMethod randomComplementMethod;
        #endregion Public Variables

        #region Private Variables
        private ColorRandomizer colorRandomizer;
        #endregion Private Variables

        #region Methods
        /// <summary>
        /// Initializes components using parameters
        /// </summary>
        /// <param name="colorRandomizer">the randomizer assigned to drawn bubbles</param>
        public void Init(ColorRandomizer colorRandomizer)
        {
            // Must run before OnClick, which reads colorRandomizer.randomType and would throw on
            // null.
            this.colorRandomizer = colorRandomizer;

        }

        /// <summary>
        /// Part of Unity's lifecycle
        /// </summary>
        private void OnDestroy()
        {
            if (colorRandomizer != null)
            {
            }

        }


        /// <summary>
        /// Act when the paintable is drawn by the level editor
        /// This makes the bubbles in the cell random complement bubbles
        /// </summary>
        /// <param name="levelEditor">link to the object controlling the level editor</param>
        /// <param name="gridPosition">position in the board that was clicked</param>
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            // Same flow as the plain random paintable, except the bubbles are marked as
            // complements using this paintable's method.
            var cells = levelEditor.board.GetCells(gridPosition);
            if (cells == null || cells.Count == 0)
            {
                ColoredBubble bubble = GetBubble(levelEditor) as ColoredBubble;
                bubble.isRandomizable = true;
                bubble.colorRandomizer = colorRandomizer;
                bubble.randomType = colorRandomizer.randomType;
                bubble.isRandomComplement = true;
                bubble.randomComplementMethod = randomComplementMethod;
                bubble.Normalize();
                SetCell(levelEditor.board, gridPosition, bubble);
            }
            else
            {
                foreach (var cell in cells)
                {
                    ColoredBubble bubble = cell as ColoredBubble;
                    // An exact ColoredBubble or a layer bubble keeps its identity. Other
                    // ColoredBubble subtypes are swapped for a new bubble.
                    if (bubble != null && !object.ReferenceEquals(bubble.GetType(), typeof(ColoredBubble)) && !bubble.isLayer)
                    {
                        bubble = null;
                    }
                    if (bubble == null)
                    {
                        bubble = GetBubble(levelEditor) as ColoredBubble;
                    }
                    bubble.isRandomizable = true;
                    bubble.colorRandomizer = colorRandomizer;
                    bubble.randomType = colorRandomizer.randomType;
                    bubble.isRandomComplement = true;
                    bubble.randomComplementMethod = randomComplementMethod;
                    bubble.Normalize();
                    // Only a newly created bubble needs placing; one edited in place is already in
                    // the cell.
                    if (!object.ReferenceEquals(cell, bubble))
                    {
                        SetCell(levelEditor.board, gridPosition, bubble);
                    }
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
