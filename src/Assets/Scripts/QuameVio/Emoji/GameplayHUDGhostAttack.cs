using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
	/// <summary>
	/// ghost attack food pop interface extension based off GameplayHUDCommon
	/// </summary>
	
	
	public class GameplayHUDGhostAttack : GameplayHUDCommon 
	{
		
		#region IBubble
		/// <summary>
		/// Keep base.Setup here, since binding, super and timer setup all happen there.
		/// </summary>
		protected override void Setup()
		{
			
			base.Setup();
			
		}
		#endregion
	}
}
