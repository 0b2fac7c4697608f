/*
 * Puts a moving steel bubble with a direction on top of a cell whose default layer holds a plain
 * ColoredBubble. If the steel bubble's layer already holds a MovingSteelBubble, only its direction
 * is changed and the new instance is destroyed. Otherwise the new bubble is placed. The SetCell
 * override places the bubble without removing anything, so the colored bubble beneath stays.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class MovingSteelBubblePaintable : BubblePaintable {
        public MovingSteelBubble.Direction direction;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            IBubble bubble = levelEditor.board.GetCell(gridPosition, BubbleLayer.Default);

            // This compares exact types, so empty cells and subclasses of ColoredBubble are
            // skipped.
            if (bubble == null || bubble.GetType() != typeof(ColoredBubble)) {
                return;
            }

            // The instance is built before the check because its layer decides which cell slot to
            // inspect.
            var steelBubble = GetBubble(levelEditor) as MovingSteelBubble;

            var layerBubble = levelEditor.board.GetCell(gridPosition, steelBubble.layer);

            if (layerBubble is MovingSteelBubble) {
                var movingBubble = layerBubble as MovingSteelBubble;
                movingBubble.direction = direction;

                Destroy(steelBubble.gameObject);
            } else {
                steelBubble.direction = direction;
                SetCell(levelEditor.board, gridPosition, steelBubble);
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
        /// Unlike the base version, this neither destroys the current occupant of the layer nor
        /// clears other layers; it only assigns the bubble to its layer.
        /// </summary>
        protected override void SetCell(Board board, GridPosition gridPosition, IBubble bubble) {
            board.SetCell(gridPosition, bubble, bubble.layer);
        }
    }
}
