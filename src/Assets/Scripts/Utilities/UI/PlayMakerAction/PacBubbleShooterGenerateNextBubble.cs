/*
 * PlayMaker action that, on entering, asks the shooter's bubble queue for its next bubble,
 * repositions the queue itself when animation is off, and finishes the state even if generation
 * fails.
 */
using QuameVio.PacPop;
using UnityEngine;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;


namespace QuameVio.PacPop
{
	[ActionCategory("Bubble Shooter")]
	public class PacBubbleShooterGenerateNextBubble : PacBubbleShooterAction
	{
		public bool playAnimation = true;

		public override void OnEnter()
		{
			base.OnEnter();

			if(bubbleShooter.bubbleQueue.GenerateNextBubble(playAnimation))
			{
				if(!playAnimation)
				{
					bubbleShooter.bubbleQueue.Reposition();
				}
			}
			else
			{
				Debug.Log("BubbleQueue failed to generate next bubble.");
			}

			Finish();
		}
	}
}
