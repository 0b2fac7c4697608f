/*
 * Turns a plain ColoredBubble on the default layer into a FoodBubble. The new bubble keeps the
 * source's color and, when the source is randomizable, its randomization settings. An empty cell,
 * a non-colored bubble or any subclass of ColoredBubble is left untouched. The new bubble goes
 * through the inherited SetCell, which removes the source bubble from the board and destroys it.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class FoodBubblePaintable : BubblePaintable {
        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            var bubble = levelEditor.board.GetCell(gridPosition, BubbleLayer.Default);
            var coloredBubble = bubble as ColoredBubble;

            if (coloredBubble == null) {
                return;
            }

            // This compares exact types, so subclasses of ColoredBubble are rejected as well as
            // other bubble kinds.
            if (coloredBubble.GetType() != typeof(ColoredBubble)) {
                return;
            }

            var foodBubble = GetBubble(levelEditor) as FoodBubble;
            foodBubble.bubbleColorMask = coloredBubble.bubbleColorMask;
            foodBubble.isRandomizable = coloredBubble.isRandomizable;

            // The random settings are copied only for randomizable sources, and Normalize is
            // called only after all four are set.
            if (foodBubble.isRandomizable) {
                foodBubble.randomType = coloredBubble.randomType;
                foodBubble.colorRandomizer = coloredBubble.colorRandomizer;
                foodBubble.isRandomComplement = coloredBubble.isRandomComplement;
                foodBubble.randomComplementMethod = coloredBubble.randomComplementMethod;

                foodBubble.Normalize();
            }

            // Depending on the food bubble's type, SetCell either replaces its layer's occupant or
            // clears every layer; in either case the source bubble is destroyed.
            SetCell(levelEditor.board, gridPosition, foodBubble);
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
