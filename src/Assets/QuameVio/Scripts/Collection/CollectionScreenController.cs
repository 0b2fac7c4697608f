/*
 * Shows one emoji location set at a time and lets the player scroll through them in the order
 * given by m_collectionScreenOrder, wrapping around at both ends. Each page change goes through
 * CheckLimitsAndRedrawActiveSlot into SetActiveSlot, which destroys the previous slot and buttons
 * and builds new ones from the rescue service's data. It then totals progress, stores the shown
 * total in PlayerPrefs and sends an analytics event when the total has changed. When a set is full
 * it either advances the saved location progress or levels up a character, saves, and runs
 * UnlockSequence. That sequence blocks the scroll buttons and HUD, plays the bar animation and
 * opens a popup; confirming the popup redraws the page with the character reset effect.
 */
namespace QuameVio.Emoji
{
	using System.Collections.Generic;
	using System.Collections;

	using UnityEngine;
	using UnityEngine.UI;
	
	public class CollectionScreenController : BaseScreenController
	{
		/// <summary>
		/// The large button and slot prefabs are used for the character pages (Gene, HiFive,
		/// JailBreak); the plain ones are used for every other location.
		/// </summary>
		[SerializeField] CollectionItemButton m_collectionButtonPrefab;
		[SerializeField] CollectionSlots m_collectionSlotPrefab;
		[SerializeField] CollectionItemButton m_collectionButtonLargePrefab;
		[SerializeField] CollectionSlots m_collectionSlotLargePrefab;
		[SerializeField] Transform m_slotPlacement;
		[SerializeField] GameObject m_emojiSavedPrefab;
		[SerializeField] Transform m_coinEffectTransform;
		/// <summary>
		/// Page order for scrolling; m_collectionScreenIndex indexes into this array and wraps past
		/// either end.
		/// </summary>
		[SerializeField] EmojiLocationEnum[] m_collectionScreenOrder;
		[SerializeField] Button m_scrollLeftButton;
		[SerializeField] Button m_scrollRightButton;

		/// <summary>
		/// One background per character page plus a generic one for the other sets; SetActiveSlot
		/// hides all four before enabling the one that fits the page.
		/// </summary>
		[SerializeField] GameObject m_hiFiveBkgGo, m_geneBkgGo, m_jailBreakBkgGo, m_genericBkgGo;
		[SerializeField] Text m_collectionRewardText, m_collectionStatus;

		// Character specific
		[SerializeField] Text m_hiFiveLevelText;
		#region Gene
		[SerializeField] Text m_geneLevelOnText;
		[SerializeField] Text m_geneLevelOffText;
		[SerializeField] GameObject m_geneOffGameObject;
		[SerializeField] GameObject m_geneOnGameObject;
		#endregion
		#region JailBreak
		[SerializeField] Text m_jailBreakLevelOnText;
		[SerializeField] Text m_jailBreakLevelOffText;
		[SerializeField] GameObject m_jailBreakOffGameObject;
		[SerializeField] GameObject m_jailBreakOnGameObject;
		#endregion

		/// <summary>
		/// Its fillAmount is set to current over maximum progress, e.g. 12 of 20 gives 0.6.
		/// </summary>
		[SerializeField] Image m_fillBarSlider;
        [SerializeField] Button m_keyboardButton;

		[SerializeField] Button m_debugCompleteSet, m_debugPlayerUp, m_debugPlayerDown;
		[SerializeField] GameObject m_fillBarUnLockedGameObject, m_fillBarLockedGameObject;

		/// <summary>
		/// Seconds to wait before enabling the bar animator and before disabling it again in
		/// UnlockSequence.
		/// </summary>
		[SerializeField] float m_delayBeforeBarAnim, m_delayAfterBarAnim;
		[SerializeField] Animator m_onBarAnimator;

		Transform m_collectionsButtonTransform;

		/// <summary>
		/// Both are handed over from the HUD through SetCollectionButtonReferences; ClearBadge
		/// dereferences them, so that call must come before WaitThenClearBadge finishes.
		/// </summary>
		Image m_emojiSavedBadgeBackground;
		Text m_numberOfEmojiSavedText;

		/// <summary>
		/// The currently shown slot and its item buttons; both are instantiated by SetActiveSlot
		/// and destroyed by ClearActiveSlot.
		/// </summary>
		CollectionSlots m_activeCollectionSlot;
		List<CollectionItemButton> m_activeCollectionButtons = new List<CollectionItemButton>();

		/// <summary>
		/// Suffix for the PlayerPrefs key that holds the last shown total per location, e.g. "Food"
		/// plus this suffix.
		/// </summary>
		const string EMOJI_PROGRESS_PREF = "_displayedValue";
		int m_collectionScreenIndex;

		/// <summary>
		/// Coin particle system from the HUD; PlayCoinHit emits from it, so it must be set first.
		/// </summary>
		ParticleSystem m_coinHit;
		bool m_disableButtonsBecausePopupComing;

		IEmojiRescueService m_emojiRescueService;
		EmojiCharacterService m_emojiCharacterService;
		
		/// <summary>
		/// Setting the index immediately wraps it into range and redraws the page.
		/// </summary>
		public int collectionScreenIndex
		{
			get{ return m_collectionScreenIndex; }
			set{ 
				m_collectionScreenIndex = value;
				CheckLimitsAndRedrawActiveSlot ();
			}
		}

		/// <summary>
		/// Setting this also flips the HUD's interactable flag to the opposite value, so while it
		/// is true both the HUD and this screen's scroll and sticker handlers ignore input.
		/// </summary>
		bool DisableButtonsBecausePopupComing {
			get{
				return m_disableButtonsBecausePopupComing;
			}
			set{
				m_disableButtonsBecausePopupComing = value;
				m_sceneController.hud.interactable = !m_disableButtonsBecausePopupComing;
			}
		}

		/// <summary>
		/// Hides the debug and keyboard buttons, tells the rescue service to free emojis on the
		/// world, and draws the page at the starting index.
		/// </summary>
		protected override void Start ()
		{
			base.Start();
			m_debugCompleteSet.gameObject.SetActive (false);
			m_debugPlayerUp.gameObject.SetActive (false);
			m_debugPlayerDown.gameObject.SetActive (false);
            m_keyboardButton.gameObject.SetActive(false);
			Utils.MBSingleton<ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService> ().FreeEmojisOnWorld();
			CheckLimitsAndRedrawActiveSlot ();

			// quick fix for removing blur that transitions to a paused camera.
			if(FindObjectsOfType(typeof(UnityStandardAssets.ImageEffects.Blur)) is UnityStandardAssets.ImageEffects.Blur[] allBlursInScene) {
				// Only Blur components whose object is named "ForegroundCamera" are destroyed;
				// others in the scene stay.
				for(int i = 0; i < allBlursInScene.Length; i++) {
					if(allBlursInScene[i].gameObject.gameObject.name == "ForegroundCamera") {
						Destroy(allBlursInScene[i]);
					}
				}
			}
		}

		/// <summary>
		/// Every listener added here is removed in Unbind; keep both lists in step or a handler can
		/// fire twice after rebinding.
		/// </summary>
		protected override void Bind ()
		{
			base.Bind ();
			m_scrollRightButton.onClick.AddListener (HandleScrollRightButton);
			m_scrollLeftButton.onClick.AddListener (HandleScrollLeftButton);
			m_debugCompleteSet.onClick.AddListener (HandleDebugCompleteSetButton);
			m_debugPlayerUp.onClick.AddListener (HandleDebugPlayerLevelUpButton);
			m_debugPlayerDown.onClick.AddListener (HandleDebugPlayerLevelDownButton);
			m_keyboardButton.onClick.AddListener(OpenStickerPopup);
		}

		protected override void Unbind ()
		{
			base.Unbind ();
			m_scrollRightButton.onClick.RemoveListener (HandleScrollRightButton);
			m_scrollLeftButton.onClick.RemoveListener (HandleScrollLeftButton);
			m_debugCompleteSet.onClick.RemoveListener (HandleDebugCompleteSetButton);
			m_debugPlayerUp.onClick.RemoveListener (HandleDebugPlayerLevelUpButton);
			m_debugPlayerDown.onClick.RemoveListener (HandleDebugPlayerLevelDownButton);
			m_keyboardButton.onClick.RemoveListener(OpenStickerPopup);
		}

		/// <summary>
		/// Hides the HUD's invite-friends and events buttons while this screen is shown.
		/// </summary>
		protected override void SetupHudLayout ()
		{
			m_sceneController.hud.inviteFriendsButton.gameObject.SetActive (false);
			m_sceneController.hud.eventsButton.gameObject.SetActive (false);
		}

		public override void StartController ()
		{
			base.StartController ();
			// The badge is cleared through a coroutine rather than directly, so the item buttons
			// get their frames first.
			StartCoroutine (WaitThenClearBadge ());
		}

		IEnumerator WaitThenClearBadge()
		{
			//Need to wait for all items to do the CheckUnrenderedCollection thing before clearing the badge

			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();

			// Runs after three end-of-frame waits.
			ClearBadge ();
		}

		public override void StopController ()
		{
			// Destroys the instantiated slot and buttons before the base controller stops.
			ClearActiveSlot ();
			base.StopController ();
		}

		/// <summary>
		/// This stores the collections button values from the HUD
		/// so we can clear the collections badge from here.
		/// </summary>
		/// <param name="collectionsButtonTransform">Collections button transform.</param>
		/// <param name="emojiSavedBadgeBackground">The Collections Image.</param>
		/// <param name="numberOfEmojiSavedText">The saved emoji number text.</param>
		public void SetCollectionButtonReferences(Transform collectionsButtonTransform, Image emojiSavedBadgeBackground, Text numberOfEmojiSavedText, ParticleSystem coinHit)
		{
			m_collectionsButtonTransform = collectionsButtonTransform;
			m_emojiSavedBadgeBackground = emojiSavedBadgeBackground;
			m_numberOfEmojiSavedText = numberOfEmojiSavedText;
			m_coinHit = coinHit;
		}

		/// <summary>
		/// Hides the HUD badge, empties its count text and resets the stored saved-emoji counter to
		/// 0.
		/// </summary>
		public void ClearBadge()
		{
			m_emojiSavedBadgeBackground.gameObject.SetActive (false);
			m_numberOfEmojiSavedText.text = string.Empty;
			PlayerPrefs.SetInt (WorldScreenController.NUMBER_OF_EMOJI_SAVED_PREF, 0);
		}

		/// <summary>
		/// Assigned to each item button; forwards the emoji id to the rescue service so it records
		/// that the collection animation has played.
		/// </summary>
		void HandlePlayedCollectionAnimationEvent(int id)
		{
			EmojiRescueService.PlayedCollectionAnimation (id);
		}

		/// <summary>
		/// Rebuilds the whole page for one location. It sets backgrounds and reward text, creates
		/// one button per emoji, totals progress, and may start the unlock or first-time-unlock
		/// popup. With playCharacterResetAnim true, the large buttons also play their reset effect.
		/// </summary>
		void SetActiveSlot(EmojiLocationEnum whichSlot, bool playCharacterResetAnim)
		{
			ClearActiveSlot ();
			m_hiFiveBkgGo.gameObject.SetActive(false);
			m_geneBkgGo.gameObject.SetActive(false);
			m_jailBreakBkgGo.gameObject.SetActive(false);
			m_genericBkgGo.gameObject.SetActive(false);


			bool isLarge = false;
			int characterLevel = 0;
			CharacterEnum characterType = CharacterEnum.NONE;

			// A set counts as locked if the service says it is not unlocked, or if the location
			// has no emoji at all.
			bool isLocked = !EmojiRescueService.IsSetUnlocked(whichSlot);
			int numberOfEmoji = EmojiRescueService.GetAllEmojisBaseDataAtLocation (whichSlot).Count;

			if (numberOfEmoji <= 0)
			{
				isLocked = true; //This is data driven in GetAllEmojis.
			}

			m_fillBarUnLockedGameObject.SetActive(!isLocked);
			m_fillBarLockedGameObject.SetActive(isLocked);

			// Chooses slot size, background and reward text per location. On character pages,
			// levels 0 and 2 show the fill-rate text, levels 1 and 3 show the super-upgrade text,
			// and any other level shows the complete text.
			switch(whichSlot)
			{
				case EmojiLocationEnum.Gene:
					isLarge = true;
					m_geneBkgGo.gameObject.SetActive(true);
					characterLevel = CharacterService.GetCharacterLevel (CharacterEnum.GENE);
					characterType = CharacterEnum.GENE;

					if (isLocked) {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_GeneLocked");
						m_geneLevelOffText.text = string.Format(Frameworks.Localization.Localization.GetText("Collection_LevelText"), 5);
						m_geneOffGameObject.SetActive (true);
						m_geneOnGameObject.SetActive (false);
					}else{
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_GeneLocked");
						switch (characterLevel) {
						case 0:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_GeneFillRateIncrease");
							break;
						case 1:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText("Collection_GeneSuperUpgrade");
							break;
						case 2:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_GeneFillRateIncrease");
							break;
						case 3:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_GeneSuperUpgrade");
							break;
						default:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_GeneComplete");
							break;
						}
						// The level shown is the stored level plus one, so stored level 2 is
						// formatted as level 3.
						m_geneLevelOnText.text = string.Format(Frameworks.Localization.Localization.GetText("Collection_LevelText"), characterLevel + 1);
						m_geneOffGameObject.SetActive (false);
						m_geneOnGameObject.SetActive (true);
					}
					break;
				case EmojiLocationEnum.HiFive:
					isLarge = true;
					m_hiFiveBkgGo.gameObject.SetActive(true);
					characterLevel = CharacterService.GetCharacterLevel (CharacterEnum.HIFIVE);
					characterType = CharacterEnum.HIFIVE;
					// HiFive has no locked branch, so its level and reward text are always set
					// from the character service.
					m_hiFiveLevelText.text = string.Format(Frameworks.Localization.Localization.GetText("Collection_LevelText"), characterLevel + 1);
					switch (characterLevel) {
					case 0:
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_HiFiveFillRateIncrease");
						break;
					case 1:
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_HiFiveSuperUpgrade");
						break;
					case 2:
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_HiFiveFillRateIncrease");
						break;
					case 3:
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_HiFiveSuperUpgrade");
						break;
					default:
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_HiFiveComplete");
						break;
					}
					break;
				case EmojiLocationEnum.JailBreak:
					isLarge = true;
					m_jailBreakBkgGo.gameObject.SetActive(true);
					characterLevel = CharacterService.GetCharacterLevel (CharacterEnum.JAILBREAK);
					characterType = CharacterEnum.JAILBREAK;
					if (isLocked)
					{
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText("Collection_JailBreakLocked");
						m_jailBreakLevelOffText.text = string.Format(Frameworks.Localization.Localization.GetText("Collection_LevelText"), 11);
						m_jailBreakOffGameObject.SetActive (true);
						m_jailBreakOnGameObject.SetActive (false);
					}
					else
					{
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText("Collection_JailBreakLocked");
						m_jailBreakLevelOnText.text = string.Format(Frameworks.Localization.Localization.GetText("Collection_LevelText"), characterLevel + 1);
						m_jailBreakOffGameObject.SetActive (false);
						m_jailBreakOnGameObject.SetActive (true);
						switch (characterLevel) {
						case 0:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_JailBreakFillRateIncrease");
							break;
						case 1:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_JailBreakSuperUpgrade");
							break;
						case 2:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_JailBreakFillRateIncrease");
							break;
						case 3:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_JailBreakSuperUpgrade");
							break;
						default:
							m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_JailBreakComplete");
							break;
						}
					}
					break;
				// Textopolis shows its bonus text whether or not it is locked.
				case EmojiLocationEnum.Textopolis:
					m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_TextopolisBonus");
					isLarge = false;
					m_genericBkgGo.gameObject.SetActive (true);
					break;
				case EmojiLocationEnum.Animals:
					if (isLocked) {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_AnimalsLocked");
					} else {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_AnimalsBonus");
					}
					isLarge = false;
					m_genericBkgGo.gameObject.SetActive (true);
					break;
				case EmojiLocationEnum.Food:
					if (isLocked) {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_FoodLocked");
					} else {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_FoodBonus");
					}
					isLarge = false;
					m_genericBkgGo.gameObject.SetActive (true);
					break;
				case EmojiLocationEnum.Technology:
					if (isLocked) {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_TechnologyLocked");
					} else {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_TechnologyBonus");
					}
					isLarge = false;
					m_genericBkgGo.gameObject.SetActive (true);
					break;
				case EmojiLocationEnum.Music:
					if (isLocked) {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_MusicLocked");
					} else {
						m_collectionRewardText.text = Frameworks.Localization.Localization.GetText ("Collection_MusicBonus");
					}
					isLarge = false;
					m_genericBkgGo.gameObject.SetActive (true);
					break;
				// An unhandled location logs an error and returns before any slot exists;
				// ClearActiveSlot has already run, so the page stays empty.
				default:
					Debug.LogError(GetType() + "::SetActiveSlot() - Unknown type for slot creation - " + whichSlot);
					return;
			}

			if(isLarge)
			{
				m_activeCollectionSlot = Instantiate(m_collectionSlotLargePrefab);
			}
			else
			{
				m_activeCollectionSlot = Instantiate(m_collectionSlotPrefab);
			}

			// The new slot is parented under m_slotPlacement, and its label is set to the
			// localized location name.
			m_activeCollectionSlot.transform.ParentToAndReset(m_slotPlacement);
			m_activeCollectionSlot.CollectionLabel.text = EmojiLocationEnumHelpers.GetLocalizedNameOfLocation (whichSlot);

			// Get all the Emoji Base Data for a given location.
			// This returns a list of objects with information pulled from the local
			// configuration file, to give us static data for the set of emojis.
			List<EmojiBaseData> activeEmojis = EmojiRescueService.GetAllEmojisBaseDataAtLocation(whichSlot);

			// An empty location shows the coming-soon label and "0 / 0". It skips progress totals,
			// the PlayerPrefs write and the completion check.
			if (activeEmojis.Count <= 0) {

				m_activeCollectionSlot.ComingSoonLabel.gameObject.SetActive (true);
				m_collectionStatus.text = "0 / 0";

			} else {

				int maximumValue = 0;
				int currentValue = 0;

				// Total shown on the previous visit, 0 if never stored; compared against the new
				// total to decide on the analytics event.
				int recordedCompletion = PlayerPrefs.GetInt (whichSlot.ToString () + EMOJI_PROGRESS_PREF, 0);

				m_activeCollectionSlot.ComingSoonLabel.gameObject.SetActive (false);

				// Holds one cloned entry per unit rescued but not yet reflected in a progress bar;
				// it covers all available emojis, so the loop below filters it by id.
				List<EmojiBaseData> unsyncedEmojis = UnsyncedEmojis ();
				List<EmojiBaseData> parsedEmojis = new List<EmojiBaseData>();

				for (int i = 0; i < activeEmojis.Count; i++) {

					CollectionItemButton itemButton;
					if (isLarge) {
						itemButton = Instantiate (m_collectionButtonLargePrefab);
					} else {
						itemButton = Instantiate (m_collectionButtonPrefab);
					}
					itemButton.transform.ParentToAndReset (m_activeCollectionSlot.Grid);
					itemButton.id = activeEmojis [i].Id;
					itemButton.baseController = this;
					itemButton.coinEffectTransform = m_coinEffectTransform;
					itemButton.emojiSavedPrefab = m_emojiSavedPrefab;
					itemButton.IsRare = EmojiTypeEnumHelpers.IsRareEmojiType (activeEmojis [i].EmojiType);
					// Every button on a locked page is created as not unlocked.
					itemButton.Unlocked = !isLocked;
					itemButton.CoinsGivenToPlayer = 0;

					// The reset effect only plays on character pages and only when redrawing after
					// the unlock popup.
					if (isLarge && playCharacterResetAnim) {
						//Resets emoji characters
						itemButton.PlayResetEffect ();
					}
					EmojiRescueData data = EmojiRescueService.GetUserEmojiProgress (activeEmojis [i].Id);


					itemButton.progress = data.ProgressBar;
					itemButton.rescued = data.AmountRescued;
					itemButton.max = activeEmojis [i].GetUnlockAmount ();

					// Copies every unsynced entry matching this button's id, duplicates included;
					// an emoji rescued three more times than its bar shows adds three entries.
					for (int unSynceIndex = 0; unSynceIndex < unsyncedEmojis.Count; unSynceIndex++) {
						if (unsyncedEmojis [unSynceIndex].Id == itemButton.id) {
							parsedEmojis.Add (unsyncedEmojis [unSynceIndex]);
						}
					}

					// Each emoji contributes at most its unlock amount, e.g. 7 rescued with a max
					// of 5 adds 5, so extra rescues cannot push the total past the maximum.
					if (itemButton.rescued < itemButton.max) {
						currentValue += itemButton.rescued;
					} else {
						currentValue += itemButton.max;
					}
					maximumValue += itemButton.max;

					itemButton.PlayAnimationCallback = HandlePlayedCollectionAnimationEvent;
					itemButton.DidPlayCollectionAnim = data.DidPlayCollectionAnimation;
					// The value passed grows by 0.2 per button, e.g. the third button (i = 2) gets
					// 0.4.
					itemButton.UpdateVisuals (0.2f * i);
					m_activeCollectionButtons.Add (itemButton);
				}
				// Unsynced entries for this page are sent to the service in one call after all
				// buttons exist.
				if (parsedEmojis.Count > 0) {
					EmojiRescueService.ProgressEmojis (parsedEmojis);
				}
				// Analytics fire only when the total differs from the stored one. For each button
				// the event gets the coins given and max minus progress, which is how far its bar
				// is from full.
				if (currentValue != recordedCompletion) {
					int coinsGiven = 0;
					List<int> progressValues = new List<int>();
					List<int> maxValues = new List<int>();
					for (int x = 0; x < m_activeCollectionButtons.Count; x++)
					{
						coinsGiven += m_activeCollectionButtons[x].CoinsGivenToPlayer;
						progressValues.Add(m_activeCollectionButtons[x].max-m_activeCollectionButtons[x].progress);
						maxValues.Add(m_activeCollectionButtons[x].max);
					}

					if (isLarge) {
						// The event is only sent when the button count matches the expected size
						// for a character set or an emoji set.
						if ( m_activeCollectionButtons.Count == EmojiSubTypeEnumHelper.GetNumberOfCharacterPoses()) {
							Sony.Analytics.EmojiCharacterSetProgressEvent (characterType, characterLevel + 1, coinsGiven, progressValues, maxValues);
						}

					} else {
						if (m_activeCollectionButtons.Count == EmojiSubTypeEnumHelper.GetNumberOfEmojSlots()) {
							Sony.Analytics.EmojiSetProgressEvent (whichSlot, coinsGiven, progressValues, maxValues);
						}
					}
				}

				// Stores the new total so the next visit only reports a change.
				PlayerPrefs.SetInt (whichSlot.ToString () + EMOJI_PROGRESS_PREF, currentValue);
				m_collectionStatus.text = currentValue + " / " + maximumValue;
				// Multiplying by 1.0f forces float division; integer division would give 0 for any
				// partial progress.
				m_fillBarSlider.fillAmount = (currentValue / (maximumValue * 1.0f));

				// From here on the status text shows the completed label instead of the count.
				if (currentValue >= maximumValue) {

					m_collectionStatus.text = Frameworks.Localization.Localization.GetText ("Collection_Completed");

					// If this set is complete we need to potentially do something
					bool didCompleteASet = EmojiRescueService.IsSetComplete (whichSlot);
					// Position of this location among the emoji sets, plus one, i.e. the set that
					// should come next.
					int indexToGoNext = EmojiLocationEnumHelpers.GetIndexOfLocationEmojiSetsOnly (whichSlot) + 1;
					bool isGettingUnlocked = false;

					if (didCompleteASet) {
						switch (whichSlot) {
						case EmojiLocationEnum.Textopolis:
						case EmojiLocationEnum.Animals:
						case EmojiLocationEnum.Food:
						case EmojiLocationEnum.Technology:
						case EmojiLocationEnum.Music:
							// Progress only advances when the saved index is below the next one,
							// so revisiting a finished set does not unlock it again.
							if (SaveService.Instance.playerData.completedLocationIndex < indexToGoNext) {
								SaveService.Instance.playerData.completedLocationIndex = indexToGoNext;

								// The index is clamped only for the lookup below, after
								// completedLocationIndex was saved; e.g. with an unlock order of
								// length 5, index 5 reads entry 4.
								if (indexToGoNext > EmojiLocationEnumHelpers.GetLocationUnlockOrder.Length - 1) {
									indexToGoNext = EmojiLocationEnumHelpers.GetLocationUnlockOrder.Length - 1;
								}

								// The next location becomes active only if it has emoji; otherwise
								// the active location stays on the set just finished.
								if (EmojiRescueService.GetAllEmojisBaseDataAtLocation (EmojiLocationEnumHelpers.GetLocationUnlockOrder [indexToGoNext]).Count > 0) {
									SaveService.Instance.playerData.activeLocation = EmojiLocationEnumHelpers.GetLocationUnlockOrder [indexToGoNext];
								} else {
									SaveService.Instance.playerData.activeLocation = whichSlot;
								}

								isGettingUnlocked = true;
							}
							break;
						case EmojiLocationEnum.HiFive:
						case EmojiLocationEnum.Gene:
						case EmojiLocationEnum.JailBreak:
							
							// For character sets the level-up result alone decides whether the
							// unlock sequence runs.
							isGettingUnlocked = CharacterService.PerformLevelUp (whichSlot);
							break;
						}
					}

					if (isGettingUnlocked) {

						// Progress is saved before the coroutine starts, so it persists even if
						// the screen stops before the popup appears.
						SaveService.Instance.Save ();
						StartCoroutine (UnlockSequence (whichSlot));
					}
				}
			}


			if (!isLocked)
			{
				// This code will be executed if each character / item set has emoji ready to get, but has 
				// never been unlocked. This means we have a first time unlock for a few characters, 
				// Gene and Jail Break.
				bool onFirstTimeCharacterUnlock = false;
				string startingPopupText = string.Empty;

				// Checks again for any emoji at this location before handling the first-time
				// unlock.
				int numberOfEmoji2 = EmojiRescueService.GetAllEmojisBaseDataAtLocation (whichSlot).Count;

				if (numberOfEmoji2 > 0) {

					switch (whichSlot) {
					case EmojiLocationEnum.Gene:
						// A negative level means the character was never unlocked; it becomes 0
						// here and the first-time popup is queued.
						if (SaveService.Instance.playerData.geneLevel < 0) {
							SaveService.Instance.playerData.geneLevel = 0;
							onFirstTimeCharacterUnlock = true;
						}
						startingPopupText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_Gene");
						break;
					case EmojiLocationEnum.JailBreak:
						if (SaveService.Instance.playerData.jailBreakLevel < 0) {
							SaveService.Instance.playerData.jailBreakLevel = 0;
							onFirstTimeCharacterUnlock = true;
						}
						// The popup text is fetched whenever the location has emoji, but it is
						// only used when the first-time flag is set.
						startingPopupText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_JailBreak");

						break;
					default:
						// Most of your sets don't follow this logic, cuz they unlock later in the game.
						break;
					}
				}

				// Saves the new level before showing the popup.
				if (onFirstTimeCharacterUnlock) {

					SaveService.Instance.Save ();
					StartCoroutine (FirstTimeCharacterUnlock (whichSlot, startingPopupText));
				}
			}

		}

		/// <summary>
		/// Safe to call repeatedly: the slot is null-checked and the button list is emptied while
		/// its objects are destroyed, from last to first.
		/// </summary>
		void ClearActiveSlot()
		{
			if(m_activeCollectionSlot != null)
			{
				Destroy(m_activeCollectionSlot.gameObject);
				m_activeCollectionSlot = null;
			}

			if(m_activeCollectionButtons.Count > 0 )
			{
				for(int i = m_activeCollectionButtons.Count-1; i >= 0; i--)
				{
					Destroy(m_activeCollectionButtons[i].gameObject);
					m_activeCollectionButtons.RemoveAt(i);
				}
				m_activeCollectionButtons.Clear();
			}
		}

		/// <summary>
		/// The rescue service is looked up on first use and then cached.
		/// </summary>
		IEmojiRescueService EmojiRescueService {
			get{ 
				if (m_emojiRescueService == null) {
					m_emojiRescueService = Utils.MBSingleton<ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService> ();
				}
				return m_emojiRescueService;
			}
		}

		/// <summary>
		/// Moves one page right; CheckLimitsAndRedrawActiveSlot wraps past the last page back to
		/// the first. Ignored while an unlock popup is pending.
		/// </summary>
		void HandleScrollRightButton()
		{
			if (DisableButtonsBecausePopupComing) {
				Debug.LogWarning ("Waiting for effects to finish.");
				return;
			}

			m_collectionScreenIndex++;
			CheckLimitsAndRedrawActiveSlot ();
		}

		void HandleScrollLeftButton()
		{
			if (DisableButtonsBecausePopupComing) {
				Debug.LogWarning ("Waiting for effects to finish.");
				return;
			}

			m_collectionScreenIndex--;
			CheckLimitsAndRedrawActiveSlot ();
		}

        /// <summary>
        /// Subscribes CloseStickerPopup before opening, and CloseStickerPopup unsubscribes itself,
        /// so each open handles exactly one close.
        /// </summary>
        void OpenStickerPopup()
        {
            if (DisableButtonsBecausePopupComing) {
                Debug.LogWarning ("Waiting for effects to finish.");
                return;
            }

			BubbleShooter.ClosePopup popup = m_popupService.GetPopup<BubbleShooter.ClosePopup>("StickerSetUpPopup");

			popup.CloseEvent += CloseStickerPopup;

			m_popupService.OpenPopup(popup);
			Sony.Analytics.BasicEvent ("stickerGuide_opened");
        }

		void CloseStickerPopup()
		{
			BubbleShooter.ClosePopup popup = m_popupService.GetPopup<BubbleShooter.ClosePopup>("StickerSetUpPopup");
			popup.CloseEvent -= CloseStickerPopup;
			m_popupService.ClosePopup(popup);
		}

		/// <summary>
		/// Any negative index becomes the last page and any index past the end becomes 0; e.g. with
		/// 8 pages, -1 goes to 7 and 8 goes to 0. Each redraw sends a visit event named after the
		/// location.
		/// </summary>
		void CheckLimitsAndRedrawActiveSlot()
		{
			if (m_collectionScreenIndex < 0 ) {
				m_collectionScreenIndex = m_collectionScreenOrder.Length - 1;
			}

			if (m_collectionScreenIndex > m_collectionScreenOrder.Length - 1) {
				m_collectionScreenIndex = 0;
			}

			SetActiveSlot(m_collectionScreenOrder[m_collectionScreenIndex], false);


			Sony.Analytics.BasicEvent ("collectionVisited_" + m_collectionScreenOrder [m_collectionScreenIndex]);
		}

		EmojiCharacterService CharacterService
		{
			get{ 
				if (m_emojiCharacterService == null) {
					m_emojiCharacterService = Utils.MBSingleton<ServerService.BaseServiceLoader>.Get.GetService<EmojiCharacterService> ();
				}
				return m_emojiCharacterService;
			}
		}

		/// <summary>
		/// Builds the unsynced list: for each available emoji, AmountRescued minus ProgressBar
		/// clones are added when that difference is positive, e.g. 5 rescued with a bar at 3 adds
		/// two clones.
		/// </summary>
		List<EmojiBaseData> UnsyncedEmojis()
		{
			List<EmojiBaseData> emojis = EmojiRescueService.AvailableEmojis;
			List<EmojiBaseData> result = new List<EmojiBaseData>();

			for (int i = 0; i < emojis.Count; i++) {

				EmojiRescueData data = EmojiRescueService.GetUserEmojiProgress (emojis[i].Id);

				int diff = data.AmountRescued - data.ProgressBar;

				if (diff > 0) {

					for (int x = 0; x < diff; x++) {

						result.Add (EmojiBaseData.GetClone (emojis [i]));
					}
				}
			}

			return result;
		}

		void HandleDebugCompleteSetButton()
		{
		}

		void HandleDebugPlayerLevelDownButton()
		{
			
		}

		void HandleDebugPlayerLevelUpButton()
		{
		}

		/// <summary>
		/// Picks the popup text, notifies friends when the player is logged in, and sends
		/// set-complete analytics for non-character sets. It then blocks input, plays the bar
		/// animation and opens the unlock popup.
		/// </summary>
		IEnumerator UnlockSequence(EmojiLocationEnum whichSlot)
		{
			string giftUnlockedText = "You unlocked something. Great Job!";
			bool isCharacter = false;
			int characterLevel = 0;

			switch (whichSlot) {
			case EmojiLocationEnum.Textopolis:
				giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_Textopolis");
				break;
			case EmojiLocationEnum.Animals:
				giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_Animals");
				break;
			case EmojiLocationEnum.Food:
				giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_Food");
				break;
			case EmojiLocationEnum.Technology:
				giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_Technology");
				break;
			case EmojiLocationEnum.Music:
				giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_UnlockedPopup_Music");
				break;
			// The character level is read here after PerformLevelUp has already run, because
			// StartCoroutine executes the body up to its first yield immediately.
			case EmojiLocationEnum.HiFive:
				isCharacter = true;
					characterLevel = CharacterService.GetCharacterLevel (CharacterEnum.HIFIVE);
				break;
			case EmojiLocationEnum.Gene:
				isCharacter = true;
					characterLevel = CharacterService.GetCharacterLevel (CharacterEnum.GENE);
				break;
			case EmojiLocationEnum.JailBreak:
				isCharacter = true;
					characterLevel = CharacterService.GetCharacterLevel (CharacterEnum.JAILBREAK);
				break;
			case EmojiLocationEnum.Facebook:
				break;
			case EmojiLocationEnum.Tutorial:
				break;
			case EmojiLocationEnum.COUNT:
				break;
			case EmojiLocationEnum.NONE:
				break;
			default:
				break;
			}


            // When logged in through the friend service, a push about the unlock is sent to all
            // friend ids; character names get the displayed level appended.
            if (FbService.instance.IsLoggedIn)
            {
				string characterName = EmojiLocationEnumHelpers.GetLocalizedNameOfLocation (whichSlot); 

				if (isCharacter) {
					characterName += " Level " + (characterLevel + 1);
				}

                List<string> friendsID = null;

                friendsID = new List<string>(FbService.instance.Friends.Keys);

                SwrveTransactionalPush.Instance.UnlockedItem(friendsID, FbService.instance.UserID, characterName);
			}

			if ( isCharacter ) {
				// Levels 1, 2 and 3 use the level 2, 3 and 4 texts; any other level, including 0,
				// uses the level 5 text.
				switch (characterLevel) {
				case 1:
					giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_Character_Level2");
					break;
				case 2:
					giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_Character_Level3");
					break;
				case 3:
					giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_Character_Level4");
					break;
				default:
					giftUnlockedText = Frameworks.Localization.Localization.GetText ("Collection_Character_Level5");
					break;
				}
			}else{
				Sony.Analytics.EmojiSetCompleteEvent (whichSlot);
			}


			// Input stays blocked through both delays and is re-enabled right after the popup
			// opens, not when it closes.
			DisableButtonsBecausePopupComing = true;

			yield return new WaitForSeconds (m_delayBeforeBarAnim);

			m_onBarAnimator.enabled = true;
			// The animator is enabled from time 0, then reset to 0 and disabled once the second
			// delay has passed.
			m_onBarAnimator.SetTime (0);

			yield return new WaitForSeconds (m_delayAfterBarAnim);

			m_onBarAnimator.SetTime (0);
			m_onBarAnimator.enabled = false;

			OpenCollectionUnlockPopup (whichSlot, giftUnlockedText);

			DisableButtonsBecausePopupComing = false;
		}

		/// <summary>
		/// Sends the character-unlocked event, waits one end of frame with input blocked, then
		/// opens the unlock popup in first-time mode.
		/// </summary>
		IEnumerator FirstTimeCharacterUnlock(EmojiLocationEnum whichSlot, string giftUnlocked)
		{
			Sony.Analytics.CharacterUnlockedEvent (EmojiLocationEnumHelpers.LocationToCharacterEnum (whichSlot));

			DisableButtonsBecausePopupComing = true;

			yield return new WaitForEndOfFrame ();

			OpenCollectionUnlockPopup (whichSlot, giftUnlocked, true);

			DisableButtonsBecausePopupComing = false;
		}

		/// <summary>
		/// Sets the text and the background for the location, then subscribes CloseUnlockPopup to
		/// the confirm event before opening.
		/// </summary>
		void OpenCollectionUnlockPopup(EmojiLocationEnum whichSlot, string giftUnlocked, bool firstTime = false)
		{
			CollectionUnlockPopup popup = m_popupService.GetPopup<CollectionUnlockPopup> ("CollectionUnlockPopup");

			popup.SetCollectionText (giftUnlocked);
			popup.SetBackgroundImage (whichSlot, firstTime);
			popup.ConfirmEvent += CloseUnlockPopup;
			m_popupService.OpenPopup (popup);
		}

		/// <summary>
		/// Unsubscribes, closes the popup and redraws the current page with the character reset
		/// effect, which also reruns the progress and completion checks.
		/// </summary>
		void CloseUnlockPopup()
		{
			CollectionUnlockPopup popup = m_popupService.GetPopup<CollectionUnlockPopup> ("CollectionUnlockPopup");
			popup.ConfirmEvent -= CloseUnlockPopup;
			m_popupService.ClosePopup(popup);

			SetActiveSlot (m_collectionScreenOrder [m_collectionScreenIndex], true);
		}

		/// <summary>
		/// Emits a single particle from the HUD coin system set in SetCollectionButtonReferences.
		/// </summary>
		public void PlayCoinHit()
		{
			m_coinHit.Emit(1);
		}

	}
}
