/*
 * Paints a color onto a cell. An empty cell gets a new bubble with that color. Otherwise each
 * bubble at the position is visited. A ColoredBubble with isLayer set is recolored in place. Any
 * other bubble causes a new colored bubble to be built, colored and placed through SetCell, which
 * also removes the bubbles it displaces.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class ColoredBubblePaintable : BubblePaintable {
        public BubbleColorMask color;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            var cells = levelEditor.board.GetCells(gridPosition);

            if (cells == null || cells.Count == 0) {
                var bubble = GetBubble(levelEditor);
                bubble.bubbleColorMask = color;

                SetCell(levelEditor.board, gridPosition, bubble);
            } else {
                foreach (var bubble in cells) {
                    var canUseBubble = true;

                    var coloredBubble = bubble as ColoredBubble;
                    // Bubbles that are not colored layer bubbles are not edited; a replacement is
                    // built instead, and canUseBubble records that it still has to be placed.
                    if (coloredBubble == null || !coloredBubble.isLayer) {
                        canUseBubble = false;
                        coloredBubble = GetBubble(levelEditor) as ColoredBubble;
                    }

                    coloredBubble.bubbleColorMask = color;
                    // In this branch every painted bubble, whether reused or new, has
                    // isRandomizable cleared. Bubbles placed in the empty-cell branch keep their
                    // prefab value.
                    coloredBubble.isRandomizable = false;

                    if (!canUseBubble) {
                        SetCell(levelEditor.board, gridPosition, coloredBubble);
                    }
                }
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
    }
}
