/*
 * Lets each popup stage sound be limited to its first play. For a stage whose Once flag is set,
 * the handler returns early once its Done flag is true. The Done flag is set after the base call
 * even when no clip is assigned, and nothing resets it, so the limit lasts for this component's
 * lifetime.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class PopupSoundEffectsOnce : PopupSoundEffects
	{
		[SerializeField]
		private bool introStartSfxOnce;
		[SerializeField]
		private bool introEndSfxOnce;
		[SerializeField]
		private bool outroStartSfxOnce;
		[SerializeField]
		private bool outroEndSfxOnce;

		/// <summary>
		/// Set on every play, whether or not the matching Once flag is on, so enabling Once later
		/// still counts earlier plays.
		/// </summary>
		bool introStartSfxDone;
		bool introEndSfxDone;
		bool outroStartSfxDone;
		bool outroEndSfxDone;

		protected override void OnIntroStart(IPopup popup)
		{
			if (introStartSfxOnce && introStartSfxDone)
			{
				return;
			}
			base.OnIntroStart(popup);
			introStartSfxDone = true;
		}

		protected override void OnIntroEnd(IPopup popup)
		{
			if (introEndSfxOnce && introEndSfxDone)
			{
				return;
			}
			base.OnIntroEnd(popup);
			introEndSfxDone = true;
		}

		protected override void OutroStart(IPopup popup)
		{
			if (outroStartSfxOnce && outroStartSfxDone)
			{
				return;
			}
			base.OutroStart(popup);
			outroStartSfxDone = true;
		}

		protected override void OutroEnd(IPopup popup)
		{
			if (outroEndSfxOnce && outroEndSfxDone)
			{
				return;
			}
			base.OutroEnd(popup);
			outroEndSfxDone = true;
		}
	}
}
