/*
 * Gives Championship PlayMaker actions typed access to the shooter, which is null when it is
 * another kind.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using QuameVio.BubbleShooter.Actions;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	public class ChampionshipBubbleShooterAction : BubbleShooterAction{
		protected ChampionshipBubbleShooter championshipBubbleShooter { get { return this.bubbleShooter as ChampionshipBubbleShooter; } }
	}
}
