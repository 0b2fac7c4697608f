/*
 * Provides shared screen behaviour: Init stores the scene controller, popup service and save
 * service and then turns on the HUD invite and events buttons. StartController and StopController
 * run the Bind and Unbind hooks that subclasses override. Update turns the Escape key into either
 * a quit popup or a back action. Init has to run before the first Escape press, because Update
 * reads the popup service it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace QuameVio.Emoji
{
	public class BaseScreenController : MonoBehaviour, IScreenController
	{
		protected BaseSceneController m_sceneController;
		protected QuameVio.BubbleShooter.PopupService m_popupService;
		public SaveService m_saveService;

		protected virtual void Awake()
		{
			return;
		} //method: Awake

		protected virtual void Start()
		{
			return;
		}
		protected virtual void Update()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape opens the quit confirmation only when no popup is showing; otherwise the
				// press goes to the scene's PopupManager, so the open popup handles it as back.
				if(m_popupService.activePopup == null)
				{
					OpenQuitPopup();	
					return;
				}
				
				GameObject.FindObjectOfType<QuameVio.BubbleShooter.PopupManager>().BackPressed();
				return;
			}
		}
		protected virtual void Bind()
		{
			return;
		}

		protected virtual void Unbind()
		{
			return;
		}

		private void OpenQuitPopup()
		{
			AppExitPopup popup = m_popupService.GetPopup<AppExitPopup>("AppExitPopup");
			
			// Confirm and cancel both go to the same closing handler, which removes these
			// subscriptions again so that reopening the popup does not add them twice.
			popup.CancelEvent += CloseQuitPopup;
			popup.ConfirmEvent += CloseQuitPopup;
			
			m_popupService.OpenPopup(popup);
		}
		
		private void CloseQuitPopup()
		{
			AppExitPopup popup = m_popupService.GetPopup<AppExitPopup>("AppExitPopup");
			
			popup.CancelEvent -= CloseQuitPopup;
			popup.ConfirmEvent -= CloseQuitPopup;
			
			m_popupService.ClosePopup(popup);
		}

		protected virtual void SetupHudLayout()
		{
			m_sceneController.hud.inviteFriendsButton.gameObject.SetActive(true);
			m_sceneController.hud.eventsButton.gameObject.SetActive(true);
		}
		
		public virtual void Init(BaseSceneController baseController, BubbleShooter.PopupService popupService, SaveService saveService)
		{
			m_sceneController = baseController;
			m_popupService = popupService;
			m_saveService = saveService;
			
			SetupHudLayout();
		} //method: Init
		
		public virtual void StartController()
		{
			Bind();
			
			return;
		}	
		
		public virtual void StopController()
		{
			Unbind();
			
			return;
		}	
		
		public void TryGoToWorld(int worldID)
		{
			m_sceneController.TryGoToWorld(worldID);
		}
	}
}
