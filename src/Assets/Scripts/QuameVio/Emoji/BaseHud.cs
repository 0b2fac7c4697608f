/*
 * Drives the main menu HUD. While it is enabled, it listens to the settings, leaderboard, home,
 * collection and mail buttons and turns each click into a C# event that other code can subscribe
 * to. Every click except settings also sends an analytics event. Home and collection clicks swap
 * which of those two buttons is shown, so the player is offered the other one. OnEnable adds the
 * listeners and OnDisable removes them, so repeated enable cycles do not stack handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QuameVio.Emoji
{
	public class BaseHud : MonoBehaviour
	{
		public event Action SettingsClickedEvent;
		public event Action LeaderBoardClickedEvent;
		public event Action HomeClickedEvent;
		public event Action CollectionClickedEvent;
		public event Action MailClickedEvent;

		/// <summary>
		/// These references are assigned in the inspector. OnEnable uses them without null checks,
		/// so the button and badge fields it touches must be set.
		/// </summary>
		[SerializeField]
		CanvasGroup m_canvasGroup;
		[SerializeField]
		Button m_settingsButton;
		[SerializeField]
		Button m_leaderBoardButton;
		[SerializeField]
		GameObject m_leaderBoardBadge;
		[SerializeField]
		Button m_collectionButton;
		[SerializeField]
		Button m_homeButton;
		[SerializeField]
		Transform m_collectionButtonBadge;
		[SerializeField]
		Button m_mailButton;
		[SerializeField]
		Button m_eventsButton;
		[SerializeField]
		Button m_inviteFriendsButton;

		public Button settingsButton { get { return m_settingsButton; } }
		public Button leaderBoardButton { get { return m_leaderBoardButton; } }
		public Button homeButton { get { return m_homeButton; } }
		public Button collectionButton { get { return m_collectionButton; } }
		public Transform collectionButtonBadge { get { return m_collectionButtonBadge; } }
		public Button mailButton { get { return m_mailButton; } }
		public Button eventsButton { get { return m_eventsButton; } }
		public Button inviteFriendsButton { get { return m_inviteFriendsButton; } }
		
		/// <summary>
		/// Goes through the CanvasGroup, so one switch enables or disables input on every control
		/// under it.
		/// </summary>
		public bool interactable
		{
			get
			{
				return m_canvasGroup.interactable;
			}
			set
			{
				m_canvasGroup.interactable = value;
			}
		}
		
		/// <summary>
		/// Uses only the object's own active flag. A HUD under an inactive parent can still report
		/// true.
		/// </summary>
		public bool Visible
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		/// <summary>
		/// Each listener added here has a matching removal in OnDisable. Without that pairing,
		/// every enable would add another handler and a click would fire its event several times.
		/// </summary>
		protected virtual void OnEnable()
		{
			m_settingsButton.onClick.AddListener(OnSettingsButtonClicked);
			m_leaderBoardButton.onClick.AddListener(OnLeaderBoardButtonClicked);
			m_homeButton.onClick.AddListener(OnHomeButtonClicked);
			m_collectionButton.onClick.AddListener(OnCollectionButtonClicked);
            LogIt.Garth(this, "Adding a listener to m_mailButton.onClick");
			m_mailButton.onClick.AddListener(OnMailButtonClicked);

			// Sets the badge from the leaderboard service's current flag each time the HUD
			// appears.
			m_leaderBoardBadge.SetActive(BaseLeaderboardService.isBadged);
		}
		
		protected virtual void OnDisable()
		{
			// A destroyed Unity object tests false, so these checks skip buttons already torn
			// down, for example while the scene unloads.
			if (m_settingsButton)
			{
				m_settingsButton.onClick.RemoveListener(OnSettingsButtonClicked);
			}
			if (m_leaderBoardButton)
			{
				m_leaderBoardButton.onClick.RemoveListener(OnLeaderBoardButtonClicked);
			}
			if (m_homeButton)
			{
				m_homeButton.onClick.RemoveListener(OnHomeButtonClicked);
			}
			if (m_collectionButton)
			{
				m_collectionButton.onClick.RemoveListener(OnCollectionButtonClicked);
			}
            LogIt.Garth(this, "Removing a listener to m_mailButton.onClick");
			if (m_mailButton)
			{
				m_mailButton.onClick.RemoveListener(OnMailButtonClicked);
			}
		}
		
		private void OnSettingsButtonClicked()
		{
			if (SettingsClickedEvent != null)
			{
				SettingsClickedEvent();
			}
		}

		private void OnLeaderBoardButtonClicked()
		{
			Sony.Analytics.BasicEvent("mainMenu_leaderboards");

			if (LeaderBoardClickedEvent != null)
			{
				LeaderBoardClickedEvent();
			}

			// The badge is read again after the listeners run, so it reflects any change they made
			// to the flag.
			m_leaderBoardBadge.SetActive(BaseLeaderboardService.isBadged);
		}
	
		private void OnHomeButtonClicked()
		{
			Sony.Analytics.BasicEvent ("mainMenu_mainScreen");

			if (HomeClickedEvent != null)
			{
				HomeClickedEvent();
			}

			// Home and collection swap places: after going home, only the collection button stays
			// visible.
			m_homeButton.gameObject.SetActive(false);
			m_collectionButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// This handler is public, so other code can open the collection as if the button were
		/// pressed. It also advances FTUEManager and hides the collection badge.
		/// </summary>
		public void OnCollectionButtonClicked()
		{
            FTUEManager.FTUETic();

            Sony.Analytics.BasicEvent("mainMenu_collections");

			if (collectionButtonBadge != null)
			{
				collectionButtonBadge.gameObject.SetActive(false);
			}
			
			if (CollectionClickedEvent != null)
			{
				CollectionClickedEvent();
			}
			
			m_homeButton.gameObject.SetActive(true);
			m_collectionButton.gameObject.SetActive(false);
		}
			
		private void OnMailButtonClicked()
		{
			Sony.Analytics.BasicEvent ("mainMenu_inbox");

			LogIt.Garth(this, "OnMailButtonClicked running. This means we heard the mailbox button click properly.");

			// If no subscriber is attached, the click is logged as an error instead of being
			// dropped without a trace.
			if (MailClickedEvent == null)
			{
				LogIt.Error(this, "Mail button clicked but no one is listening.");
			}
			else
			{
				MailClickedEvent();
			}
		}
	}
}
