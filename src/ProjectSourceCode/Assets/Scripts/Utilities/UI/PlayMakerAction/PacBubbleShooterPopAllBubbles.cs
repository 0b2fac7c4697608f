/*
 * PlayMaker action that calls PopAllBubbles on the shooter cast to FoodBubbleShooter, then
 * finishes the state at once.
 */
using HutongGames.PlayMaker;
using QuameVio.PacPop;
using UnityEngine;



namespace QuameVio.BubbleShooter
{
	[ActionCategory("Bubble Shooter")]
	public class PacBubbleShooterPopAllBubbles : BubbleShooterAction
	{
		public override void OnEnter()
		{
			base.OnEnter();

			(bubbleShooter as QuameVio.Emoji.FoodBubbleShooter).PopAllBubbles();

			Finish();
		}
	}
}
