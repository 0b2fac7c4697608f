/*
 * Turns the colored bubble on a cell's default layer into an IngredientBubble of ingredientType.
 * Color and randomizable state are copied from the current bubble. Random settings are copied too,
 * and Normalize is called, only when the bubble is randomizable. A bubble that is already an
 * IngredientBubble is edited in place. Any other accepted bubble is replaced by a new instance
 * placed through SetCell.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
    public class IngredientBubblePaintable : BubblePaintable {
        public BoardTypes.IngredientType ingredientType;

        public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition) {
            var bubble = levelEditor.board.GetCell(gridPosition, BubbleLayer.Default);
            var coloredBubble = bubble as ColoredBubble;

            if (coloredBubble == null) {
                return;
            }

            // Only type 1 and this paintable's own bubbleType are accepted. For example, a
            // paintable with bubbleType 5 works on cells of type 1 or 5 and ignores type 3.
            if (coloredBubble.bubbleType != 1 && coloredBubble.bubbleType != bubbleType) {
                return;
            }

            bool setForOverride = false;

            // When the cell already holds an IngredientBubble, ingredientBubble and coloredBubble
            // are the same object. The copies below then assign each value to itself, so only
            // ingredientType changes.
            var ingredientBubble = coloredBubble as IngredientBubble;
            if (ingredientBubble == null) {
                setForOverride = true;

                ingredientBubble = GetBubble(levelEditor) as IngredientBubble;
            }

            ingredientBubble.bubbleColorMask = coloredBubble.bubbleColorMask;
            ingredientBubble.isRandomizable = coloredBubble.isRandomizable;
            ingredientBubble.ingredientType = ingredientType;

            if (ingredientBubble.isRandomizable) {
                ingredientBubble.randomType = coloredBubble.randomType;
                ingredientBubble.colorRandomizer = coloredBubble.colorRandomizer;
                ingredientBubble.isRandomComplement = coloredBubble.isRandomComplement;
                ingredientBubble.randomComplementMethod = coloredBubble.randomComplementMethod;

                ingredientBubble.Normalize();
            }

            // Only a newly built bubble needs placing; an edited one is already on the board.
            if (setForOverride) {
                SetCell(levelEditor.board, gridPosition, ingredientBubble);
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
