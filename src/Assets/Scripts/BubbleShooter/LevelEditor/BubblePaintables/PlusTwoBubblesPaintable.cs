/*
 * Inserts two rows at the hovered row. A preview bar shows the place, half a row spacing above
 * that row's position, and is hidden for rows past the end of the board.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class PlusTwoBubblesPaintable : BasePaintable {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            // Rows at or past rowCount are ignored. For example, with 8 rows, row 8 does nothing.
            if (gridPosition.row >= levelEditor.board.rowCount) {
                return;
            }

            int count = 2;
            levelEditor.board.InsertRows(gridPosition.row, count);
        }

        public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition) {
            if (gridPosition.row >= levelEditor.board.rowCount) {
                preview.SetActive(false);

                return;
            }

            preview.SetActive(true);

            Board board = levelEditor.board;

            float xPos = board.bubbleContainer.position.x + (board.cellRadius * 2 * board.colCount / 2);
            // Here the offset is half a row spacing upward, where the row-removal tool uses half a
            // spacing downward.
            float yPos = board.bubbleContainer.position.y + board.GetPositionOnBoard(gridPosition).y + board.verticalDistanceBetweenBubbles / 2;

            preview.transform.position = new Vector3(xPos, yPos, 0);
        }

        public override void OnHoverExit(LevelEditor levelEditor) {
            base.OnHoverExit(levelEditor);
            preview.SetActive(false);
        }
    }
}
