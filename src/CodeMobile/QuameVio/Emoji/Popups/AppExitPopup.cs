/*
 * Confirming this popup runs the base confirm handling, then quits the application.
 */
using UnityEngine;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
	public class AppExitPopup : ConfirmCancelPopup
	{
		protected override void OnConfirmClicked()
		{
			base.OnConfirmClicked();
			Application.Quit();
		}
    }
}
