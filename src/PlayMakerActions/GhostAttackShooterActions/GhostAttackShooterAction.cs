/*
 * Gives Ghost Attack PlayMaker actions typed access to the shooter, which is null when it is
 * another kind.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.Actions;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	public class GhostAttackShooterAction : BubbleShooterAction{
		/// <summary>
		/// The `as` cast yields null rather than throwing when the shooter is another type.
		/// </summary>
		protected GhostAttackBubbleShooter ghostAttackBubbleShooter { get { return this.bubbleShooter as GhostAttackBubbleShooter; } }
	}
}
