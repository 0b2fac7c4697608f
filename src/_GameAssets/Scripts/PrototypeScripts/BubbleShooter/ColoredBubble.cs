/*
 * A colored bubble that picks its art prefab from its color, using a table built on first use from
 * the serialized color-placement pairs. Setting the color swaps the art when the color changes or
 * when there is no art yet. The swap carries over the old art's object layer, sorting layer,
 * sorting order and color. Normalize shows a separate placeholder prefab for randomizable bubbles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using QuameVio.Basics;
// using QuameVio.Templates;
using QuameVio.BubbleShooter.BoardTypes;

namespace QuameVio.BubbleShooter
{
    public class ColoredBubble : ColoredBubbleBase
    {
#region Fields

        [SerializeField] private ColorGameObjectPlacement[] artPrefabPairs;
        private Dictionary<BubbleColorMask, ColorGameObjectPlacement> m_artPrefabs;

        [SerializeField] private GameObject randomBubbleArtPrefab;

        #endregion


        #region Accessors

        /// <summary>
        /// Built once on first read and cached; if the pairs repeat a color, Add throws.
        /// </summary>
        protected Dictionary<BubbleColorMask, ColorGameObjectPlacement> artPrefabs
        {
            get
            {
                if (m_artPrefabs == null)
                {
                    m_artPrefabs = new Dictionary<BubbleColorMask, ColorGameObjectPlacement>();
                    foreach (var pair in artPrefabPairs)
                    {
                        m_artPrefabs.Add(pair.color, pair);
                    }
                }
                return m_artPrefabs;
            }
        }

        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return base.bubbleColorMask;
            }
            set
            {
                BubbleColorMask pre = base.bubbleColorMask;
                base.bubbleColorMask = value;
                // The art is rebuilt when the color changes, and also on any set while no art
                // exists, so the first color assigned after spawn creates the art.
                if (bubbleArt == null || pre != bubbleColorMask)
                {
                    SetBubbleArtForColorBlindMode();
                }
            }
        }

        #endregion

        #region ColoredBubbleBase Overrides

        public override void Normalize()
        {
            base.Normalize();

            if (!isRandomizable)
            {
                return;
            }

            // Reached only for randomizable bubbles, after the base has cleared the color, so the
            // placeholder replaces the colored art.
            SetArt(randomBubbleArtPrefab, artPlacement);
        }

        #endregion

        #region Public Methods

        public virtual void SetBubbleArtForColorBlindMode()
        {
            if (artPrefabs.ContainsKey(bubbleColorMask))
            {
                // Reference old Layer and order
                int oldLayer = -1;
                // A value of -1, an empty name or a fully transparent color marks a value that was
                // not captured, so the copy-back below keeps the new prefab's own setting.
                int oldSortingLayerID = -1;
                int oldSortingOrder = -1;
                Color oldColor = new Color(0, 0, 0, 0);
                string oldSortingLayerName = string.Empty;
                if (bubbleArt != null)
                {
                    oldLayer = bubbleArt.layer;
                    SpriteRenderer oldSpriteRenderer = bubbleArt.GetComponentInChildren<SpriteRenderer>();
                    if (oldSpriteRenderer != null)
                    {
                        oldSortingLayerID = oldSpriteRenderer.sortingLayerID;
                        oldSortingOrder = oldSpriteRenderer.sortingOrder;
                        oldSortingLayerName = oldSpriteRenderer.sortingLayerName;
                        oldColor = oldSpriteRenderer.color;
                    }
                }

                SetArt(artPrefabs[bubbleColorMask].gameObject, artPlacement);

                if (oldLayer != -1)
                {
                    bubbleArt.layer = oldLayer;
                }

                SpriteRenderer spriteRenderer = bubbleArt.GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    if (oldSortingLayerID != -1)
                    {
                        spriteRenderer.sortingLayerID = oldSortingLayerID;
                    }
                    if (oldSortingOrder != -1)
                    {
                        spriteRenderer.sortingOrder = oldSortingOrder;
                    }
                    if (!string.IsNullOrEmpty(oldSortingLayerName))
                    {
                        spriteRenderer.sortingLayerName = oldSortingLayerName;
                    }
                    // An alpha of 0 counts as not captured, so a fully transparent old color is
                    // not carried over.
                    if (oldColor.a != 0)
                    {
                        spriteRenderer.color = oldColor;
                    }

                    // Turns the renderer on, whatever state the new prefab was in.
                    spriteRenderer.enabled = true;
                }

            }
            else if (bubbleColorMask != 0)
            {
                // A color with no art logs a warning and clears the art. Color 0 reaches neither
                // branch and keeps the current art.
                Debug.LogWarning("Found unsupported color for color blind mode - " + bubbleColorMask);
                SetArt(null, null);
            }
        }

        #endregion
    }

}
