/*
 * Gives Pac PlayMaker actions the shooter as a FoodBubbleShooter, or null when it is another kind.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.Actions;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	public class PacBubbleShooterAction : BubbleShooterAction{
		protected FoodBubbleShooter pacBubbleShooter { get { return this.bubbleShooter as FoodBubbleShooter; } }
	}
}
