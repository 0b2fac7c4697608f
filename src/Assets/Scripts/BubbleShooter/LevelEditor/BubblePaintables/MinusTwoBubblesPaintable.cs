/*
 * Deletes two rows starting at the hovered row and destroys every bubble those rows drop. While
 * hovering, a preview bar shows where the rows will go, or is hidden when the row is out of range.
 * The same range check guards both the click and the preview, so the preview only shows where a
 * click would act.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class MinusTwoBubblesPaintable : BasePaintable {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            int count = 2;

            // With rowCount 10, rows 0 to 8 are accepted and row 9 is rejected, because it would
            // leave only one row to remove. A board of 2 or fewer rows is never shrunk, so at
            // least one row remains.
            if (gridPosition.row > levelEditor.board.rowCount - count || gridPosition.row < 0 || levelEditor.board.rowCount <= count) {
                return;
            }

            // The handler is attached only for this RemoveRows call, so bubbles removed by other
            // operations are not destroyed by this tool.
            levelEditor.board.BubbleRemovedEvent += OnBubbleRemoved;
            levelEditor.board.RemoveRows(gridPosition.row, count);
            levelEditor.board.BubbleRemovedEvent -= OnBubbleRemoved;
        }

        void OnBubbleRemoved(IBubble bubble) {
            Destroy(bubble.gameObject);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition) {
            int count = 2;

            if (gridPosition.row > levelEditor.board.rowCount - count || gridPosition.row < 0 || levelEditor.board.rowCount <= count) {
                preview.SetActive(false);

                return;
            }

            preview.SetActive(true);
            Board board = levelEditor.board;

            // cellRadius * 2 * colCount / 2 is half the board width, which centers the bar
            // horizontally. The y is the row's position shifted down by half the row spacing.
            float xPos = board.bubbleContainer.position.x + (board.cellRadius * 2 * board.colCount / 2);
            float yPos = board.bubbleContainer.position.y + board.GetPositionOnBoard(gridPosition).y - board.verticalDistanceBetweenBubbles / 2;

            preview.transform.position = new Vector3(xPos, yPos, 0);
        }

        public override void OnHoverExit(LevelEditor levelEditor) {
            base.OnHoverExit(levelEditor);
            preview.SetActive(false);
        }
    }
}
