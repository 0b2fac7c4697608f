/*
 * Runs the world map screen. Init stores the world id, hooks the mission HUD to the gem store,
 * enters the FTUE, removes the Blur on the ForegroundCamera object and runs reward checks.
 * StartController waits two seconds and plays the rescued-emoji sequence: one object per rescued
 * emoji spawns on the play button, scales up and flies toward a matching HUD icon. On arrival it
 * raises a saved count kept in PlayerPrefs and grants hearts, coins or gems. The play button opens
 * the level-info popup; its Play handler writes level configuration and loads gameplay if hearts
 * remain. SetCollectionButtonReferences supplies the fly targets and cameras.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using QuameVio.BubbleShooter;
using System.Collections;
using QuameVio.ServerService;
using QuameVio.Emoji;
using Utils;

namespace QuameVio.Emoji
{
	public class WorldScreenController : BaseScreenController
	{
		[SerializeField]
		GameObject m_emojiSavedPrefab;

		[SerializeField]
		private Button m_playGameButton;

		[SerializeField]
		private MissionHUDManager m_missionHUD;

		[SerializeField]
		private Transform m_useHeart;

		[SerializeField]
		private Button m_heartLimitStoreButton;

		/// <summary>
		/// Set by SetCollectionButtonReferences; emits one particle each time a gold emoji arrives.
		/// </summary>
		private ParticleSystem m_coinHit;

		protected int m_worldId;

		private Image m_emojiSavedBadgeBackground;
		private Text m_numberOfEmojiSavedText;
		/// <summary>
		/// Running total of emoji arrivals. It is loaded from PlayerPrefs under
		/// NUMBER_OF_EMOJI_SAVED_PREF and written back after every arrival.
		/// </summary>
		private int m_numberOfEmojiSaveCount = 0;
		public static readonly string NUMBER_OF_EMOJI_SAVED_PREF = "NumberOfEmojiSavedPlayerPref";
		/// <summary>
		/// Emoji objects that have finished scaling up and started flying.
		/// </summary>
		List<GameObject> m_emojiSavedGameObjects = new List<GameObject>();
		Transform m_collectionsButtonTransform;
		Transform m_coinTransform;
		Transform m_gemTransform;
		Transform m_heartTransform;
		Camera m_collectionTransformCamera;

		private IEmojiRescueService m_rescueService;

		/// <summary>
		/// Resolved from the service loader on first use and cached after that.
		/// </summary>
		private IEmojiRescueService RescueService
		{
			get
			{
				if (m_rescueService == null)
				{
					m_rescueService = BaseServiceLoader.Get.GetService<IEmojiRescueService> ();
				}
				return m_rescueService;
			}
		}

		public virtual void Init(
			int worldId,
			BaseSceneController baseController,
			PopupService popupService,
			SaveService saveService)
		{
			base.Init(baseController, popupService, saveService);
			baseController.hud.Visible = true;

			m_worldId = worldId;

			m_missionHUD.CallStore += baseController.OpenGemStorePopup;
			m_missionHUD.Init();

			// Trigger FTUE
			FTUEManager.EnterWorld();

			var blurArray = FindObjectsOfType (typeof(Blur)) as Blur[];
			for (int i = 0; i < blurArray.Length; i++)
			{
				// Only the Blur component on an object named ForegroundCamera is destroyed; the
				// object itself and any other blurs stay.
				if (blurArray[i].gameObject.name == "ForegroundCamera")
				{
					Destroy(blurArray[i]);
				}
			}

			DailiesManager.CheckForReward();
			Debug.LogWarning("**** Morgan - Calling leaderboard check for rewards in the WorldScreenController for now, since rewards cannot go into messages yet.");
			BaseLeaderboardService.CheckForReward();


			Sony.SonyServices.FireInAppMessageTrigger("iam.mainmenu.opened", null);
		}

		public override void StartController()
		{
			base.StartController();

			// Starts the delayed sequence that shows emojis rescued in a past level.
			StartCoroutine(UnlockMapSequence());
		}

		public void SetCollectionButtonReferences(
			Transform collectionsButtonTransform,
			Transform gemTransform,
			Transform coinTransform,
			ParticleSystem coinHit,
			Transform heartTransform,
			Image emojiSavedBadgeBackground,
			Text numberOfEmojiSavedText,
			Camera collectionTransformCamera)
		{
			m_collectionsButtonTransform = collectionsButtonTransform;
			m_coinTransform = coinTransform;
			m_coinHit = coinHit;
			m_heartTransform = heartTransform;
			m_gemTransform = gemTransform;
			m_emojiSavedBadgeBackground = emojiSavedBadgeBackground;
			m_numberOfEmojiSavedText = numberOfEmojiSavedText;
			m_collectionTransformCamera = collectionTransformCamera;
			// The count is reloaded here, so later arrivals continue from the stored total rather
			// than from zero.
			m_numberOfEmojiSaveCount = PlayerPrefs.GetInt(NUMBER_OF_EMOJI_SAVED_PREF, 0);
		}

		public override void StopController()
		{
			base.StopController();
		}

		protected override void Bind()
		{
			m_playGameButton.onClick.AddListener(OnMapLevelButtonClicked);

			base.Bind();
		}

		protected override void Unbind()
		{
			m_playGameButton.onClick.RemoveListener(OnMapLevelButtonClicked);

			base.Unbind();
		}



		public virtual void OnMapLevelButtonClicked()
		{
			//For now, every world only has 1 level in it.  Just hard coding it to the first level
			OpenLevelInfoPopup(0);
		}

		/// <summary>
		/// Opens the reward option Confirm/Cancel popup
		/// </summary>
		public void OpenLevelProgressInfoPopup()
		{
			ConfirmCancelPopup popup = m_popupService.GetPopup<ConfirmCancelPopup>("RewardOptionPopup");
			// Both confirm and cancel close the popup. CloseLevelProgressInfoPopup removes these
			// handlers again, so reopening does not stack them.
			popup.ConfirmEvent += CloseLevelProgressInfoPopup;
			popup.CancelEvent += CloseLevelProgressInfoPopup;

			m_popupService.OpenPopup(popup);
		}

		/// <summary>
		/// Closes the Confirm/Cancel popup 
		/// </summary>
		public void CloseLevelProgressInfoPopup()
		{
			ConfirmCancelPopup popup = m_popupService.GetPopup<ConfirmCancelPopup>("RewardOptionPopup");
			popup.ConfirmEvent -= CloseLevelProgressInfoPopup;
			popup.CancelEvent -= CloseLevelProgressInfoPopup;
			m_popupService.ClosePopup(popup);
		}

		protected virtual void OpenLevelInfoPopup(int levelIndex)
		{
			LevelInfoPopup popup = m_popupService.GetPopup<LevelInfoPopup>("LevelInfoPopup");
			popup.InjectServices(m_saveService, m_popupService);
			popup.levelIndex = levelIndex;
			// Every open must be paired with CloseLevelInfoPopup, which removes these three
			// handlers; otherwise each reopen adds another subscription.
			popup.PlayEvent += OnLevelInfoPopupPlayClicked;
			popup.CancelEvent += OnLevelInfoPopupCancelClicked;
			popup.OpenCoinStoreEvent += m_sceneController.OpenCoinStorePopup;
			m_popupService.OpenPopup(popup);

			popup.score = m_saveService.playerData.highestScore;
		}

		/// <summary>
		/// boosterActive is read at indices 0 through 4, so the popup must pass at least five
		/// flags.
		/// </summary>
		protected virtual void OnLevelInfoPopupPlayClicked(int levelIndex, bool[] boosterActive)
		{

			// With no hearts left, the buy-lives flow opens instead and no level configuration is
			// written.
			if (m_saveService.playerData.hearts > 0)
			{
				BaseGameInitializer.SetLevelConfiguration("levelIndex", levelIndex);
				BaseGameInitializer.SetLevelConfiguration("worldId", m_worldId);

				// Booster activation
				if (boosterActive[0])
				{
					// Booster 0 adds the BoosterAmountExtraTime value to the 60-second start time;
					// a value of 10 gives 70 seconds.
					GamePlayConsts.LEVEL_START_TIME = 60 + ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterAmountExtraTime);
				}
				else
				{
					GamePlayConsts.LEVEL_START_TIME = 60;
				}

				BaseGameInitializer.SetLevelConfiguration("plusTenBoosterActive", boosterActive[0]);
				BaseGameInitializer.SetLevelConfiguration("superBoosterActive", boosterActive[1]);
				BaseGameInitializer.SetLevelConfiguration("scoreBoosterActive", boosterActive[2]);
				BaseGameInitializer.SetLevelConfiguration("obstacleBoosterActive", boosterActive[3]);
				BaseGameInitializer.SetLevelConfiguration("rainboxBoosterActive", boosterActive[4]);
				BaseGameInitializer.SetLevelConfiguration("isChallengeModeLevel", false);

				m_useHeart.gameObject.SetActive(true);
				// The rescue collection is cleared before the level starts, so only emojis rescued
				// in the coming level are shown on return.
				RescueService.ResetInternalCollectionArray();

				StartCoroutine (GoToTheGameplay (2f));
			}
			else
			{
				OpenNeedMoreLivesPopup();
			}
		}

		/// <summary>
		/// After the delay, closes the level popup, which also removes its handlers, and loads the
		/// Gameplay level.
		/// </summary>
		IEnumerator GoToTheGameplay(float delay)
		{
			yield return new WaitForSeconds (delay);
			CloseLevelInfoPopup ();
			BaseGameInitializer.PlayLevel("Gameplay");
		}

		protected void OnLevelInfoPopupCancelClicked()
		{
			CloseLevelInfoPopup();
		}

		protected virtual void CloseLevelInfoPopup()
		{
			LevelInfoPopup popup = m_popupService.GetPopup<LevelInfoPopup>("LevelInfoPopup");
			popup.PlayEvent -= OnLevelInfoPopupPlayClicked;
			popup.CancelEvent -= OnLevelInfoPopupCancelClicked;
			popup.OpenCoinStoreEvent -= m_sceneController.OpenCoinStorePopup;
			m_popupService.ClosePopup(popup);
		}

		protected void OpenNeedMoreLivesPopup()
		{
			this.m_sceneController.DoOpenBuyLives();
		}

		public int GetBoosterQuantity(int whichOne)
		{
			return 0;
		}

		IEnumerator ShowEmojiCollectionSequence()
		{
			// Waits for LoadingScreen to finish. The rescue collection is cleared at the end
			// whether or not anything was shown.
			while (LoadingScreen.isLoading)
			{
				yield return null;
			}

			List<EmojiBaseData> emojiRescuedList = BaseServiceLoader.Get.GetService<IEmojiRescueService>().GetInternalCollectionArray();

			if (emojiRescuedList != null &&
				emojiRescuedList.Count > 0)
			{
				var goldEmojiCount = 0;

				for (int i = 0; i < emojiRescuedList.Count; i++)
				{
					GameObject emojiSavedObject = GameObject.Instantiate(m_emojiSavedPrefab) as GameObject;
					emojiSavedObject.transform.SetParent(m_playGameButton.transform);
					emojiSavedObject.transform.localPosition = new Vector3(0, 0, -1);
					// Objects start at zero scale and are grown by ScaleEmojiUpThenFlyThemOut.
					emojiSavedObject.transform.localScale = new Vector3(0, 0, 0); // will scale up when it pops out.
					EmojiSaved emojiSaved = emojiSavedObject.GetComponentInChildren<EmojiSaved>();

					emojiSaved.SetCount(-1);
					emojiSaved.SetEmojiArt(emojiRescuedList[i]);
					emojiSaved.emojitype = emojiRescuedList[i].EmojiType;
					emojiSaved.RequestFlyToPositionEmoji += HandleRequestFlyToPositionEmoji;
					emojiSaved.FlyToCallback = HandleFlyToEffectFinishedEmoji;
					emojiSaved.curveMod = new Vector3(3, 4, 0);

						if (emojiSaved.emojitype == EmojiTypeEnum.Small_Gold ||
							emojiSaved.emojitype == EmojiTypeEnum.Large_Gold)
					{
						goldEmojiCount++;

						// Each gold emoji is jittered by a radius that grows 0.05 per gold seen so
						// far, and its flight curve by 0.1 per gold.
						emojiSavedObject.transform.localPosition += (Vector3)Random.insideUnitCircle * (goldEmojiCount * 0.05f);
						emojiSaved.curveMod += (Vector3)Random.insideUnitCircle * (goldEmojiCount * 0.1f);

						// Every even-numbered gold and every gold after the 85th is destroyed. Of
						// 10 gold emojis the 1st, 3rd, 5th, 7th and 9th remain, and at most 43
						// ever survive.
						if (goldEmojiCount > 85 ||
							goldEmojiCount % 2 == 0)
						{
							GameObject.Destroy(emojiSavedObject);
							continue; //skip the rest here
						}
					}

					// The stagger is 0.2 s times the index minus the golds counted so far; index 5
					// after 2 golds waits (5-2)*0.2 = 0.6 s.
					StartCoroutine(ScaleEmojiUpThenFlyThemOut(emojiSavedObject, emojiSaved, (i - goldEmojiCount) * 0.2f));
				}
			}

			RescueService.ResetInternalCollectionArray();
		}

		/// <summary>
		/// Waits for delay, then grows the object from zero to full scale over about 0.3 s of
		/// accumulated deltaTime. The loop runs at least one frame and Vector3.Lerp clamps at full
		/// scale. After that it records the object and starts its fly sequence.
		/// </summary>
		IEnumerator ScaleEmojiUpThenFlyThemOut(
			GameObject emojiSavedObject,
			EmojiSaved emojiSaved,
			float delay)
		{
			yield return new WaitForSeconds(delay);

			const float scaleUpTime = 0.3f;
			float timer = 0;
			do
			{
				yield return new WaitForEndOfFrame();
				timer += Time.deltaTime;
				emojiSavedObject.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, timer / scaleUpTime);
			}
			while(timer < scaleUpTime);
			m_emojiSavedGameObjects.Add(emojiSavedObject);
			emojiSaved.StartFlySequenceCoroutine();
		}

		private void HandleRequestFlyToPositionEmoji(EmojiSaved thisEmoji)
		{
			if (m_collectionsButtonTransform != null)
			{
				Transform collectionsButtonTransform = m_collectionsButtonTransform;
				// Hearts fly to the heart icon, both gold sizes to the coin icon and small gems to
				// the gem icon; every other type keeps the collections button as its target.
				switch(thisEmoji.emojitype)
				{
				case EmojiTypeEnum.Heart:
					collectionsButtonTransform = m_heartTransform;
					break;
				case EmojiTypeEnum.Small_Gold:
				case EmojiTypeEnum.Large_Gold:
					collectionsButtonTransform = m_coinTransform;
					break;
				case EmojiTypeEnum.Small_Gem:
                    collectionsButtonTransform = m_gemTransform;
					break;
				}
				// The target is projected to the screen with the collection camera, then back to
				// the world with the first camera found on this screen or its children, so the
				// emoji flies in this screen's space.
				Vector3 buttonScreenPosition = m_collectionTransformCamera.WorldToScreenPoint(collectionsButtonTransform.position);
				Camera screenViewPortCamera = gameObject.GetComponentInChildren<Camera>();
				Vector3 buttonWorldPosition = screenViewPortCamera.ScreenToWorldPoint(buttonScreenPosition);

				thisEmoji.FlyToPosition = buttonWorldPosition;
				thisEmoji.FlyToCallback = HandleFlyToEffectFinishedEmoji;
			}
			else
			{
				QuameVioLogger.LogWarning("m_collectionsButtonTransform is not set!");
			}
		}

		// This is the event that the emoji calls after it finish flying to an icon
		private void HandleFlyToEffectFinishedEmoji(EmojiSaved thisEmoji)
		{
			// Reveals the badge on the first arrival, then increments the saved count, shows it
			// and persists it, all before any reward is granted.
			if (m_emojiSavedBadgeBackground != null &&
				m_emojiSavedBadgeBackground.gameObject != null &&
				!m_emojiSavedBadgeBackground.gameObject.activeSelf)
			{
				m_emojiSavedBadgeBackground.gameObject.SetActive(true);
			}
			m_numberOfEmojiSaveCount++;
			if (m_numberOfEmojiSavedText != null)
			{
				m_numberOfEmojiSavedText.text = m_numberOfEmojiSaveCount.ToString();
			}
			PlayerPrefs.SetInt(NUMBER_OF_EMOJI_SAVED_PREF, m_numberOfEmojiSaveCount);
			//Check emoji collection for different rewards - heart, gold coin, gems
			switch (thisEmoji.emojitype)
			{
			// Common and rare types only raise the badge count and grant no currency.
			case EmojiTypeEnum.Common:
			case EmojiTypeEnum.CharacterCommon:
			case EmojiTypeEnum.Rare:
			case EmojiTypeEnum.CharacterRare:
				break;
			case EmojiTypeEnum.Heart:
				// Hearts are added straight to player data and then reported as one heart from an
				// in-game box.
				m_saveService.playerData.hearts += 1;
				Sony.Analytics.CurrencyEvent(DataDefines.CurrencyTypeEnum.HEARTS, Sony.CurrencyEffectorEnum.INGAME_BOX, 1);
				break;
			case EmojiTypeEnum.Small_Gold:
				// Both gold sizes grant one coin through the tracked currency path and differ only
				// in the source tag; m_coinHit must already be set.
				m_saveService.playerData.ReceivedCurrencyTracked(1, "smallGoldCollect", DataDefines.CurrencyTypeEnum.COINS, false,
					Sony.CurrencyEffectorEnum.INGAME_BOX);
				m_coinHit.Emit(1);
				break;
			case EmojiTypeEnum.Large_Gold:
				m_saveService.playerData.ReceivedCurrencyTracked(1, "largeGoldCollect", DataDefines.CurrencyTypeEnum.COINS, false,
					Sony.CurrencyEffectorEnum.INGAME_BOX);
				m_coinHit.Emit(1);
				break;
			case EmojiTypeEnum.Small_Gem:
				m_saveService.playerData.ReceivedCurrencyTracked(1, "smallGemCollect", DataDefines.CurrencyTypeEnum.GEMS, false,
					Sony.CurrencyEffectorEnum.INGAME_BOX);
				break;
			}
			//set the badge on the button
			m_sceneController.PlayCollectionButtonEffect();

		}

		protected virtual IEnumerator UnlockMapSequence()
		{
			// Sneak a little wait in here to account for FTUE.
			yield return new WaitForSeconds(2);

			// Unlock content if we have emojibees from a past level.
			yield return StartCoroutine(ShowEmojiCollectionSequence());
		}

		/// <summary>
		/// Opens the purchase confirmation for item. Closing it also reinitializes the buttons of
		/// the heart-limit store popup.
		/// </summary>
		public void OpenSuccessPopup(ItemData item)
		{
			PurchaseSuccessfulPopup popup = m_popupService.GetPopup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup");
			popup.ConfirmEvent += CloseSuccessPopup;
			popup.Init(item);
			m_popupService.OpenPopup(popup);
		}

		private void CloseSuccessPopup()
		{
			PurchaseSuccessfulPopup popup = m_popupService.GetPopup<PurchaseSuccessfulPopup>("PurchaseSuccessfulPopup");
			popup.ConfirmEvent -= CloseSuccessPopup;
			m_popupService.ClosePopup(popup);

			HeartLimitStorePopup heartpopup = m_popupService.GetPopup<HeartLimitStorePopup>("HeartLimitStorePopup");
			heartpopup.InitializeButtons();
		}
	}
}
