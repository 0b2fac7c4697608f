/*
 * A colored layer bubble that also carries an ingredient type and shows it through an
 * IngredientBubbleArt component on its art object. Level data sets the type under the key
 * "ingredientType". The art is refreshed whenever the type changes or new art is set.
 */
using System.Collections.Generic;
using UnityEngine;

using QuameVio.BubbleShooter.BoardTypes;

namespace QuameVio.BubbleShooter
{
    public class IngredientBubble : ColoredBubble
    {
#region Fields
        private IngredientType m_ingredientType;
        public GameObject artPrefab;
        private IngredientBubbleArt art;
#endregion

#region Accessors

        public IngredientType ingredientType
        {
            get
            {
                return m_ingredientType;
            }
            // The art is updated only when the value really changes and art already exists. SetArt
            // covers a type that was assigned before any art was created.
            set
            {
                IngredientType pre = m_ingredientType;
                m_ingredientType = value;
                if (pre != m_ingredientType && art)
                {
                    art.SetIngredient(ingredientType);
                }
            }
        }

        public override bool isLayer
        {
            get
            {
                return true;
            }
        }

#endregion

#region GameDataBase Overrides

        protected override Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            Dictionary<string, string> kvAndPmapping = base.KeyAndPropertyNameMapping();
            kvAndPmapping.Add("ingredientType", PropertyHelper<IngredientBubble>.GetProperty(x => x.ingredientType).Name);
            return kvAndPmapping;
        }
        #endregion

#region Bubble Overrides

        protected override void SetArt(GameObject artPrefab, Transform artPlacement)
        {
            base.SetArt(artPrefab, artPlacement);
            if (bubbleArt != null)
            {
                // Expects the art prefab to carry IngredientBubbleArt; if the component is
                // missing, the next call throws.
                art = bubbleArt.GetComponent<IngredientBubbleArt>();
                art.SetIngredient(ingredientType);
            }
        }
        #endregion

    }

}
