/*
 * Drives the title screen. On Init it hides the HUD and shows the pre-game FTUE step only for a
 * level-1 player who has missions; otherwise it closes any FTUE. Bind wires the start and
 * reset-account buttons and hides the reset button; Unbind detaches both. Starting only proceeds
 * once an age is stored, and then sends an analytics event and tries world 0. Each frame, once an
 * age is set, the FbService login button is shown only for an over-age player who is not logged
 * in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using QuameVio.BubbleShooter;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using Facebook.Unity;
using Utils;
using UnityEngine.EventSystems;
using QuameVio.DataDefines;
using UnityEngine.Purchasing;
using QuameVio.ServerService;

namespace QuameVio.Emoji
{
	public class TitleController : BaseScreenController
	{
		[SerializeField]
		private Button m_startButton;

		[SerializeField]
		private Button m_cheatResetAccount;

		[SerializeField]
		private Button m_facebookButton;

		public override void Init(BaseSceneController baseController, PopupService popupService, SaveService saveService)
		{
			base.Init(baseController, popupService, saveService);
			baseController.hud.Visible = false;

			if (SaveService.Instance.playerData.playerLevel == 1 &&
				SaveService.Instance.playerData.currentMissions.Count > 0)
			{
				FTUEManager.CallFTUE("FTUE_Pre_PregameScreen");
			}
			else
			{
				FTUEManager.CloseFTUE();
			}
		}

		protected override void Bind()
		{
			base.Bind();

			m_startButton.onClick.AddListener(HandleStartButtonClicked);
			m_cheatResetAccount.onClick.AddListener(HandleResetAccountClicked);
			m_cheatResetAccount.gameObject.SetActive(false);
		}

		protected override void Unbind()
		{
			base.Unbind();
			m_startButton.onClick.RemoveListener(HandleStartButtonClicked);
			m_cheatResetAccount.onClick.RemoveListener(HandleResetAccountClicked);
		}

		void HandleStartButtonClicked()
		{
			// A stored age of zero or less makes the start button do nothing, so the player stays
			// on the title screen until an age is recorded.
			if (SaveService.Instance.playerData.playerAge > 0)
			{
				Sony.Analytics.BasicEvent("title_playButton");
				TryGoToWorld(0);
			}
		}

		public void OpenCurrentWorld()
		{
			HandleStartButtonClicked();
		}

		void HandleResetAccountClicked()
		{
		}

		IEnumerator DoResetAccount()
		{
			yield break;
		}

		protected override void Update()
		{
			if (CoppaCompliance.AgeHasBeenSet && m_facebookButton != null && m_facebookButton.gameObject != null)
			{
				// The login button's visibility is re-evaluated every frame, so it hides as soon
				// as FbService reports a login.
				m_facebookButton.gameObject.SetActive( CoppaCompliance.IsOverAge && !FbService.instance.IsLoggedIn);
			}
			
			base.Update();
		}
	}
}
