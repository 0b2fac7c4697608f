/*
 * Places a bubble of type bubbleType on a board cell. OnClick always builds a new bubble first
 * through GetBubble. If that layer of the cell already holds the same type, the new bubble is
 * destroyed and the board is unchanged. Otherwise SetCell clears space and places it. Type 1
 * displaces only the occupant of its own layer; any other type clears every layer at the position.
 * Subclasses reuse GetBubble and SetCell to build and place their own bubble kinds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter.LevelEditor {
    [SelectionBase]
    public class BubblePaintable : BasePaintable {
        public int bubbleType = 0;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            IBubble bubble = GetBubble(levelEditor);

            IBubble cell = levelEditor.board.GetCell(gridPosition, bubble.layer);

            // Painting the same type again is a no-op: the fresh instance exists only to read its
            // layer and type, so it must be destroyed here.
            if (cell != null && cell.bubbleType == bubble.bubbleType) {
                Destroy(bubble.gameObject);
            } else {
                SetCell(levelEditor.board, gridPosition, bubble);
            }
        }

        public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition) {
            base.OnHoverEnter(levelEditor, gridPosition);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition) {

        }

        public override void OnHoverExit(LevelEditor levelEditor) {
            base.OnHoverExit(levelEditor);
        }

        /// <summary>
        /// Occupants are taken off the board before their GameObjects are destroyed. For example,
        /// type 1 over a cell holding a default-layer bubble and a bubble on another layer replaces
        /// only the occupant of its own layer.
        /// </summary>
        protected virtual void SetCell(Board board, GridPosition gridPosition, IBubble bubble) {
            if (bubble.bubbleType == 1) {
                IBubble oldCell = board.GetCell(gridPosition, bubble.layer);

                if (oldCell != null) {
                    board.RemoveCell(gridPosition, bubble.layer);
                    Destroy(oldCell.gameObject);
                }

                board.SetCell(gridPosition, bubble, bubble.layer);
            } else {
                // The list is read before RemoveCells so the removed bubbles can still be reached
                // and destroyed afterwards.
                List<IBubble> cells = board.GetCells(gridPosition);
                board.RemoveCells(gridPosition);

                foreach (IBubble cell in cells) {
                    Destroy(cell.gameObject);
                }

                board.SetCell(gridPosition, bubble, bubble.layer);
            }
        }

        /// <summary>
        /// Looks up the prefab by bubbleType, instantiates it, and sets board and type on the new
        /// component. The caller owns the result and must either place it on the board or destroy
        /// it.
        /// </summary>
        protected virtual IBubble GetBubble(LevelEditor levelEditor) {
            GameObject bubbleGameObject = levelEditor.bubbleDatabase.GetBubblePrefab(bubbleType);
            IBubble bubble = (Instantiate(bubbleGameObject) as GameObject).GetComponent<IBubble>();

            bubble.board = levelEditor.board;
            bubble.bubbleType = bubbleType;

            return bubble;
        }
    }
}
