/*
 * PlayMaker action that forces the food shooter's win sequence only when IsGameWon returns true;
 * the state finishes either way.
 */
using HutongGames.PlayMaker;
using QuameVio.Emoji;
using QuameVio.PacPop;
using UnityEngine;



namespace QuameVio.BubbleShooter
{
	[ActionCategory("Bubble Shooter")]
	public class PacBubbleShooterTriggerWinSequence : BubbleShooterAction
	{
		public override void OnEnter()
		{
			base.OnEnter();

			if(bubbleShooter.IsGameWon())
			{
				(bubbleShooter as FoodBubbleShooter).ForceTriggerWinSequence();
			}

			Finish();
		}
	}
}
