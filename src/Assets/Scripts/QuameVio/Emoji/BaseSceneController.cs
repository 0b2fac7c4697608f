/*
 * Runs the "Base" scene. On start it chooses which screen prefab to create (world, collection or
 * title) from static flags set before the scene loaded, starts that screen, and then connects HUD
 * buttons, screen-loader events and shop buttons to popup handlers. Each popup flow fetches a
 * popup from the popup service by string key, subscribes handlers and opens it; a matching close
 * method fetches it again by key, unsubscribes and closes it. Every frame it refreshes the hearts
 * timer and steps the shown coin and gem counters toward the saved balances. The static
 * LoadWorldScreen, LoadHomeScreen and LoadCollectionScreen methods set the flags and reload the
 * scene, so the next Initialize reads them.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.Social;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Subclasses can override Initialize, Bind, Unbind and the screen-loading handlers; skipping
    /// the base call leaves HUD wiring or counter setup undone.
    /// </summary>
    public class BaseSceneController : MonoBehaviour
    {
        /// <summary>
        /// Bind subscribes to this HUD's click events, and its interactable flag is turned off
        /// while a screen loads.
        /// </summary>
        [SerializeField] private	BaseHud				m_hud;
		/// <summary>
		/// Swaps screens within the scene; its start and end events drive OnScreenLoadingStart and
		/// OnScreenLoadingEnd.
		/// </summary>
		[SerializeField] private	ScreenLoader		m_screenLoader;
		/// <summary>
		/// Supplies every popup here, looked up by string key both when opening and again when
		/// closing.
		/// </summary>
		[SerializeField] protected	PopupService		m_popupService;
        public ScreenLoader screenLoader { get { return m_screenLoader; } }

        /// <summary>
        /// Player data (coins, gems, hearts, heart limit) is read by the counters and changed by
        /// the shop handlers, which also trigger saves.
        /// </summary>
        [SerializeField]
		protected SaveService m_saveService;

		/// <summary>
		/// Provides the seconds until the next heart and the hearts value shown in the lives UI.
		/// </summary>
		[SerializeField]
		protected HeartReplenishTimer	m_heartReplenishTimer;

		[SerializeField] 
		private Text	m_playerLives;

		[SerializeField]
		private Text	m_playerLivesCap;

		[SerializeField] 
		private Text	m_playerLivesTimer;

		[SerializeField] 
		private Button	m_buyLivesButton;

		[SerializeField]
		private GameObject	m_unlimitedHeartsObject;

        [SerializeField]
        private Button m_purchaseCoinsBtn;

        [SerializeField]
        private Text playerCoins;

        [SerializeField]
        private Button m_purchaseGemsBtn;

        [SerializeField]
        private Text playerGems;

		/// <summary>
		/// These transforms, together with the badge, particle hit and camera, are passed to the
		/// world and collection screens through SetCollectionButtonReferences.
		/// </summary>
		[SerializeField]
		private Transform	m_collectionsButtonTransform;

		[SerializeField]
		private Transform	m_coinTransform;

		[SerializeField]
		private ParticleSystem	m_coinHit;

		[SerializeField]
		private Transform	m_heartTransform;

		[SerializeField]
		private Transform	m_gemTransform;

		/// <summary>
		/// The badge is shown only when the saved-emoji count is above zero.
		/// </summary>
		[SerializeField]
		private Image	m_emojiSavedBadgeBackground;

		[SerializeField]
		private Text	m_numberOfEmojiSavedText;

		[SerializeField]
		private Camera	m_mainCamera;

		[SerializeField]
		private AudioClip	m_collectionMusic;

		[SerializeField]
		private AudioClip	m_world1Music;

		[SerializeField]
		private ParticleSystem	m_collectionButtonEffect;

        [SerializeField]
        protected GameObject m_flyToGeneric;
		
        /// <summary>
        /// Effect prefabs spawned when a success popup closes, chosen by the purchased item's name;
        /// coin effects 1 to 4 match "coinpack1" to "coinpack4".
        /// </summary>
        [SerializeField]
        protected Transform m_coinEffect1;

        [SerializeField]
        protected Transform m_coinEffect2;

        [SerializeField]
        protected Transform m_coinEffect3;

        [SerializeField]
        protected Transform m_coinEffect4;

		[SerializeField]
		protected Transform m_heartEffect;

        /// <summary>
        /// Gem effects 1 to 6 match "GemPack1" to "GemPack6"; effect 3 is also the fallback for any
        /// name that matches nothing.
        /// </summary>
        [SerializeField]
		protected Transform m_gemEffect1;

        [SerializeField]
		protected Transform m_gemEffect2;

        [SerializeField]
		protected Transform m_gemEffect3;

        [SerializeField]
		protected Transform m_gemEffect4;

        [SerializeField]
		protected Transform m_gemEffect5;

		[SerializeField]
		protected Transform m_gemEffect6;

		/// <summary>
		/// Resource paths passed to Resources.Load and to the screen loader; each prefab must
		/// contain the matching controller component, since the code uses it without a null check.
		/// </summary>
		[SerializeField]
		private string	m_titleScreenResourcePath			= "Screens/TitleScreen";

		[SerializeField]
		private string	m_collectionScreenResourcePath		= "Screens/CollectionScreen";

		[SerializeField]
		private string	m_worldScreenResourcePath			= "Screens/World1Screen";

		/// <summary>
		/// These are static so the choice survives the scene reload done by the Load*Screen
		/// methods.
		/// </summary>
		private static int	s_worldIdToLoad;
		private static bool	s_loadWorldScreen;
		private static bool	s_loadCollectionScreen;
		private static bool	s_loadHomeScreen	= true;
		private bool		m_isVideoPopupHeartButton;

        /// <summary>
        /// Screen currently running; it is replaced each time the screen loader finishes a load.
        /// </summary>
        IScreenController   m_currentScreen;

		protected	bool	m_storeButtonClicked;

		/// <summary>
		/// Set by both the coin and the gem store on open and cleared by either one's close.
		/// </summary>
		private bool	m_isCoinStoreOpened;

		/// <summary>
		/// Name of the clip PlayMusic last started, used to avoid restarting the same track.
		/// </summary>
		string	m_activeMusic	= string.Empty;

        /// <summary>
        /// Values currently shown in the coin and gem labels; Update moves them toward the saved
        /// balances so changes count up or down.
        /// </summary>
        int m_displayedGems;
        int m_displayedCoins;
        /// <summary>
        /// Becomes true once a purchase completes in the open store and is reset whenever any store
        /// opens; close methods read it to decide whether to fire the store's "closed" in-app
        /// trigger. Because all stores share it, opening the gem store from another store resets
        /// it.
        /// </summary>
        bool m_madeStorePurchase;

        /// <summary>
        /// Static callback invoked after every success popup closes; while it is non-null,
        /// LoadHomeScreen does nothing.
        /// </summary>
        public static Action onFreeGiftClosed;
        /// <summary>
        /// Popup key used both to open and to close the send-lives popup.
        /// </summary>
        const string SendLifeToFriendPopupKey = "SendLifeToFriend";

        private static Dictionary<string, int> bna;

        public IScreenController currentScreen { get { return m_currentScreen; } }
        public BaseHud hud {get {return m_hud;}}

        /// <summary>
        /// Unity calls Start once, before the first Update, so the screen and counters are ready
        /// before Update reads them.
        /// </summary>
        void Start()
        {
			Init();
        }
        
		/// <summary>
		/// Initialize runs before Bind, so the first screen is created and started before the HUD
		/// and store buttons are wired.
		/// </summary>
		public void Init()
		{
			Initialize();

			Bind();
		}
		
        protected virtual void Initialize()
        {
			LocalNotifications.RefreshTimedNotifications();

			GameObject screenResource = null;

            // Flags are checked as world, then collection, then title; the title branch runs
            // whenever neither of the first two is set, as on first launch, where only
            // s_loadHomeScreen starts true.
            if (s_loadWorldScreen) 
			{
				screenResource	= Resources.Load<GameObject>(m_worldScreenResourcePath);
				GameObject obj = Instantiate(screenResource);
				WorldScreenController worldScreenController = obj.GetComponentInChildren<WorldScreenController>();
				// The world screen gets the world id stored by LoadWorldScreen, and its button
				// references are set after its Init.
				worldScreenController.Init(s_worldIdToLoad, this, m_popupService, m_saveService);
				worldScreenController.SetCollectionButtonReferences(m_collectionsButtonTransform, m_gemTransform, m_coinTransform, m_coinHit, m_heartTransform, m_emojiSavedBadgeBackground, m_numberOfEmojiSavedText, m_mainCamera);
                m_currentScreen = worldScreenController;
                PlayMusic(m_world1Music);
            }
            else if (s_loadCollectionScreen)
            {
				screenResource	= Resources.Load<GameObject>(m_collectionScreenResourcePath);
				GameObject obj = Instantiate(screenResource);
				CollectionScreenController collectionScreenController = obj.GetComponentInChildren<CollectionScreenController>();
				collectionScreenController.Init(this, m_popupService, m_saveService);
				collectionScreenController.SetCollectionButtonReferences(m_collectionsButtonTransform, m_emojiSavedBadgeBackground, m_numberOfEmojiSavedText, m_coinHit);
                m_currentScreen = collectionScreenController;
                PlayMusic(m_collectionMusic);
            }
			else 
			{
				screenResource	= Resources.Load<GameObject>(m_titleScreenResourcePath);
				GameObject obj = Instantiate(screenResource);
				TitleController titleController = obj.GetComponentInChildren<TitleController>();
				titleController.Init(this, m_popupService, m_saveService);
				m_currentScreen = titleController;
                PlayMusic(m_collectionMusic);
            }

			// Count of saved emoji from player prefs; a missing key reads as 0 and hides the
			// badge.
			int		numEmojiSaved = PlayerPrefs.GetInt(WorldScreenController.NUMBER_OF_EMOJI_SAVED_PREF, 0);

			if (numEmojiSaved > 0)
			{
				m_numberOfEmojiSavedText.text = numEmojiSaved.ToString();
				m_emojiSavedBadgeBackground.gameObject.SetActive(true);
			}
			else
			{
				m_numberOfEmojiSavedText.text = string.Empty;
				m_emojiSavedBadgeBackground.gameObject.SetActive(false);
			}

            // The screen is started only after the badge has been set up.
            m_currentScreen.StartController();

			// Clearing the recorded track makes the next PlayMusic call restart playback, even for
			// the clip that was just started.
			m_activeMusic	= string.Empty;

            // Counters start equal to the saved balances, so no counting animation runs on load.
            playerCoins.text = m_saveService.playerData.coins.ToString();
            playerGems.text = m_saveService.playerData.gems.ToString();
            m_displayedGems = m_saveService.playerData.gems;
            m_displayedCoins = m_saveService.playerData.coins;
        }

		/// <summary>
		/// Removes every subscription that Bind added.
		/// </summary>
		protected virtual void OnDestroy()
		{
			Unbind();
		}
	
		protected virtual void Bind()
		{
			m_hud.SettingsClickedEvent				+= OnSettingsButtonClicked;
			m_hud.LeaderBoardClickedEvent			+= OnLeaderboardButtonClicked;

			// Removing first means a repeated Bind leaves exactly one mail handler, since removing
			// an absent handler has no effect.
			m_hud.MailClickedEvent					-= OnMailButtonClicked;
			LogIt.Garth(this, "Binding to m_hud.MailClickedEvent");
			m_hud.MailClickedEvent					+= OnMailButtonClicked;

			m_hud.HomeClickedEvent					+= OnHomeButtonClicked;
			m_hud.CollectionClickedEvent			+= OnCollectionButtonClicked;

			m_screenLoader.LoadStartEvent			+= OnScreenLoadingStart;
			m_screenLoader.LoadEndEvent				+= OnScreenLoadingEnd;

			m_buyLivesButton.onClick.AddListener(OnBuyLivesButtonClicked);
            m_purchaseCoinsBtn.onClick.AddListener(OpenCoinStorePopup);
            m_purchaseGemsBtn.onClick.AddListener(PurchaseGemsClick);
		}

		protected virtual void Unbind()
		{
			// Unity's boolean check on objects is false for destroyed objects as well as null
			// ones, so teardown skips any reference already destroyed.
			if(m_hud)
			{
				m_hud.SettingsClickedEvent				-= OnSettingsButtonClicked;
				m_hud.LeaderBoardClickedEvent			-= OnLeaderboardButtonClicked;
				LogIt.Garth(this, "Unbinding from m_hud.MailClickedEvent");
				m_hud.MailClickedEvent					-= OnMailButtonClicked;

				m_hud.HomeClickedEvent					-= OnHomeButtonClicked;
				m_hud.CollectionClickedEvent			-= OnCollectionButtonClicked;
			}

			if(m_screenLoader)
			{
				m_screenLoader.LoadStartEvent			-= OnScreenLoadingStart;
				m_screenLoader.LoadEndEvent				-= OnScreenLoadingEnd;
			}

			if(m_buyLivesButton)
			{
				m_buyLivesButton.onClick.RemoveListener(OnBuyLivesButtonClicked);
			}

            if(m_purchaseCoinsBtn)
            {
                m_purchaseCoinsBtn.onClick.RemoveListener(OpenCoinStorePopup);
            }

            if(m_purchaseGemsBtn)
            {
                m_purchaseGemsBtn.onClick.RemoveListener(PurchaseGemsClick);
            }
		}

		/// <summary>
		/// HUD input stays blocked until OnScreenLoadingEnd turns it back on.
		/// </summary>
		protected virtual void OnScreenLoadingStart()
		{
			m_hud.interactable = false;
		}

		/// <summary>
		/// Takes over the loaded screen: starts it, passes the HUD references again if it is a
		/// world screen (the collection screen gets them in GoToCollectionScreen's callback),
		/// switches music and unblocks the HUD.
		/// </summary>
		protected virtual void OnScreenLoadingEnd(IScreenController newScreen)
		{
			m_currentScreen = newScreen;

			m_currentScreen.StartController();

			if (m_currentScreen is WorldScreenController)
			{
				(m_currentScreen as WorldScreenController).SetCollectionButtonReferences(m_collectionsButtonTransform, m_gemTransform, m_coinTransform, m_coinHit, m_heartTransform, m_emojiSavedBadgeBackground, m_numberOfEmojiSavedText, m_mainCamera);

				PlayMusic(m_world1Music);
			}
			else
			{
				PlayMusic(m_collectionMusic);
			}

			m_hud.interactable = true;
		}

		private	void	OnSettingsButtonClicked()
		{
			OpenSettingsPopup();
		}

		/// <summary>
		/// Removing each handler before adding it keeps a single subscription even when the inbox
		/// popup is opened many times.
		/// </summary>
		private	void	OnMailButtonClicked()
		{
			LogIt.Garth(this, "Mailbox Button Click detected. Opening InboxPopup");
			InboxPopup		popup	= m_popupService.GetPopup<InboxPopup>("InboxPopup");

			popup.CloseEvent		-= CloseMailPopup;
			popup.CloseEvent		+= CloseMailPopup;

			popup.SendLivesClicked	-= HandleMailboxSendLivesClicked;
			popup.SendLivesClicked	+= HandleMailboxSendLivesClicked;

			m_popupService.OpenPopup(popup);
		}

		/// <summary>
		/// The inbox closes before the send-lives popup opens, so only one of them is on screen.
		/// </summary>
		private void HandleMailboxSendLivesClicked()
		{
			CloseMailPopup();
			OpenSendLivesPopup();
		}

		private	void	CloseMailPopup()
		{
			InboxPopup		popup	= m_popupService.GetPopup<InboxPopup>("InboxPopup");

			popup.CloseEvent		-= CloseMailPopup;
			popup.SendLivesClicked	-= HandleMailboxSendLivesClicked;

			m_popupService.ClosePopup(popup);
		}

		/// <summary>
		/// If the popup cannot be found, an error is logged and nothing opens.
		/// </summary>
		private void OpenSendLivesPopup()
		{
			SendLifeToFriendPopup	popup	= m_popupService.GetPopup<SendLifeToFriendPopup>(SendLifeToFriendPopupKey);
			if(popup == null)
			{
				LogIt.Error(this, "Unable to get the SendLifeToFriendPopup");
				return;
			}

			popup.CloseEvent				-= HandleCloseSendLivesPopup;
			popup.CloseEvent				+= HandleCloseSendLivesPopup;

			m_popupService.OpenPopup(popup);
		}

		private void HandleCloseSendLivesPopup()
		{
			CloseSendLivesPopup();
		}

		private void CloseSendLivesPopup()
		{
			SendLifeToFriendPopup	popup	= m_popupService.GetPopup<SendLifeToFriendPopup>(SendLifeToFriendPopupKey);
			if(popup == null)
			{
				LogIt.Error(this, "Unable to get the SendLifeToFriendPopup");
				return;
			}

			popup.CloseEvent				-= HandleCloseSendLivesPopup;

			m_popupService.ClosePopup(popup);
		}

		private	void	OnLeaderboardButtonClicked()
		{
			OpenLeaderboardPopup();
        }

        /// <summary>
        /// Init runs on every open; the in-app message trigger fires after the popup is open.
        /// </summary>
        void OpenLeaderboardPopup()
        {
            LeaderBoardPopup popup = m_popupService.GetPopup<LeaderBoardPopup>("LeaderBoardPopup");
            popup.Init();
            popup.CloseEvent += CloseLeaderboardPopup;
            m_popupService.OpenPopup( popup );

            Sony.SonyServices.FireInAppMessageTrigger ("iam.leaderboard.opened", null);
        }

        void	CloseLeaderboardPopup()
        {
            LeaderBoardPopup popup = m_popupService.GetPopup<LeaderBoardPopup>("LeaderBoardPopup");
            popup.CloseEvent -= CloseLeaderboardPopup;
            m_popupService.ClosePopup( popup );

            Sony.SonyServices.FireInAppMessageTrigger ("iam.leaderboard.closed", null);
        }

		/// <summary>
		/// On the title screen, Home opens the current world. On the collection screen it loads a
		/// world only when the previous screen was not the title screen. On any other screen it
		/// does nothing.
		/// </summary>
		private	void	OnHomeButtonClicked()
		{
            if(m_currentScreen is TitleController)
            {
                (m_currentScreen as TitleController).OpenCurrentWorld();
            }
            else if(m_currentScreen is CollectionScreenController && screenLoader.prevScreenType != typeof(TitleController))
            {
                TryGoToWorld(0);
            }
		}

		/// <summary>
		/// Asks the screen loader to replace the current screen with the world prefab; the callback
		/// initializes the new controller only when the load produced one.
		/// </summary>
		public void TryGoToWorld(int worldId)
		{
			screenLoader.LoadScreen<WorldScreenController>(m_worldScreenResourcePath, currentScreen, 
				(WorldScreenController worldScreenController) => 
				{
					if(worldScreenController != null)
					{
						worldScreenController.Init(1, this, m_popupService, m_saveService);
					}
				});
		}

		/// <summary>
		/// Clicks on the collection screen itself are ignored, so that screen is not reloaded over
		/// itself.
		/// </summary>
		private	void	OnCollectionButtonClicked()
		{
			if(m_currentScreen is CollectionScreenController)
			{
				return;
			}

			GoToCollectionScreen();
		}

		
		/// <summary>
		/// tabIndex below zero (the default -1) keeps the screen's own starting tab; 0 or more
		/// selects that tab after Init and ClearBadge.
		/// </summary>
		public void	GoToCollectionScreen(int tabIndex = -1)
		{
			screenLoader.LoadScreen<CollectionScreenController>(m_collectionScreenResourcePath, m_currentScreen, 
				(CollectionScreenController collectionScreenController) => 
				{
					collectionScreenController.Init(this, m_popupService, m_saveService);
					collectionScreenController.SetCollectionButtonReferences(m_collectionsButtonTransform, m_emojiSavedBadgeBackground, m_numberOfEmojiSavedText, m_coinHit);
					collectionScreenController.ClearBadge();

					if (tabIndex >= 0)
					{
						collectionScreenController.collectionScreenIndex = tabIndex;
					}
				});
		}

		/// <summary>
		/// Public entry point that opens the buy-lives popup by the same path as the HUD button.
		/// </summary>
		public	void	DoOpenBuyLives()
		{
            OnBuyLivesButtonClicked();
		}

		private	void	OnBuyLivesButtonClicked()
		{
			OpenBuyLivesPopup();
		}

		/// <summary>
		/// Each frame refreshes the lives UI first, then steps the coin and gem labels.
		/// </summary>
		protected void Update()
		{
			UpdateLivesUIBasedOnTimerComponent();
            //update the coins of the player
            if(m_saveService.playerData.coins < m_displayedCoins)
            {
                // The step is subtracted and then clamped so the label never drops below the saved
                // value. For example, shown 1,250 and saved 1,000 gives a gap of 250 and a step of
                // 10, reaching 1,000 after 25 frames.
                m_displayedCoins -= GetUpdateAmount(m_saveService.playerData.coins, m_displayedCoins);
                if(m_displayedCoins < m_saveService.playerData.coins)
                {
                    m_displayedCoins = m_saveService.playerData.coins;
                }
            }
            else if(m_saveService.playerData.coins > m_displayedCoins)
            {
                // Counting up mirrors counting down and is clamped at the saved value. For
                // example, shown 0 and saved 5,000 gives a gap over 1,000, so 100 per frame, but
                // once the gap falls to 1,000 the step drops to 10.
                m_displayedCoins += GetUpdateAmount(m_saveService.playerData.coins, m_displayedCoins);
                if(m_displayedCoins > m_saveService.playerData.coins)
                {
                    m_displayedCoins = m_saveService.playerData.coins;
                }
            }
            else
            {
                m_displayedCoins = m_saveService.playerData.coins;
            }

            playerCoins.text = m_displayedCoins.ToString();

            //update the gems of the player
            if(m_saveService.playerData.gems < m_displayedGems)
            {
                // Gems use the same stepping and clamping as coins.
                m_displayedGems -= GetUpdateAmount(m_saveService.playerData.gems, m_displayedGems);
                if(m_displayedGems < m_saveService.playerData.gems)
                {
                    m_displayedGems = m_saveService.playerData.gems;
                }
            }
            else if(m_saveService.playerData.gems > m_displayedGems)
            {
                m_displayedGems += GetUpdateAmount(m_saveService.playerData.gems, m_displayedGems);
                if(m_displayedGems > m_saveService.playerData.gems)
                {
                    m_displayedGems = m_saveService.playerData.gems;
                }
            }
            else
            {
                m_displayedGems = m_saveService.playerData.gems;
            }

            playerGems.text = m_displayedGems.ToString();
        }

        /// <summary>
        /// Step size depends on the absolute gap: over 1,000,000 gives 100,000; over 100,000 gives
        /// 10,000; over 10,000 gives 1,000; over 1,000 gives 100; anything else gives 10.
        /// Thresholds are exclusive, so a gap of exactly 1,000 gives 10. A gap of 150,000 moves
        /// 10,000 per frame until it reaches 100,000, then 1,000 per frame.
        /// </summary>
        int GetUpdateAmount(int value1, int value2)
        {
            int amount = Mathf.Abs(value1 - value2);
            if(amount > 1000000)
            {
                amount = 100000;
            }
            else if(amount > 100000)
            {
                amount = 10000;
            }
            else if(amount > 10000)
            {
                amount = 1000;
            }
            else if(amount > 1000)
            {
                amount = 100;
            }
            else
            {
                amount = 10;
            }
            return amount;
        }

		/// <summary>
		/// Runs every frame: it hides the unlimited-hearts object if it is active and sets the buy
		/// button interactable, so any other change to either is undone on the next frame.
		/// </summary>
		private	void	UpdateLivesUIBasedOnTimerComponent()
		{
			if(m_unlimitedHeartsObject.activeSelf)
			{
				m_unlimitedHeartsObject.SetActive (false);
			}


			m_buyLivesButton.interactable = true;

			// The countdown shows only while hearts are below the refill limit; otherwise the
			// timer label is empty.
			if (m_heartReplenishTimer.playerData.hearts < SaveService.Instance.playerData.heartsRefillLimit) 
			{
				// Only the Minutes and Seconds parts of the span are printed with two-digit
				// padding, so 90 seconds shows "01:30", and 3,725 seconds (1 h 2 min 5 s) shows
				// "02:05".
				TimeSpan	span		= new TimeSpan(0, 0, m_heartReplenishTimer.timeLeftInSecs);
				int			minutes		= span.Minutes;
				int			seconds		= span.Seconds;
				m_playerLivesTimer.text = string.Format("{0:00}:{1:00}", minutes, seconds);
			} 
			else 
			{
				m_playerLivesTimer.text = string.Empty;
			}

			m_playerLives.text = m_heartReplenishTimer.playerData.hearts.ToString();
			// Cap label reads, for example, "/5" when the refill limit is 5.
			m_playerLivesCap.text = "/" + m_heartReplenishTimer.playerData.heartsRefillLimit;
		}

		// Play background music
		private	void	PlayMusic(AudioClip newClip)
		{
			// Tracks are compared by clip name, so a clip with the same name as the current track
			// does not restart playback.
			if(m_activeMusic != newClip.name)
			{
				m_activeMusic	= newClip.name;

				AudioManager.instance.PlayBackgroundMusic(newClip, false);
			}
		}

		#region popup handlers

		#region heart popup handlers

		/// <summary>
		/// Each open sets up the popup again with the "Hearts" item and replaces its gem cost with
		/// the heart-pack cost from ArBTestingService; CloseBuyLivesPopup removes the three
		/// handlers added here.
		/// </summary>
		private		void	OpenBuyLivesPopup()
		{
			BuyLivesPopup				popup		= m_popupService.GetPopup<BuyLivesPopup>("BuyLivesPopup");

			popup.Init(ItemService.GetItemByName("Hearts"), m_heartReplenishTimer);
			popup.item.itemCostGems						= ArBTestingService.GetInt(ArBTestingService.DataPoint.HeartPackCost);
			
			popup.ConfirmEvent							+= OnBuyLivesPopupConfirmClicked;
			popup.CancelEvent							+= OnBuyLivesPopupCancelClicked;
			popup.RequestPurchaseOfEvent				+= OnRequestPurchaseLimitEvent;

			m_popupService.OpenPopup(popup);
			m_isVideoPopupHeartButton					= false;
			m_madeStorePurchase							= false;
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.OPEN);
            Sony.SonyServices.FireInAppMessageTrigger ("iam.HeartShop.open", null);
		}

		private		void	OnRequestPurchaseLimitEvent(ItemData whichItem)
		{
			// Heart-slot purchase: with enough gems it raises the limit by one, spends the gems
			// and tops hearts up to the new limit. For example, hearts 3 and limit 5 become limit
			// 6 and hearts 6, while hearts already above the new limit stay as they are. It then
			// saves and shows success; without enough gems it opens the gem store.
			if(whichItem.itemType == ItemType.HeartSlots)
			{
				if(m_saveService.playerData.gems >= whichItem.itemCostGems)
				{
					m_saveService.playerData.heartsRefillLimit++;
					m_saveService.playerData.SpendCurrencyTracked(whichItem.itemCostGems, whichItem.name, 1, CurrencyTypeEnum.GEMS, Sony.CurrencyEffectorEnum.HEART_SLOT_EXTENSION);

					if(m_saveService.playerData.hearts < m_saveService.playerData.heartsRefillLimit)
					{
						m_saveService.playerData.hearts = m_saveService.playerData.heartsRefillLimit;
					}

					m_saveService.Save(true);

					OpenSuccessPopup(whichItem);
				}
				else
				{
					OpenGemStorePopup();
				}
			}

			// Runs for every item type and whether or not the purchase went through, so the popup
			// refreshes its limit-cost display each time.
			BuyLivesPopup				popup		= m_popupService.GetPopup<BuyLivesPopup>("BuyLivesPopup");
			popup.UpdateLimitCost();
		}
		
		private		void	OnBuyLivesPopupConfirmClicked()
		{
			BuyLivesPopup				popup		= m_popupService.GetPopup<BuyLivesPopup>("BuyLivesPopup");

			// Buying only proceeds while hearts are below MAX_HEARTS; at or above it, confirm just
			// closes the popup.
			if(m_saveService.playerData.hearts < GamePlayConsts.MAX_HEARTS)
			{
				if(m_saveService.playerData.gems >= popup.item.itemCostGems)
				{
					Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.PURCHASE, popup.item.name);
                    Sony.SonyServices.FireInAppMessageTrigger ("iam.HeartShop.purchasemade", null);

					m_saveService.playerData.SpendCurrencyTracked(popup.item.itemCostGems, popup.item.name, 1, CurrencyTypeEnum.GEMS, Sony.CurrencyEffectorEnum.BUYHEARTS);
					// Quantity is added first and the total is then clamped. For example, 4 hearts
					// plus a pack of 3 with a cap of 5 ends at 5.
					m_saveService.playerData.hearts	+= popup.item.itemQuantity;

					if(m_saveService.playerData.hearts > GamePlayConsts.MAX_HEARTS)
					{
						m_saveService.playerData.hearts	= GamePlayConsts.MAX_HEARTS;
					}

					// Success opens before the store closes, and the purchase flag is set before
					// CloseBuyLivesPopup so the "closed" trigger is skipped.
					OpenSuccessPopup(popup.item);
					m_madeStorePurchase							= true;
					CloseBuyLivesPopup();
				}
				else
				{
					// Without enough gems, an attempt is logged and the gem store opens on top,
					// while the hearts popup is left open.
					Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.ATTEMPT, popup.item.name);
					OpenGemStorePopup();
				}
			}
			else
			{
				CloseBuyLivesPopup();
			}
		}
		
		private		void	OnBuyLivesPopupCancelClicked()
		{
			CloseBuyLivesPopup();	
		}
		
		/// <summary>
		/// Removes the three handlers added on open. The close analytics event always fires; the
		/// in-app "closed" trigger fires only when no purchase was made.
		/// </summary>
		private		void	CloseBuyLivesPopup()
		{
			BuyLivesPopup				popup		= m_popupService.GetPopup<BuyLivesPopup>("BuyLivesPopup");

			popup.ConfirmEvent						-= OnBuyLivesPopupConfirmClicked;
			popup.CancelEvent						-= OnBuyLivesPopupCancelClicked;
			popup.RequestPurchaseOfEvent			-= OnRequestPurchaseLimitEvent;

			m_popupService.ClosePopup(popup);

			Sony.Analytics.StoreEvent(CurrencyTypeEnum.HEARTS, Sony.StoreEffectorEnum.CLOSE);

			if(!m_madeStorePurchase)
            {
                Sony.SonyServices.FireInAppMessageTrigger ("iam.HeartShop.closed", null);
			}
		}

		#endregion

		#region buy coins handler

		/// <summary>
		/// Subscribes handlers, marks the store open, fills four coin-pack slots, then opens the
		/// popup; popup.items must hold at least four entries.
		/// </summary>
		public void		OpenCoinStorePopup()
		{
			Debug.LogWarning("**** ALEX **** - Need to move Coin Store into into own prefab so it can be opened anywhere.");
			m_storeButtonClicked				= true;
			PurchasingPopup			popup		= m_popupService.GetPopup<PurchasingPopup>("PurchasingPopup");

            popup.CloseEvent                    += CloseCoinStorePopup;
			popup.OnPurchasePressed				+= BuyCoins;


			m_isCoinStoreOpened					= true;
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.COINS, Sony.StoreEffectorEnum.OPEN);
            Sony.SonyServices.FireInAppMessageTrigger ("iam.CoinShop.opened", null);

			// Slots 0 to 3 take "coinpack1" to "coinpack4", each with cost and amount from
			// ArBTestingService; each slot's Init runs after its values are set.
			popup.items[0].item					= ItemService.GetItemByName("coinpack1");
			popup.items[0].item.itemCostGems	= ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack1Cost);
			popup.items[0].item.itemQuantity    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack1Amount);
			popup.items[0].Init(popup);

			popup.items[1].item                 = ItemService.GetItemByName("coinpack2");
			popup.items[1].item.itemCostGems    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack2Cost);
			popup.items[1].item.itemQuantity    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack2Amount);
			popup.items[1].Init(popup);

			popup.items[2].item                 = ItemService.GetItemByName("coinpack3");
			popup.items[2].item.itemCostGems    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack3Cost);
			popup.items[2].item.itemQuantity    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack3Amount);
			popup.items[2].Init(popup);

			popup.items[3].item                 = ItemService.GetItemByName("coinpack4");
			popup.items[3].item.itemCostGems    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack4Cost);
			popup.items[3].item.itemQuantity    = ArBTestingService.GetInt(ArBTestingService.DataPoint.CoinPack4Amount);
			popup.items[3].Init(popup);

            m_popupService.OpenPopup(popup);
			// The flag is reset after opening, and a later purchase sets it again.
			m_madeStorePurchase					= false;
		}
		
		private	void	BuyCoins(ItemData item)
		{
			// With enough gems, coins are credited before the gems are spent, and both go through
			// the tracked player-data calls; otherwise an attempt is logged and the gem store
			// opens.
			if(m_saveService.playerData.gems >= item.itemCostGems)
			{
				Sony.Analytics.VirtualTransactionEvent("COINS", item.itemQuantity, CurrencyTypeEnum.GEMS, item.itemCostGems);
				Sony.Analytics.StoreEvent(CurrencyTypeEnum.COINS, Sony.StoreEffectorEnum.PURCHASE, item.name);
                Sony.SonyServices.FireInAppMessageTrigger ("iam.CoinShop.purchasemade", null);

				SaveService.Instance.playerData.ReceivedCurrencyTracked(item.itemQuantity, "User Buy Coin Pack - " + item.name, CurrencyTypeEnum.COINS, false, Sony.CurrencyEffectorEnum.BUYCOINS);
				SaveService.Instance.playerData.SpendCurrencyTracked(item.itemCostGems, "User Buy Coins Pack - " + item.name, item.itemQuantity, CurrencyTypeEnum.GEMS, Sony.CurrencyEffectorEnum.BUYCOINS);
				// Success opens first and the flag is set before closing, so the "closed" trigger
				// is skipped.
				OpenSuccessPopup(item);
				m_madeStorePurchase					= true;
				CloseCoinStorePopup();
			}
			else
			{
				Sony.Analytics.StoreEvent(CurrencyTypeEnum.COINS, Sony.StoreEffectorEnum.ATTEMPT, item.name);
				OpenGemStorePopup();
			}
		}
		
		/// <summary>
		/// Called both by the popup's close event and after a purchase; it removes both handlers
		/// added on open.
		/// </summary>
		private	void	CloseCoinStorePopup()
		{
			PurchasingPopup		popup			= m_popupService.GetPopup<PurchasingPopup>("PurchasingPopup");
            popup.CloseEvent                    -= CloseCoinStorePopup;
			popup.OnPurchasePressed				-= BuyCoins;
			m_isCoinStoreOpened					= false;
            m_popupService.ClosePopup( popup );

			Sony.Analytics.StoreEvent(CurrencyTypeEnum.COINS, Sony.StoreEffectorEnum.CLOSE);

			if(!m_madeStorePurchase)
            {
                Sony.SonyServices.FireInAppMessageTrigger ("iam.CoinShop.closed", null);
			}
        }

        //// User got a Free Gift
        public void AwardFreeGiftCurrency(ItemType type,int amount)
        {
            // Builds an item on the spot named "GemPack1" with the given type and amount, taking
            // the GemPack1 prefab for the success popup. The amount is credited as gems; here the
            // type only decides whether CloseSuccessPopup spawns an effect.
            ItemData purchasedItem = new ItemData();
            purchasedItem.name = "GemPack1";
            purchasedItem.itemType = type;
            purchasedItem.itemQuantity = amount;
            purchasedItem.prefab = ItemService.GetItemByName("GemPack1").prefab;

            OpenSuccessPopup(purchasedItem);

            SaveService.Instance.playerData.ReceivedCurrencyTracked(purchasedItem.itemQuantity, "Gem Gift - Facebook Login", CurrencyTypeEnum.GEMS, false, Sony.CurrencyEffectorEnum.FACEBOOK_LOGIN);

            SaveService.Instance.Save(false);
        }

        /// <summary>
        /// CloseSuccessPopup is subscribed on every open and unsubscribes itself when the popup
        /// closes.
        /// </summary>
        public void OpenSuccessPopup(ItemData item)
        {
            PurchaseSuccessfulPopup popup = m_popupService.GetPopup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup");

            popup.ConfirmEvent += CloseSuccessPopup;
            popup.Init(item);
            m_popupService.OpenPopup(popup);
        }

        
        /// <summary>
        /// Reads popup.lastItem: only Coins, Hearts or None items spawn an effect, chosen by item
        /// name.
        /// </summary>
        void CloseSuccessPopup ()
        {
            PurchaseSuccessfulPopup popup = m_popupService.GetPopup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup");


            if (popup.lastItem.itemType == ItemType.Coins || popup.lastItem.itemType == ItemType.Hearts || popup.lastItem.itemType == ItemType.None)
            {
                Transform effectToUse = null;

                // Maps item name to effect; names that match no case use the third gem effect.
                switch (popup.lastItem.name)
                {
                    case "coinpack1":
                        effectToUse = m_coinEffect1;
                        break;
                    case "coinpack2":
                        effectToUse = m_coinEffect2;
                        break;
                    case "coinpack3":
                        effectToUse = m_coinEffect3;
                        break;
                    case "coinpack4":
                        effectToUse = m_coinEffect4;
                        break;
                    case "Hearts":
                        effectToUse = m_heartEffect;
                        break;
                    //gems
                    case "GemPack1":
                        effectToUse = m_gemEffect1;
                        break;
                    case "GemPack2":
                        effectToUse = m_gemEffect2;
                        break;
                    case "GemPack3":
                        effectToUse = m_gemEffect3;
                        break;
                    case "GemPack4":
                        effectToUse = m_gemEffect4;
                        break;
                    case "GemPack5":
                        effectToUse = m_gemEffect5;
                        break;
                    case "GemPack6":
                        effectToUse = m_gemEffect6;
                        break;
                    default:
                        effectToUse = m_gemEffect3;
                        break;
                }

                // Spawned at the world origin with no rotation; nothing in this class destroys it.
                Instantiate(effectToUse, Vector3.zero, Quaternion.identity);
            }

            popup.ConfirmEvent -= CloseSuccessPopup;
			m_popupService.ClosePopup(popup);

            // Fires after every success popup closes, not only after free gifts.
            if(onFreeGiftClosed != null)
            {
                onFreeGiftClosed();
            }
        }

			
        private void PurchaseGemsClick()
        {
            OpenGemStorePopup();
        }


        /// <summary>
        /// Subscribes close, success and failure handlers and opens the popup; it shares the
        /// store-open flag and m_madeStorePurchase with the coin store.
        /// </summary>
        public 	void	OpenGemStorePopup()
		{
			m_storeButtonClicked		= true;

			GemStorePopup		popup			= m_popupService.GetPopup<GemStorePopup>("GemStorePopup");

			popup.CloseEvent += CloseGemStorePopup;
			popup.PurchaseSuccessfulShowRewardPopupEvent += PurchaseSuccessComplete;
			popup.PurchaseFailedEvent += PurchaseFailed;
			m_isCoinStoreOpened = true;
			m_popupService.OpenPopup(popup);
			m_madeStorePurchase = false;
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.GEMS, Sony.StoreEffectorEnum.OPEN);
            Sony.SonyServices.FireInAppMessageTrigger ("iam.GemShop.open", null);
		}

		
        /// <summary>
        /// The store closes first, with the flag already set so no "closed" trigger fires, and the
        /// success popup opens after it.
        /// </summary>
        void PurchaseSuccessComplete ( ItemData item )
        {
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.GEMS, Sony.StoreEffectorEnum.PURCHASE, item.name);
            Sony.SonyServices.FireInAppMessageTrigger ("iam.GemShop.purchasemade", null);
			m_madeStorePurchase = true;
			CloseGemStorePopup();
			OpenSuccessPopup(item);
		}

        /// <summary>
        /// The store closes before a failure popup opens. No-internet and not-enabled each get
        /// their own text, and any other reason gets the generic purchase-failed text; analytics
        /// records the sku rather than the name.
        /// </summary>
        void PurchaseFailed ( ItemData item, PurchaseFailReasonEnum error )
        {
			CloseGemStorePopup();
			switch(error)
			{
				case PurchaseFailReasonEnum.PurchaseFailed_NoInternet:
					OpenNoInternetPopup();
					break;

				case PurchaseFailReasonEnum.PurchaseFailed_NotEnabled:
					OpenPurchaseDisabledPopup();
					break;

				default:
					OpenPurchaseFailPopup();
					break;
			}
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.GEMS, Sony.StoreEffectorEnum.ATTEMPT, item.sku);
		}

		
		/// <summary>
		/// Removes all three handlers and clears the shared store-open flag before closing.
		/// </summary>
		private	void	CloseGemStorePopup()
		{
			GemStorePopup		popup			= m_popupService.GetPopup<GemStorePopup>("GemStorePopup");
			popup.CloseEvent -= CloseGemStorePopup;
			popup.PurchaseSuccessfulShowRewardPopupEvent -= PurchaseSuccessComplete;
			popup.PurchaseFailedEvent -= PurchaseFailed;

			m_isCoinStoreOpened					= false;
			m_popupService.ClosePopup( popup );
			if(!m_madeStorePurchase)
			{
                Sony.SonyServices.FireInAppMessageTrigger("iam.GemShop.closed", null);
			}
			Sony.Analytics.StoreEvent(CurrencyTypeEnum.GEMS, Sony.StoreEffectorEnum.CLOSE);
		}


		/// <summary>
		/// All three failure popups use the same popup key and the same close handler, so
		/// ClosePurchasePopup unsubscribes whichever one is showing.
		/// </summary>
		private void OpenPurchaseFailPopup()
		{
			GenericFailPopup	popup		= m_popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
			popup.CancelEvent				+= OnClosePurchaseFailPopup;
			popup.ConfirmEvent				+= OnClosePurchaseFailPopup;
			popup.SetText(Localization.GetText("GenericFailPopup_PurchaseFailedTitle"), Localization.GetText("GenericFailPopup_PurchaseFailedBody"));

			m_popupService.OpenPopup(popup);
		}
		
		private void	OnClosePurchaseFailPopup()
		{
			ClosePurchasePopup();
		}
		
		private void	ClosePurchasePopup()
		{
			GenericFailPopup	popup		= m_popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
			popup.CancelEvent				-= OnClosePurchaseFailPopup;
			popup.ConfirmEvent				-= OnClosePurchaseFailPopup;
			
			m_popupService.ClosePopup(popup);
		}

		private void OpenNoInternetPopup()
		{
			GenericFailPopup	popup		= m_popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
			popup.CancelEvent				+= OnClosePurchaseFailPopup;
			popup.ConfirmEvent				+= OnClosePurchaseFailPopup;
			popup.SetText(Localization.GetText("GenericFailPopup_InternetTitle"), Localization.GetText("GenericFailPopup_InternetBody"));

			m_popupService.OpenPopup(popup);
		}
		
		private void	OnCloseNoInternetPopup()
		{
			CloseNoInternetPopup();
		}
		
		private void	CloseNoInternetPopup()
		{
			GenericFailPopup	popup		= m_popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
			popup.CancelEvent				-= OnClosePurchaseFailPopup;
			popup.ConfirmEvent				-= OnClosePurchaseFailPopup;
			
			m_popupService.ClosePopup(popup);
		}

		
		private void OpenPurchaseDisabledPopup()
		{
			GenericFailPopup	popup		= m_popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
			popup.CancelEvent				+= OnClosePurchaseFailPopup;
			popup.ConfirmEvent				+= OnClosePurchaseFailPopup;
			popup.SetText(Localization.GetText("GenericFailPopup_PurchaseDisabledTitle"), Localization.GetText("GenericFailPopup_PurchaseDisabledBody"));

			m_popupService.OpenPopup(popup);
		}
		
		private void	OnClosePurchaseDisabledPopup()
		{
			ClosePurchaseDisabledPopup();
		}
		
		private void	ClosePurchaseDisabledPopup()
		{
			GenericFailPopup	popup		= m_popupService.GetPopup<GenericFailPopup>("GenericFailPopup");
			popup.CancelEvent				-= OnClosePurchaseFailPopup;
			popup.ConfirmEvent				-= OnClosePurchaseFailPopup;
			
			m_popupService.ClosePopup(popup);
		}
		
		#endregion

		private		void	OnSettingsPopupSfxToggled(bool isOn)
		{
			// Sound effects switch between full volume 1 and silence 0.
			AudioManager.instance.SetSoundEffectsVolume(isOn ? 1f : 0f);
		}
		
		private		void	OnSettingsPopupBgmToggled(bool isOn)
		{
			// Music switches between half volume 0.5 and 0.
			AudioManager.instance.SetBackgroundMusicVolume (isOn ? 0.5f : 0f);
		}
		
		private		void	OnSettingsPopupCloseClicked()
		{
			CloseSettingsPopup();	
		}

        /// <summary>
        /// Each toggle starts on when its current volume is above 0; handlers are then subscribed
        /// and the popup is opened.
        /// </summary>
        public  void    OpenSettingsPopup()
        {
			Sony.Analytics.BasicEvent("settings_open");
			SettingsPopup		popup		= m_popupService.GetPopup<SettingsPopup>("SettingsPopup");
				popup.popupService			= m_popupService;
				popup.SetSfxToggleValue(AudioManager.instance.sfxVolume > 0f);
				popup.SetBgmToggleValue(AudioManager.instance.bgmVolume > 0f );

				popup.SfxToggleEvent		+= OnSettingsPopupSfxToggled;
				popup.BgmToggleEvent		+= OnSettingsPopupBgmToggled;
				popup.CloseEvent			+= OnSettingsPopupCloseClicked;

			m_popupService.OpenPopup(popup);
        }
        
		
		/// <summary>
		/// Removes the three handlers added in OpenSettingsPopup before closing.
		/// </summary>
		private		void	CloseSettingsPopup()
		{
			Sony.Analytics.BasicEvent("settings_close");
			SettingsPopup		popup		= m_popupService.GetPopup<SettingsPopup>("SettingsPopup");
				popup.SfxToggleEvent		-= OnSettingsPopupSfxToggled;
				popup.BgmToggleEvent		-= OnSettingsPopupBgmToggled;
				popup.CloseEvent			-= OnSettingsPopupCloseClicked;

			m_popupService.ClosePopup(popup); 
		}

		#endregion popup handlers

		/// <summary>
		/// Static so it can be called without an instance: it stores the world flag and id, then
		/// reloads the "Base" scene, whose Initialize builds the world screen.
		/// </summary>
		public static void	LoadWorldScreen(int worldId)
		{
			s_loadHomeScreen		= false;
			s_loadCollectionScreen	= false;
			s_loadWorldScreen		= true;
			s_worldIdToLoad			= worldId;

			LoadingScreen.LoadLevel("Base");
		}

		public static void	LoadHomeScreen()
		{
            // Returns without loading while onFreeGiftClosed has a listener.
            if (onFreeGiftClosed != null)
                return;

			s_loadWorldScreen = false;
			s_loadCollectionScreen = false;
			s_loadHomeScreen = true;
			LoadingScreen.LoadLevel("Base");
		}

		/// <summary>
		/// Sets only the collection flag, so Initialize builds the collection screen after the
		/// reload.
		/// </summary>
		public static void	LoadCollectionScreen()
		{
			s_loadHomeScreen		= false;
			s_loadCollectionScreen	= true;
			s_loadWorldScreen		= false;

			LoadingScreen.LoadLevel("Base");
		}

		public void		PlayCollectionButtonEffect()
		{
			// Skipped when no effect is assigned; Stop before Play restarts the particles from the
			// beginning even if they were still playing.
			if(m_collectionButtonEffect != null)
			{
				m_collectionButtonEffect.gameObject.SetActive(true);
				m_collectionButtonEffect.Stop();
				m_collectionButtonEffect.Play();
			}
		}
    }
}
