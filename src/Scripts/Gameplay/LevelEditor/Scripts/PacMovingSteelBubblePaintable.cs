/*
 * Level editor brush that places a moving steel bubble facing the brush's direction. A click
 * checks the cell on the fetched bubble's layer. The same concrete type only takes the new
 * direction, and the fetched bubble is destroyed. Any other MovingSteelBubble subtype is removed
 * and destroyed before the fetched one goes in. Anything else, including an empty cell, gets the
 * fetched one placed.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.LevelEditor;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class PacMovingSteelBubblePaintable : BubblePaintable
    {
        /// <summary>
        /// Written into the bubble at click time; placed bubbles keep theirs until clicked again.
        /// </summary>
        public MovingSteelBubble.Direction direction;

        public PacMovingSteelBubblePaintable()
            : base()
        {
        }



        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
        {
            MovingSteelBubble MSB = GetBubble(levelEditor) as MovingSteelBubble;
            IBubble currentBubbleOnBoard = levelEditor.board.GetCell(gridPosition, MSB.layer);

            if (currentBubbleOnBoard is MovingSteelBubble)
            {
                if (MSB.GetType().Equals(currentBubbleOnBoard.GetType()))
                {
                    var mms = currentBubbleOnBoard as MovingSteelBubble;
                    mms.direction = direction;
                    UnityEngine.Object.Destroy(MSB.gameObject);
                }
                else
                {
                    // The cell is cleared before its object is destroyed, so the board points at
                    // no destroyed bubble when the new one is set.
                    levelEditor.board.RemoveCell(gridPosition, MSB.layer);
                    UnityEngine.Object.Destroy(currentBubbleOnBoard.gameObject);
                    MSB.direction = direction;
                    SetCell(levelEditor.board, gridPosition, MSB);
                }
            }
            else
            {
                MSB.direction = direction;
                SetCell(levelEditor.board, gridPosition, MSB);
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

        protected override void SetCell(Board board, GridPosition gridPosition, IBubble bubble)
        {
            board.SetCell(gridPosition, bubble, bubble.layer);
        }
    }
}
