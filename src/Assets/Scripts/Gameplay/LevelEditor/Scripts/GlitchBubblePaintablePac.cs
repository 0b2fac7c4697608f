/*
 * Level editor brush that puts a glitch bubble over a colored bubble. A click reads layer 0 of the
 * cell and goes on only for a plain or Pac colored bubble. It then places the bubble from
 * GetBubble on that bubble's own layer, or destroys the fetched bubble if that layer already holds
 * a glitch bubble.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;
using UnityEngine;

namespace QuameVio.Emoji.LevelEditor
{
    public class GlitchBubblePaintablePac : BubblePaintable
    {
        public GlitchBubblePaintablePac()
            : base()
        {
        }

        public override void OnClick(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {           
            IBubble currentBubbleOnBoard = levelEditor.board.GetCell(gridPosition, 0);

            ColoredBubble coloredBubble = currentBubbleOnBoard as ColoredBubble;
            if (coloredBubble == null)
                return;

            // These are exact type checks, so any other subclass of ColoredBubble on layer 0 gets
            // no glitch bubble.
            if (coloredBubble.GetType() != typeof(ColoredBubble) && coloredBubble.GetType() != typeof(PacColoredBubble))
                return;


            GlitchBubble glitchBubble = GetBubble(levelEditor) as GlitchBubble;
            IBubble currentBubbleOnBoardLayerTwo = levelEditor.board.GetCell(gridPosition, glitchBubble.layer);
            if (currentBubbleOnBoardLayerTwo is GlitchBubble)
            {
                UnityEngine.Object.Destroy(glitchBubble.gameObject);
            }
            else
            {
                levelEditor.board.SetCell(gridPosition, glitchBubble, glitchBubble.layer);
            }
        }

        public override void OnHoverEnter(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
            base.OnHoverEnter(levelEditor, gridPosition);
        }

        /// <summary>
        /// Empty and with no base call, so nothing happens while the pointer stays on a cell.
        /// </summary>
        public override void OnHoverStay(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor, GridPosition gridPosition)
        {
        }

        public override void OnHoverExit(QuameVio.BubbleShooter.LevelEditor.LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
        }
    }
}
