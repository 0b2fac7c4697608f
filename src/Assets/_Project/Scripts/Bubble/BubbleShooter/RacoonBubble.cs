/*
 * Bubble whose activation clears cells above it along four diagonal lines: up-left from its own
 * cell and from the cell to its left, and up-right from its own cell and from the cell to its
 * right, each taking length + 1 steps. Each live, unscheduled, undropped bubble found is scheduled
 * to pop, and the delay grows by 0.1 s per step, so the pops ripple outward.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class RacoonBubble : BaseBubble
	{
		[SerializeField]
		private GameObject artPrefab;

		[SerializeField]
		private int length = 4;

		public override BubbleColorMask bubbleColorMask {
			get {
				return m_bubbleColorMask;
			}
		}

	    public override void Activate()
	    {
			float startDelay = 0f;
		    float interval = 0.1f;

	        // With the default length of 4, i runs from 0 to 4, giving delays from 0 to 0.4
	        // seconds.
	        for (int i = 0; i < length + 1; i++)
		    {
			    GridPosition gridPosition = Board.GetNeighborIndex(col, row, HexDirection.topLeft, i);
			    IBubble bubble = board.GetCell(gridPosition);
				if(bubble != null && !bubble.isPopped && !bubble.isScheduledToPop && !bubble.isDropped)
			    {
				    bubble.SchedulePop(startDelay + i * interval, false);
			    }

			    GridPosition gridPosition2 = Board.GetNeighborIndex(col-1, row, HexDirection.topLeft, i);
			    IBubble bubble2 = board.GetCell(gridPosition2);
			    if(bubble2 != null && !bubble2.isPopped && !bubble2.isScheduledToPop && !bubble2.isDropped)
			    {
				    bubble2.SchedulePop(startDelay + i * interval, false);
			    }

			    GridPosition gridPosition3 = Board.GetNeighborIndex(col, row, HexDirection.topRight, i);
			    IBubble bubble3 = board.GetCell(gridPosition3);
			    if(bubble3 != null && !bubble3.isPopped && !bubble3.isScheduledToPop && !bubble3.isDropped)
			    {
				    bubble3.SchedulePop(startDelay + i * interval, false);
			    }

			    GridPosition gridPosition4 = Board.GetNeighborIndex(col+1, row, HexDirection.topRight, i);
			    IBubble bubble4 = board.GetCell(gridPosition4);
			    if(bubble4 != null && !bubble4.isPopped && !bubble4.isScheduledToPop && !bubble4.isDropped)
			    {
				    bubble4.SchedulePop(startDelay + i * interval, false);
			    }
		    }

		    base.Activate();
	    }

		public override void OnSpawn()
		{
			SetArt(artPrefab, artPlacement);
			base.OnSpawn();
		}
	}
}
