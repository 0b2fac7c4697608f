/*
 * Bubble that activates when touched, if poppable, and pops the bubbles around it. Each of its six
 * neighbors is checked. A colored neighbor starts a breadth-first search for its same-colored
 * cluster, whose members pop with a delay of 0.1 s per step from that neighbor. An uncolored but
 * poppable neighbor pops at once. The rainbow then schedules its own pop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class RainbowBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
	{
		[SerializeField]
		private GameObject artPrefab;

		public override BubbleColorMask bubbleColorMask {
			get {
				return m_bubbleColorMask;
			}
		}

	    public override void Activate()
	    {
		    VectorHex[] neighbors = new VectorHex[]{new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex()};
		    VectorHex position = VectorHex.FromColumnRowCoordinates(col, row);
		    VectorHex.GetNeighborsNonAlloc(position, neighbors);
		    foreach (VectorHex neighborPosition in neighbors)
		    {
			    if (!board.IsValidGridPosition(neighborPosition)) continue;

				IBubble neighborBubble = board.GetCell(neighborPosition.col, neighborPosition.row);
				if (neighborBubble == null) continue;
				if (neighborBubble.isScheduledToPop) continue;

				if (neighborBubble.bubbleColorMask.HasColor())
				{
				    List<BubbleDistance> connectedBubbles = GetConnectedBubblesWithSameColor(neighborBubble);
				    const float startDelay = 0f;
				    const float interval = 0.1f;
				    foreach (BubbleDistance connectedBubble in connectedBubbles)
				    {
					    // Example: a red neighbor pops at 0 s, red bubbles touching it at 0.1 s,
					    // and those one step further at 0.2 s.
					    connectedBubble.bubble.SchedulePop(startDelay + (interval * connectedBubble.distance), true);
				    }
				}
			    else if (neighborBubble.isPoppable)
			    {
				    neighborBubble.SchedulePop(0, true);
			    }
		    }

			SchedulePop(0, false);
			base.Activate();
	    }

		private List<BubbleDistance> GetConnectedBubblesWithSameColor(IBubble firstBubble)
		{
			List<BubbleDistance> connectedBubblesWithSameColor = new List<BubbleDistance>();
			// hashSet holds visited bubbles and queue2 mirrors the bubbles in queue, so no bubble
			// is enqueued twice. A neighbor joins only if it is poppable, not scheduled, and
			// matches the color of the bubble it was reached from.
			HashSet<IBubble> hashSet = new HashSet<IBubble>();
			Queue<BubbleDistance> queue = new Queue<BubbleDistance>();
			Queue<IBubble> queue2 = new Queue<IBubble>();
			// An uncolored or unpoppable start yields an empty list.
			if (!firstBubble.bubbleColorMask.HasColor()) return connectedBubblesWithSameColor;
			if (!firstBubble.isPoppable) return connectedBubblesWithSameColor;

			queue.Enqueue(new BubbleDistance(firstBubble, 0));
			queue2.Enqueue(firstBubble);

		    VectorHex[] neighbors = new VectorHex[]{new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex(), new VectorHex()};
			while (queue.Count > 0)
			{
				BubbleDistance current = queue.Dequeue();
				connectedBubblesWithSameColor.Add(current);
				hashSet.Add(current.bubble);
				queue2.Dequeue();

			    VectorHex position = VectorHex.FromColumnRowCoordinates(current.bubble.col, current.bubble.row);
			    VectorHex.GetNeighborsNonAlloc(position, neighbors);
			    foreach (VectorHex neighborPosition in neighbors)
			    {
				    if (!board.IsValidGridPosition(neighborPosition)) continue;

					IBubble neighborBubble = board.GetCell(neighborPosition.col, neighborPosition.row);
					if (neighborBubble == null) continue;
					if (!neighborBubble.isPoppable) continue;
					if (hashSet.Contains(neighborBubble)) continue;
					if (queue2.Contains(neighborBubble)) continue;
					if (neighborBubble.isScheduledToPop) continue;
					if (!neighborBubble.bubbleColorMask.IsColor(current.bubble.bubbleColorMask)) continue;
					
					// Distance counts the steps from the start bubble and sets that bubble's pop
					// delay.
					queue.Enqueue(new BubbleDistance(neighborBubble, current.distance + 1));
					queue2.Enqueue(neighborBubble);
				}
			}

			return connectedBubblesWithSameColor;
		}

		public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
		{
			if (!isPoppable) return;

		    Activate();
		}

		public override void OnSpawn()
		{
			SetArt(artPrefab, artPlacement);
			base.OnSpawn();
		}
	}
}
