using UnityEngine;
using System;

namespace QuameVio.BubbleShooter
{
	public class PlusBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
	{
		[SerializeField] private GameObject artPrefab;
		
		[SerializeField] 
		private GameObject m_plusEffectTrail;
		
		private bool m_showPlusEffect = true;
		
		
		
		
		private int bubblesToAdd = 3;
		private GridPosition[] neighborIndices = new GridPosition[] {
			new GridPosition(),
			new GridPosition(),
			new GridPosition(),
			new GridPosition(),
			new GridPosition(),
			new GridPosition()
		};

		public override void OnSpawn ()
		{
			SetArt (artPrefab, artPlacement);

			// The plus bubble has no colour.
			bubbleColorMask = BubbleColorMask.none;
			base.OnSpawn ();
		}

		/// <summary>
		/// Pops the bubble.
		/// </summary>
		/// <param name="whichSuper">Which super.</param>
		/// <param name="isMagicBubbleTrigger">Determines whether to trigger the bubble while the plus flag is true. 
		/// The plus logic originally calls for triggering only when something else clears around the plus - specifically a magic block, but
		/// the other supers do the same thing to their protector bubbles. If you use this function and are not sure how if the source
		/// requires that the bubble have the plus behavior, use this parameter.</param>
		public override void PopBySuper (int whichSuper, bool isMagicBubbleTrigger)
		{
			if (isPopped || isDropped) 
				return;

            bool shouldPop = false;
            
            // Detect if the nominal plus flag is being overridden.
            if (isMagicBubbleTrigger)
            {
                shouldPop = true;
            }

            // A magic trigger or supers 3 and 4 give a full pop with extra bubbles. Any other
            // super pops it with no trail and no award.
            switch (whichSuper)
            {
                case 3:
                case 4:
	                shouldPop = true;
	                break;
            }

            // Do overridden behavior.
            if (shouldPop)
            {
                Pop();
            }
            else
            {
                ShowPlusEffect = false;
                // No trail, no bubbles awarded, just pop.
                base.Pop();
            }
		}

		/// <summary>
		/// Pop this instance.
		/// </summary>
		public override void Pop ()
		{
			// Can't pop more than once.
			if (isPopped || isDropped)
				return;

			// m_showPlusEffect is not reset on spawn, so a full pop restores it here after an
			// earlier PopBySuper cleared it.
			ShowPlusEffect = true;
			// Award 3 extra bubbles in the queue.
			AwardExtraBubbles ();

			// Default behavior.
			base.Pop ();
		}

		public GameObject GetTrailEffect()
		{
			// Callers get null whenever the trail is off.
			if (ShowPlusEffect)
			{
				if (m_plusEffectTrail != null)
				{
					return m_plusEffectTrail;
				}
				else
				{
					Debug.LogError("Trail effect for Plus bubble not found");
					return null;
				}
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Adds a few extra bubbles and rearranges them, if needed. Intended for Plus Bubble only.
		/// </summary>
		private void AwardExtraBubbles ()
		{
			// Give user a few extra bubbles. This actually affects the queue of bubbles.
			BubbleQueue queue = UnityEngine.Object.FindObjectOfType<BubbleQueue> ();
			
			// With an empty queue, adding 3 to the count is not enough. Bubbles are generated
			// until two exist, or fewer if the count is lower, and then repositioned.
			if (queue.bubbleCount < 1)
			{
				// Add the extra bubble counts.
				queue.bubbleCount += bubblesToAdd;

				while (queue.bubbles.Length < 2 && queue.bubbles.Length < queue.bubbleCount)
				{
					queue.GenerateNextBubble(false);
				}
				
				queue.Reposition ();

				// Don't shuffle the queue, even though if this was the first bubble on the first level, it would be.
				// This is not sensitive gameplay.
			}
			else
			{
				// Just award my extra bubbles.
				queue.bubbleCount += bubblesToAdd;
			}
		}
		
		// Does pop if bubble is neighbor of self.
		public virtual void OnBubbleTouchBeforeActivation (IBubble bubble)
		{
			if (!isPoppable) return;

			bool neighbor = false;
			
			// The six-entry buffer is reused on every touch instead of being allocated.
			board.GetNeighborIndices (col, row, neighborIndices);
			
			foreach (GridPosition neighborIndex in neighborIndices)
			{
				if (bubble.col == neighborIndex.col &&
				    bubble.row == neighborIndex.row)
				{
					neighbor = true;
				}
			}
			
			if (neighbor)
			{
				// Only a touch from one of the six neighbours pops it.
				SchedulePop (0f, true);
			}
		}
		
		private bool ShowPlusEffect
		{
			get
			{
				return m_showPlusEffect;
			}
			set
			{
				m_showPlusEffect = value;
			}
		}
	}
}
