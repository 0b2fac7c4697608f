/*
 * Defines a coloured bubble whose Activate searches outward from itself through neighbours of the
 * same colour. If the group holds at least three bubbles, it schedules their pops with delays that
 * grow with search distance and gives them one shared sequential pop sound. Otherwise it plays a
 * miss sound. The search admits at most one MultiHitWildcardBubble. Such wildcards and
 * BlinkyBubbles count toward the group but are not scheduled here. The pop effect follows the
 * colour, or a special effect after PopBySuper(-3), the value PacPopFireballBubble passes.
 */
namespace QuameVio.Emoji
{
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	using QuameVio.BubbleShooter;

    public class PacColoredBubble : ColoredBubble
	{
        [SerializeField]
		private AudioClip temp_missSfx;
		[SerializeField]
		private ColorGameObjectPair[] m_colorBasedPopEffects;
		[SerializeField]
		private GameObject m_geneSuperPopEffect;
		private Dictionary<BubbleColorMask, ColorGameObjectPair> m_colorBasedPopEffectsDict;
		/// <summary>
		/// Reset in OnSpawn and set by PopBySuper with -3. PopAnimationSequence reads it to pick
		/// the effect.
		/// </summary>
		private bool m_hitByGeneSuper;
		
		/// <summary>
		/// Only ever set to true, so the sorting-layer change in the getter below happens once per
		/// instance.
		/// </summary>
		private bool sortingLevelSet = false;
        
        private bool m_pachinkoBubble = true;
        public override bool PopAfterDropConditionOverride
        {
            get 
            {
                // The first read moves the art to sortingLayerForPachinko. A SortingLayer
                // component takes precedence over a SetSortingLayer one.
                if (!sortingLevelSet)
                {
                    SetSortingLayer sortingLayerComponent = GetComponentInChildren<QuameVio.BubbleShooter.SetSortingLayer> ();
                    QuameVio.BubbleShooter.SortingLayer sortingLayer = GetComponentInChildren<QuameVio.BubbleShooter.SortingLayer>();
                    if (sortingLayer != null)
                    {
                        sortingLayer.sortingLayerName = sortingLayerForPachinko;
                    }
                    else if (sortingLayerComponent != null)
                    {
                        sortingLayerComponent.sortingLayer = sortingLayerForPachinko;
                    }
                    sortingLevelSet = true;
                }
                return m_pachinkoBubble;
            }
            set { m_pachinkoBubble = value; }
        }

        [SerializeField]
        private string sortingLayerForPachinko = "BubbleQueueBack";

		public override void OnSpawn ()
		{
            // Cleared before base.OnSpawn, and the drop override is forced back on after it, so a
            // pooled bubble never keeps the previous use's values.
            m_hitByGeneSuper = false;
			base.OnSpawn ();
            PopAfterDropConditionOverride = true;
        }

        public override void OnDespawn()
        {
            // Sets alpha back to 1 on the art's first SpriteRenderer before despawning, so the
            // next reuse starts opaque.
            ResetBubbleArtAlpha();
            base.OnDespawn();
        }

        private void ResetBubbleArtAlpha()
        {
            if (bubbleArt != null)
            {
                SpriteRenderer spriteRenderer = bubbleArt.GetComponentInChildren<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    Color color = spriteRenderer.color;
                    color.a = 1.0f;
                    spriteRenderer.color = color;
                }
            }
            else
            {
                QuameVioLogger.LogWarning(this + " has no bubble art!");
                return;
            }
        }

		/// <summary>
		/// Built once from the serialized pairs. Every colour this bubble can pop with needs an
		/// entry, or the lookup in PopAnimationSequence throws KeyNotFoundException.
		/// </summary>
		private Dictionary<BubbleColorMask, ColorGameObjectPair> colorBasedPopEffects 
		{
			get 
			{
				if (m_colorBasedPopEffectsDict == null)
				{
					m_colorBasedPopEffectsDict = new Dictionary<BubbleColorMask, ColorGameObjectPair> ();
					
					foreach (ColorGameObjectPair pair in m_colorBasedPopEffects)
					{
						m_colorBasedPopEffectsDict.Add (pair.color, pair);
					}
				}
				return m_colorBasedPopEffectsDict;
			}
		}
		
		protected override IEnumerator PopAnimationSequence ()
		{
			if (m_hitByGeneSuper)
			{
				popEffectPrefab = m_geneSuperPopEffect;
			} 
			else 
			{
				popEffectPrefab = colorBasedPopEffects [bubbleColorMask].gameObject;
			}
			yield return StartCoroutine (base.PopAnimationSequence ());
		}
		
		/// <summary>
		/// Performs a breadth-first search from firstBubble. It returns every reached bubble in
		/// visit order with its step count, starting with firstBubble at 0, and returns an empty
		/// list when firstBubble has no colour or is not poppable. visitBubbles mirrors visitQueue
		/// and is trimmed in step with it, so Contains can tell which bubbles are already queued.
		/// </summary>
		private List<BubbleDistance> GetConnectedBubblesWithSameColor (IBubble firstBubble) 
		{
			List<BubbleDistance> bubbles = new List<BubbleDistance> ();
			
			HashSet<IBubble> visitedBubbles = new HashSet<IBubble> ();
			List<BubbleDistance> visitQueue = new List<BubbleDistance> ();
			List<IBubble> visitBubbles = new List<IBubble>();
			
			if (!firstBubble.bubbleColorMask.HasColor())
			{
				return bubbles;
			}
			
			if (!firstBubble.isPoppable)
			{
				return bubbles;
			}
			
			visitQueue.Add (new BubbleDistance (firstBubble, 0));
			visitBubbles.Add(firstBubble);

			GridPosition[] neighborIndices = new[]
			{
				new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition()
			};
			
			bool canAddGeneSuper = true;
			
			while (visitQueue.Count > 0) 
			{
				BubbleDistance entry = visitQueue [0];
				bubbles.Add (entry);
				visitedBubbles.Add(entry.bubble);
				
				// The start bubble itself can use up the single wildcard slot.
				if (entry.bubble as MultiHitWildcardBubble != null)
				{
					canAddGeneSuper = false;
				}
				
				visitQueue.RemoveAt (0);
				visitBubbles.RemoveAt (0);
				
				board.GetNeighborIndices (entry.bubble.col, entry.bubble.row, neighborIndices);
				
				foreach (GridPosition neighborPosition in neighborIndices)
				{
					if (!board.IsValidGridPosition(neighborPosition))
					{
						continue;
					}
					List<IBubble> list = board.GetCells (neighborPosition.col, neighborPosition.row);
					
					if (list.Count > 0)
					{
						// Only the first bubble listed in a cell is considered.
						IBubble bubble = list[0];
						if (bubble == null)
						{
							continue;
						}
						//check poppable (normal bubble should not be able to pop wildcards)
						if (!bubble.isPoppable)
						{
							continue;
						}
						if(visitedBubbles.Contains(bubble) || visitBubbles.Contains(bubble))
						{
							// found in visited bubbles or visit bubbles
							continue;
						}
						if(bubble.isScheduledToPop)
						{
							continue;
						}
						//check if its same color
						if (!bubble.bubbleColorMask.IsColor (entry.bubble.bubbleColorMask))
						{
							continue;
						}

						// The first wildcard reached is queued; any later one is skipped.
						if (bubble as MultiHitWildcardBubble != null)
						{
							if (!canAddGeneSuper)
							{
								continue;
							}

							canAddGeneSuper = false;
						}

						visitQueue.Add (new BubbleDistance (bubble, entry.distance+1));
						visitBubbles.Add(bubble);
					}
				}
			}
			
			return bubbles;
		}

		public override void Activate ()
		{
			if (m_popSFX != null)
			{
				// One SequencialAudio is created per activation and handed to every coloured
				// bubble in the group, so their pop sounds play as one sequence.
				currentPopSFX = new SequencialAudio (m_popSFX.set);
			}
            List<BubbleDistance> bubbles = GetConnectedBubblesWithSameColor (this);
			// The count includes this bubble and any wildcard or BlinkyBubble in the group, even
			// though those are not scheduled below.
			if (bubbles.Count >= 3) 
			{
				float timeInterval = 0.0f;
				float timeIntervalAcceleration = 0.18f;
				foreach (BubbleDistance b in bubbles)
				{
					List<IBubble> visualBubbles = board.GetCells (b.bubble.col, b.bubble.row);
					foreach (IBubble vb in visualBubbles)
					{
						if (vb as ColoredBubbleBase != null)
						{
							(vb as ColoredBubbleBase).currentPopSFX = currentPopSFX;
						}
                        if(vb as BlinkyBubble == null && vb as MultiHitWildcardBubble == null)
                        {
                            // timeInterval stays 0, so the start bubble pops at once and the
                            // others wait GetTimeInterval(distance, 0.18). Distance 2 gives 0.18 +
                            // 0.1584 = 0.3384 s.
                            float delay = timeInterval;
                            if (b.distance > 0)
                            {
                                delay = GetTimeInterval(b.distance, timeIntervalAcceleration) + timeInterval;
                            }
                            vb.SchedulePop (delay, false);
                        }
					}
				}
				
			}
			else if (temp_missSfx != null)
			{
				AudioManager.instance.PlaySoundEffect (temp_missSfx);
			}
			RaiseActivateEvent ();
		}

		/// <summary>
		/// Sums one interval per step. Each step's interval shrinks by 12% of the first one and
		/// never drops below that 12%. With 0.18 the steps are 0.18, 0.1584, 0.1368 and so on, down
		/// to a floor of 0.0216. Distance 3 gives 0.4752. A distance of 0 or less gives 0.
		/// </summary>
		private float GetTimeInterval (int distance, float interval)
		{
			float value = 0.0f;
			if (distance > 0)
			{
                float timeInterval = interval;
                float timeIntervalAcceleration = timeInterval * 0.12f;

                for (int i = 0; i < distance; i++)
				{
                    value += timeInterval;
                    timeInterval -= timeIntervalAcceleration;
                    if(timeInterval < timeIntervalAcceleration)
                    {
                        timeInterval = timeIntervalAcceleration;
                    }
				}
			}
			return value;
		}

		public override void Launch ()
		{
			// Only clears the score. A zero popScore is what MultiHitWildcardBubble checks to
			// ignore this bubble's pops.
			popScore = 0;
		}

		public void SetPopScore (int score)
		{
			popScore = score;
		}

		public GameObject GetPopEffect ()
		{
			// Returns whichever prefab PopAnimationSequence assigned last.
			return popEffectPrefab;
		}

		public override void PopBySuper (int whichSuper, bool isMagicBubbleTrigger)
        {
			if (whichSuper == -3)
			{
				m_hitByGeneSuper = true;
			}
			base.PopBySuper (whichSuper, isMagicBubbleTrigger);
		}
    }
}
