/*
 * Bubble art that changes a child sprite to match an ingredient type. The sprite is looked up in a
 * table built on first use from the serialized type-sprite pairs.
 */
using System.Collections.Generic;
using UnityEngine;

using QuameVio.BubbleShooter.BoardTypes;

namespace QuameVio.BubbleShooter
{
    public class IngredientBubbleArt : BubbleArtPoolable
    {
        [System.Serializable]
        public struct IngredientSpritePair
        {
            public IngredientType ingredientType;
            public Sprite sprite;
        }

        public SpriteRenderer ingredientSprite;
        public IngredientSpritePair[] ingredientSpritePairs;

        private Dictionary<IngredientType, Sprite> m_ingredientSpriteTable;
        /// <summary>
        /// Built once and cached, so later edits to the array are not picked up. If the pairs
        /// repeat a type, Add throws.
        /// </summary>
        private Dictionary<IngredientType, Sprite> ingredientSpriteTable
        {
            get
            {
                if (m_ingredientSpriteTable == null)
                {
                    m_ingredientSpriteTable = new Dictionary<IngredientType, Sprite>();
                    foreach (IngredientSpritePair spritePair in ingredientSpritePairs)
                    {
                        m_ingredientSpriteTable.Add(spritePair.ingredientType, spritePair.sprite);
                    }
                }
                return m_ingredientSpriteTable;
            }
        }

        public void SetIngredient(IngredientType ingredientType)
        {
            // Throws KeyNotFoundException for a type with no pair.
            ingredientSprite.sprite = ingredientSpriteTable[ingredientType];
        }
    }
}
