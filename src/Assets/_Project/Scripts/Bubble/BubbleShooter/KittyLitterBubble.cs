/*
 * Colored bubble that spawns hidden and colorless, and the first time a single-colored neighbor
 * pops, takes that neighbor's color, parents a pooled pop effect to itself and plays an optional
 * sound. Throws store the board's live-bubble count in static fields that every instance shares. A
 * reveal is refused while the live count still equals that stored count. OnSpawn clears the color
 * and the revealed flag, so each spawned instance starts hidden.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class KittyLitterBubble : ColoredBubble, IHandleBubblePop, IHandleBubbleThrown
	{	
		public bool isRevealed
		{
			get;
			private set;
		}

		public ParticleEffectPoolable transformPaticleEffectPrefab;
		public AudioClip transformSfx;

		/// <summary>
		/// Live-bubble count taken at the last throw; null until an instance has handled a throw.
		/// </summary>
		private static int? bubbleCountAtTurnStart;
		private static int turnCounter;
		private static int lastBubbleCountUpdate;

	    /// <summary>
	    /// Reused six-slot buffer that GetNeighborIndices overwrites on each pop.
	    /// </summary>
	    private GridPosition[] neighborIndices = new GridPosition[]{new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition()};

	    public virtual void OnBubblePopped(IBubble bubble)
	    {
		    if (bubble == this) return;
			if (!isPoppable) return;

	        board.GetNeighborIndices(col, row, neighborIndices);
	        foreach (GridPosition neighborIndex in neighborIndices)
	        {
	            // A pop counts only when the popped bubble sits at one of the neighbor positions;
	            // the loop stops at the first match.
	            if (bubble.col != neighborIndex.col || bubble.row != neighborIndex.row) continue;

				OnAdjacentBubblePopped(bubble);
				break;
	        }
	    }

	    public virtual void OnBubblePopEnded(IBubble bubble) {}

	    protected virtual void OnAdjacentBubblePopped(IBubble bubble)
	    {
		    if (isRevealed) return;
		    if (bubble.bubbleColorMask.HasMultipleColors() || !bubble.bubbleColorMask.HasColor()) return;

		    int bubbleCountNow = GetBubbleCountOnBoard();
		    // Example: 40 live bubbles at the throw and 40 now means nothing has left the board,
		    // so the bubble stays hidden; 38 now lets it reveal.
		    if (bubbleCountAtTurnStart != null && bubbleCountAtTurnStart.Value == bubbleCountNow) return;

		    bubbleColorMask = bubble.bubbleColorMask;
		    isRevealed = true;

		    GameObject effectParticle = PoolManager.GetInstance(popEffectPrefab);
		    effectParticle.transform.parent = gameObject.transform;
		    effectParticle.transform.localPosition = Vector3.zero;
		    effectParticle.transform.localScale = Vector3.one;
		    effectParticle.transform.localRotation = Quaternion.identity;

		    if (transformSfx != null)
		    {
			    AudioManager.instance.PlaySoundEffect(transformSfx);
		    }
	    }

	    public void OnBubbleThrown(IBubble ignore)
	    {
		    turnCounter++;
		    // lastBubbleCountUpdate still holds the counter's value from before this call's
		    // increment, so the condition holds and the count is taken again on every call.
		    if (bubbleCountAtTurnStart == null || lastBubbleCountUpdate != turnCounter)
		    {
			    int count = 0;
			    foreach (IBubble bubble in board.cells)
			    {
				    if (bubble.isPopped || bubble.isScheduledToPop) continue;
				    count++;
			    }
			    bubbleCountAtTurnStart = count;
			    lastBubbleCountUpdate = turnCounter;
		    }
	    }

	    private int GetBubbleCountOnBoard()
	    {
		    int count = 0;
		    foreach (IBubble bubble in board.cells)
		    {
			    if (bubble.isPopped || bubble.isScheduledToPop) continue;
			    count++;
		    }
		    return count;
	    }

		public override void OnSpawn()
		{
			bubbleColorMask = BubbleColorMask.none;
			isRevealed = false;
			base.OnSpawn();
		}
	}
}
