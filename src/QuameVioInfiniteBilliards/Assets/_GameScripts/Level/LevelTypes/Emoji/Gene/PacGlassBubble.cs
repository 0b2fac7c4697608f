/*
 * Defines a KittyLitterBubble variant. After the base reaction to an adjacent pop, it refreshes
 * its colour-blind art and pops every GlitchBubble in the six cells around it.
 * SetBubbleArtForColorBlindMode swaps in the art for the current colour mask and carries the old
 * renderer's layer, sorting and colour over to the new art.
 */
namespace QuameVio.Emoji
{
	using System.Collections.Generic;

	using UnityEngine;

	using QuameVio.BubbleShooter;
	using System;
	public class PacGlassBubble : KittyLitterBubble
	{

        protected override void OnAdjacentBubblePopped(IBubble bubble)
        {
            base.OnAdjacentBubblePopped(bubble);

            // The art refresh runs after base.OnAdjacentBubblePopped, so it reflects any colour
            // change the base made.
            SetBubbleArtForColorBlindMode();
            GridPosition[] neighborIndices = new[]
            { 
                new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition()
            };
            board.GetNeighborIndices(col, row, neighborIndices);

            // Every entry in each neighbouring cell is checked, not just the top one; null or
            // empty cells are skipped.
            for (int i = 0; i < neighborIndices.Length; i++)
            {
                List<IBubble> cell = board.GetCells(neighborIndices[i]);
                if (cell != null && cell.Count > 0)
                {
                    for (int j = 0; j < cell.Count; j++)
                    {
                        if (cell[j] is GlitchBubble)
                        {
                            cell[j].Pop();
                        }
                    }
                }
            }
        }

        public override void SetBubbleArtForColorBlindMode()
        {
            // -1, an empty name and a zero-alpha colour mark values that were not captured. Only
            // captured values are copied onto the new art.
            if (artPrefabs.ContainsKey(bubbleColorMask))
            {
                // Save current rendering properties to avoid reported bugs
                int previousLayer = -1;
                int previousSortingLayerId = -1;
                int previousSortingOrder = -1;
                Color previousColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                string previousSortingLayerName = String.Empty;

                if (bubbleArt != null)
                {
                    previousLayer = bubbleArt.layer;
                    SpriteRenderer previousSpriteRenderer = bubbleArt.GetComponentInChildren<SpriteRenderer>();

                    if (previousSpriteRenderer != null)
                    {
                        previousSortingLayerId = previousSpriteRenderer.sortingLayerID;
                        previousSortingOrder = previousSpriteRenderer.sortingOrder; ;
                        previousSortingLayerName = previousSpriteRenderer.sortingLayerName;
                        previousColor = previousSpriteRenderer.color;
                    }
                }
                
                // SetArt replaces bubbleArt, so the old renderer's values have to be read before
                // this call.
                SetArt(artPrefabs[bubbleColorMask].gameObject, artPlacement);

                // Restore previous rendering properties
                bubbleArt.layer = previousLayer;
                SpriteRenderer currentSpriteRenderer = bubbleArt.GetComponentInChildren<SpriteRenderer>();

                if (currentSpriteRenderer != null)
                {
                    if (previousSortingLayerId != -1)
                    {
                        currentSpriteRenderer.sortingLayerID = previousSortingLayerId;
                    }

                    if (previousSortingOrder != -1)
                    {
                        currentSpriteRenderer.sortingOrder = previousSortingOrder;
                    }

                    if (!String.IsNullOrEmpty(previousSortingLayerName))
                    {
                        currentSpriteRenderer.sortingLayerName = previousSortingLayerName;
                    }

                    if (previousColor.a != 0)
                    {
                        currentSpriteRenderer.color = previousColor;
                    }

                    // Hack: sometimes the renderer gets disabled when switching to color blind mode
                    currentSpriteRenderer.enabled = true;
                }
            }
            else if (bubbleColorMask != BubbleColorMask.none)
            {
                QuameVioLogger.LogWarning("Found unsupported color for color blind mode - " + bubbleColorMask);
                SetArt(null, null);
            }
        }
    }
}
