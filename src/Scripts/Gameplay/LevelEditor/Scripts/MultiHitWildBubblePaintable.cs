/*
 * Level editor brush for multi-hit wildcard bubbles that carries a lives value. Clicking a cell
 * whose layer holds no such bubble places the bubble from GetBubble with LivesLeft set to
 * liveStates. Clicking an existing one only rewrites its LivesLeft.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;
using QuameVio.Emoji;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class MultiHitWildBubblePaintable : BubblePaintable
    {
        /// <summary>
        /// Copied into LivesLeft at click time, so changing it later doesn't touch bubbles already
        /// placed.
        /// </summary>
        public int liveStates;

        public MultiHitWildBubblePaintable()
            : base()
        {
        }

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            MultiHitWildcardBubble mhwb = GetBubble(levelEditor) as MultiHitWildcardBubble;
            IBubble currentBubbleOnBoard = levelEditor.board.GetCell(gridPosition, mhwb.layer);

            if (currentBubbleOnBoard == null || !(currentBubbleOnBoard is MultiHitWildcardBubble))
            {
                mhwb.LivesLeft = liveStates;
                SetCell(levelEditor.board, gridPosition, mhwb);
            }
            else
            {
                var b = currentBubbleOnBoard as MultiHitWildcardBubble;
                b.LivesLeft = liveStates;
                // The existing bubble is kept, so the unused fetched one is destroyed.
                UnityEngine.Object.Destroy(mhwb.gameObject);
            }          
        }

        public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
        {
            base.OnHoverEnter(levelEditor, gridPosition);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
        {
        }

        public override void OnHoverExit(LevelEditor levelEditor)
        {
            base.OnHoverExit(levelEditor);
        }
    }
}
