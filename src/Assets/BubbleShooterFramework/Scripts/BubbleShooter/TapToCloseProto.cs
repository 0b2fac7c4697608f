/*
 * An animated popup that raises CloseEvent when any key or mouse button goes down, or when a
 * forced close is dispatched.
 */
using UnityEngine;
using System;
using QuameVio;

namespace QuameVio.BubbleShooter
{
	public class TapToClosePopup : AnimatorPopup
	{
		public event Action CloseEvent;

		/// <summary>
		/// True only from the end of the intro until the start of the outro, so presses during
		/// either animation are ignored.
		/// </summary>
		private bool tappable;

		public override void DispatchForcedCloseEvent()
		{
			DispatchCloseEvent();
		}

		private void Update()
		{
			if (tappable && Input.anyKeyDown)
			{
				DispatchCloseEvent();
			}
		}

		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();
			tappable = true;
		}

		protected override void OnOutroStart()
		{
			base.OnOutroStart();
			tappable = false;
		}

		private void DispatchCloseEvent()
		{
			if (CloseEvent != null)
			{
				CloseEvent();
			}
		}
	}
}
