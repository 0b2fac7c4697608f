/*
 * Runs the pre-level popup where the player picks pre-game boosters and a character before
 * starting a level. InjectServices must be called first: it supplies the save and popup services,
 * clears the booster toggles and runs InitPopup, which wires each toggle to onClick once per
 * showing. Toggling a booster on immediately spends coins or one free use in player data, and
 * toggling it off gives the same back, so each booster's isOn and usingFree flags record what must
 * be undone. Confirm turns the toggles into a five-slot flag array for PlayEvent. Close undoes
 * every active booster before raising CancelEvent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.ServerService;

namespace QuameVio.Emoji{
	public class LevelInfoPopup : AnimatorPopup {
		// MEMBERS
		[SerializeField] Button confirmButton = null;
		[SerializeField] Button closeButton = null;
		/// <summary>
		/// Each entry pairs a toggle with its booster kind, price, price and free marks, and the
		/// isOn/usingFree flags that onClick uses to know what it charged.
		/// </summary>
		[SerializeField] protected BoosterDataSet[] m_boosterButtons;
		[SerializeField] Text tooltipText = null;
		[SerializeField] protected Text m_debugFileName;
		[SerializeField] private AudioClip m_buyBoosterSfx;
		[SerializeField] private Animator m_characterAnimator = null;
		[SerializeField] private Text m_leftCharacterUnlockLevelText = null;
		[SerializeField] private Text m_rightCharacterUnlockLevelText = null;
		[SerializeField] private Text m_centerCharacterLevelText = null;
		[SerializeField] private Button m_leftCharacterSelectButton = null;
		[SerializeField] private Button m_rightCharacterSelectButton = null;

		/// <summary>
		/// Receives the level index and five flags in a fixed order: ExtraTime, SuperFill,
		/// BonusScore, DoubleBoxes, RainbowQueue, as filled in by OnConfirmClicked.
		/// </summary>
		public event Action<int, bool[]> PlayEvent;
		public event Action CancelEvent;
		public event Action OpenCoinStoreEvent;
		public event Action<BoosterType.EditorBoosterTypesPreGame> PreGameBoosterToggleEvent;

		/// <summary>
		/// Description of the active character, shown whenever no booster tooltip applies;
		/// UpdatePopupForActiveCharacter sets it again after each character change.
		/// </summary>
		private string m_defaultTooltip;

		private SaveService m_saveService;
		private PopupService m_popupService;
		private int m_score;
		private int m_levelIndex;
		private bool m_isInputDisabled;
		private GameType m_curGameMode;
		/// <summary>
		/// Write-only: enables or disables every booster toggle at once. It is set false when the
		/// coin store is requested or play starts, and back to true on every InitPopup.
		/// </summary>
		private bool boostersUsable {
			set {
				for (int i = 0; i < m_boosterButtons.Length; i++) {
					m_boosterButtons[i].toggle.interactable = value;
				}
			}
		}
		EmojiCharacterService m_characterService;

		bool m_disableButtonForTutorial;
		/// <summary>
		/// Guards the one-time part of InitPopup; it is cleared on outro so the next showing
		/// reattaches the toggle listeners that OnOutroStart removed.
		/// </summary>
		bool m_didInit = false;
		
		/// <summary>
		/// Routes a forced close through the normal close path, so boosters already paid for are
		/// undone the same way as a click on close.
		/// </summary>
		public override void DispatchForcedCloseEvent() {
			OnCloseClicked();
		}

		// NON-OVERRIDDEN METHODS
		public void InjectServices(SaveService svService, PopupService popService) {
			saveService = svService;
			popupService = popService;
			animator.enabled = true;
			for (int i = 0; i < m_boosterButtons.Length; i++) {
				m_boosterButtons [i].toggle.isOn = false;
			}

			InitPopup();
		}

		/// <summary>
		/// Runs more than once per showing, because InjectServices and OnIntroStart both call it.
		/// Toggles are re-enabled on every call, but listeners, prices, tooltip values and
		/// character state are set only on the first call after m_didInit was cleared.
		/// </summary>
		private void InitPopup() {
			boostersUsable = true;
			if (!m_didInit) {
				m_didInit = true;
				Localization.LanguageChangeEvent += UpdateLevelIndexText;
				// Update Text
				UpdateLevelIndexText();

				for (int i = 0; i < m_boosterButtons.Length; i++) {
					// Copied on each pass so each lambda captures its own index rather than the
					// loop's final value.
					int index = i;
					m_boosterButtons[index].toggle.onValueChanged.AddListener ((bool state) => onClick (index, state));
					if (m_boosterButtons [i].priceText != null) {
						m_boosterButtons [i].priceText.text = "" + m_boosterButtons [i].price;
					}
					if (m_boosterButtons [index].priceMark != null) {
						m_boosterButtons [index].priceMark.gameObject.SetActive (true);
					}
					// The tooltip values for these two boosters come from a tested data point;
					// onClick formats them into the tooltip only when they are positive.
					if (m_boosterButtons [index].booster == Booster.ExtraTime) {
						m_boosterButtons [index].TooltipTextValue = ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterAmountExtraTime);
					}
					if (m_boosterButtons [index].booster == Booster.RainbowQueue) {
						m_boosterButtons [index].TooltipTextValue = ArBTestingService.GetInt(ArBTestingService.DataPoint.BoosterAmountRainbowQueue);
					}
				}
				// Each animator flag is true while that character is still locked.
				m_characterAnimator.SetBool("GeneLocked", !CharacterService.IsCharacterUnlocked(CharacterEnum.GENE));
				m_characterAnimator.SetBool("JailLocked", !CharacterService.IsCharacterUnlocked(CharacterEnum.JAILBREAK));
				UpdatePopupForActiveCharacter();

				UpdateFreeCounts();
			}
		}

		/// <summary>
		/// Handles a toggle change. When turned on, a free use is taken if there is one; otherwise
		/// the price is spent, and isOn records the charge. If the player can afford neither, the
		/// toggle is forced back off. That re-enters this method with isOn still false, so nothing
		/// is refunded, and then all toggles lock and the coin store is requested. When turned off,
		/// only what was recorded is undone: a free use goes back to its counter, and a paid
		/// booster is refunded.
		/// </summary>
		void onClick(int index, bool state) {
			LogIt.Log("Pregame booster " + index + " (" + m_boosterButtons [index].booster + ") set to " + state);
			if (m_boosterButtons [index].toggle.isOn) {
				// Example: price 100, coins 80 and one free use still passes this check, and the
				// free use is the one taken below.
				if (saveService.playerData.coins >= m_boosterButtons [index].price || getFreeCount (m_boosterButtons [index].booster) > 0) {
					//Update tooltip
					tooltipText.text = m_boosterButtons [index].TooltipText;
					// The value is formatted in only when it is positive; otherwise the raw
					// tooltip text stays.
					if (m_boosterButtons [index].TooltipTextValue > 0) {
						tooltipText.text = string.Format (m_boosterButtons [index].TooltipText, m_boosterButtons [index].TooltipTextValue);
					}

					if (getFreeCount (m_boosterButtons [index].booster) > 0) {
						if (m_boosterButtons [index].freeMark != null) {
							m_boosterButtons [index].freeMark.gameObject.SetActive (false);
						}
							changeFreeCount (m_boosterButtons [index].booster, -1);
						m_boosterButtons [index].usingFree = true;
					} else {
						if (m_boosterButtons [index].priceMark != null) {
							m_boosterButtons [index].priceMark.gameObject.SetActive (false);
						}
						saveService.playerData.SpendCurrencyTracked(m_boosterButtons[index].price, m_boosterButtons[index].name, 1, CurrencyTypeEnum.COINS, ItemService.ConvertBoosterToSonyAnalyticData(m_boosterButtons[index].name));
					}

					m_boosterButtons [index].isOn = true;
				} else {
					m_boosterButtons [index].toggle.isOn = false;
					boostersUsable = false;
					OpenCoinStoreEvent();
				}
			} else if (m_boosterButtons [index].isOn) {
				//Remove tooltip
				tooltipText.text = m_defaultTooltip;

				// Because of the isOn check, turning off a booster that was never charged does
				// nothing. This also stops a second call for the same toggle from refunding twice.
				if (m_boosterButtons [index].usingFree) {
					if (m_boosterButtons [index].freeMark != null) {
						m_boosterButtons [index].freeMark.gameObject.SetActive (true);
					}
					changeFreeCount (m_boosterButtons [index].booster, 1);
					m_boosterButtons [index].usingFree = false;
				} else {
					if (m_boosterButtons [index].priceMark != null) {
						m_boosterButtons [index].priceMark.gameObject.SetActive (true);
					}
					LogIt.Tom("Refunding " + m_boosterButtons[index].price);
					saveService.playerData.RefundCurrencyTracked(m_boosterButtons[index].price, m_boosterButtons[index].name, 1, CurrencyTypeEnum.COINS, Sony.CurrencyEffectorEnum.BOOSTERREFUND);
				}

				m_boosterButtons [index].isOn = false;
			}
		}

		/// <summary>
		/// Shows the free mark instead of the price mark for boosters with free uses. For example,
		/// 3 free uses reads "Free X3" and 1 reads just "Free".
		/// </summary>
		private void UpdateFreeCounts()
		{
			for (int i = 0; i < m_boosterButtons.Length; i++) {
				int freeCount = getFreeCount (m_boosterButtons[i].booster);

				if (freeCount > 0) {
					m_boosterButtons [i].freeMark.gameObject.SetActive (true);
					m_boosterButtons [i].priceMark.gameObject.SetActive (false);
					m_boosterButtons [i].freeText.text = "Free";
					if (freeCount > 1) {
						m_boosterButtons [i].freeText.text += " X" + freeCount;
					}
				} else {
					m_boosterButtons [i].freeMark.gameObject.SetActive (false);
					m_boosterButtons [i].priceMark.gameObject.SetActive (true);
				}
			}
		}

		/// <summary>
		/// Maps a booster to its free-use counter in player data; any other booster has no counter
		/// and yields 0.
		/// </summary>
		private int getFreeCount(Booster boost)
		{
			int returnValue = 0;
			switch (boost)
			{
			case Booster.ExtraTime:
				returnValue = saveService.playerData.freeTimers;
				break;

			case Booster.SuperFill:
				returnValue = saveService.playerData.freeSuperfills;
				break;

			case Booster.DoubleBoxes:
				returnValue = saveService.playerData.freeDoubleBoxes;
				break;

			case Booster.BonusScore:
				returnValue = saveService.playerData.freeScoreBoosters;
				break;

			case Booster.RainbowQueue:
				returnValue = saveService.playerData.freeRainbowQueues;
				break;
			}
			return returnValue;
		}

		/// <summary>
		/// Adds value to the matching counter: -1 when a free use is taken, +1 when it is returned.
		/// Any other booster is left untouched.
		/// </summary>
		private void changeFreeCount(Booster boost, int value)
		{
			switch (boost)
			{
			case Booster.ExtraTime:
				saveService.playerData.freeTimers += value;
				break;

			case Booster.SuperFill:
				saveService.playerData.freeSuperfills += value;
				break;

			case Booster.DoubleBoxes:
				saveService.playerData.freeDoubleBoxes += value;
				break;

			case Booster.BonusScore:
				saveService.playerData.freeScoreBoosters += value;
				break;

			case Booster.RainbowQueue:
				saveService.playerData.freeRainbowQueues += value;
				break;
			}
		}

		// PROPERTIES

		protected SaveService saveService
		{
			// Logs an error when InjectServices has not run, but still returns the null service.
			get
			{
				if(m_saveService == null)
				{
					Debug.LogError("You forgot to call InjectServices() on LevelInfoPopup.");
				}

				return m_saveService;
			}
			set
			{
				m_saveService = value;
			}
		}
		protected PopupService popupService
		{
			get
			{
				if(m_popupService == null)
				{
					Debug.LogError("You forgot to call InjectServices() on LevelInfoPopup.");
				}

				return m_popupService;
			}
			set
			{
				m_popupService = value;
			}
		}

		public int score
		{
			get { return m_score; }
			set { m_score = value; }
		}
		
		public int levelIndex
		{
			get { return m_levelIndex; }
			// Setting the level refreshes the level text and reloads level-dependent data such as
			// the game mode.
			set {
				m_levelIndex = value;
				UpdateLevelIndexText ();
				
				SetLevelIndexDependentData();
			}
		}
		/// <summary>
		/// Checked by OnCloseClicked; it stays true while a DisableInputForTime coroutine is
		/// running.
		/// </summary>
		private bool IsInputDisabled
		{
			get
			{
				if(m_isInputDisabled
						)
				{
					return true;
				}

				return false;
			}
		}
		protected GameType CurGameMode
		{
			get { return m_curGameMode; }
			set { m_curGameMode = value; }
		}

		/// <summary>
		/// Overridable. Here it loads level data from resources, parses its GameMode string into
		/// CurGameMode, and maps the mode to a background index (Challenge_Mode 3, Ghost_Attack 2,
		/// Championship 1, anything else 0).
		/// </summary>
		protected virtual void SetLevelIndexDependentData(){
			PacPopLevelData levelData = LocalLevelLoader.LoadFromResources<PacPopLevelData> ("level_0", "PlaceholderLevelData/");
			int bgIndex = 0;
			CurGameMode = levelData.GameMode.ToEnum<GameType>();


			switch(CurGameMode){
			case GameType.Challenge_Mode:
				bgIndex = 3;
				break;
			case GameType.Ghost_Attack:
				bgIndex = 2;
				break;
			case GameType.Championship:
				bgIndex = 1;
				break;
			case GameType.Rescue:
			default:
				bgIndex = 0;
				break;
			}
		}

		/// <summary>
		/// Does nothing while input is disabled or while nobody listens to PlayEvent. If hearts
		/// remain, the toggles are locked and each booster's on-state is copied into its fixed
		/// slot, with an analytics purchase logged for each one that is on. With no hearts, the
		/// array stays all false. PlayEvent fires in both cases.
		/// </summary>
		protected virtual void OnConfirmClicked()
		{
			if(m_isInputDisabled
					)
			{
				return;
			}

			if(PlayEvent != null)
			{
				bool[] preBoosters = new bool[5];

				if (m_saveService.playerData.hearts > 0) {
					boostersUsable = false;

					for (int i = 0; i < preBoosters.Length; i++) {
						preBoosters [i] = false;
					}

					for (int i = 0; i < m_boosterButtons.Length; i++) {
						// Clearing these flags keeps the coins or free uses already taken: a later
						// toggle-off finds isOn false and refunds nothing.
						m_boosterButtons [i].usingFree = false;
						m_boosterButtons [i].isOn = false;
						if (m_boosterButtons [i].toggle != null) {
							// Starting value for the switch; it is kept only if the booster kind
							// matches none of the cases.
							Sony.CurrencyEffectorEnum effector = Sony.CurrencyEffectorEnum.BUYBONUSSCORE;
							switch (m_boosterButtons [i].booster) {
							case Booster.ExtraTime:
								preBoosters [0] = m_boosterButtons [i].toggle.isOn;
								effector = Sony.CurrencyEffectorEnum.BUYEXTRATIME;
								break;
							case Booster.SuperFill:
								preBoosters [1] = m_boosterButtons [i].toggle.isOn;
								effector = Sony.CurrencyEffectorEnum.BUYSUPERFILL;
								break;
							case Booster.BonusScore:
								preBoosters [2] = m_boosterButtons [i].toggle.isOn;
								effector = Sony.CurrencyEffectorEnum.BUYBONUSSCORE;
								break;
							case Booster.DoubleBoxes:
								preBoosters [3] = m_boosterButtons [i].toggle.isOn;
								effector = Sony.CurrencyEffectorEnum.BUYDOUBLEBOXES;
								break;
							case Booster.RainbowQueue:
								preBoosters [4] = m_boosterButtons [i].toggle.isOn;
								effector = Sony.CurrencyEffectorEnum.BUYRAINBOWQUEUE;
								break;
							}
							if (m_boosterButtons [i].toggle.isOn) {
								Sony.Analytics.VirtualTransactionEvent(m_boosterButtons[i].name, 1, CurrencyTypeEnum.COINS, m_boosterButtons[i].price);
								Sony.Analytics.CurrencyEvent(CurrencyTypeEnum.COINS, effector, m_boosterButtons[i].price);
							}
						}
					}
				}

				PlayEvent(levelIndex, preBoosters);
			}
		}

		/// <summary>
		/// Turns off every active toggle and calls onClick for it so its cost is returned, then
		/// raises CancelEvent. Nothing happens while input is disabled or when CancelEvent has no
		/// listener.
		/// </summary>
		protected virtual void OnCloseClicked()
		{
			if(IsInputDisabled)
			{
				return;
			}

			if(CancelEvent != null)
			{
				for (int i = 0; i < m_boosterButtons.Length; i++) {
					if (m_boosterButtons [i].toggle != null) {
						if (m_boosterButtons [i].toggle.isOn) {
							m_boosterButtons [i].toggle.isOn = false;
							// If the toggle listener already handled the change, isOn is now false
							// and this call does nothing; if the listeners were removed, this call
							// does the refund.
							onClick (i, m_boosterButtons [i].toggle.isOn);
						}
					}
				}

				CancelEvent();
			}
		}

		bool AlwaysTrueDelegate() {
			return true;
		}

		/// <summary>
		/// Blocks confirm and close for the given number of seconds, but only when it is run with
		/// StartCoroutine.
		/// </summary>
		protected IEnumerator DisableInputForTime(float time = 1f)
		{
			m_isInputDisabled = true;

			yield return new WaitForSeconds(time);

			m_isInputDisabled = false;
		}

		/// <summary>
		/// InitPopup runs before the base intro handling so the popup content is filled in first.
		/// </summary>
		protected override void OnIntroStart ()
		{
			InitPopup ();
			base.OnIntroStart ();
		}

		/// <summary>
		/// Button listeners are attached only once the intro has finished, so clicks during the
		/// intro never reach the handlers. OnOutroEnd removes them again so repeated showings don't
		/// stack them.
		/// </summary>
		protected override void OnIntroEnd()
		{
			DoResetSocialPanel(true);
			if(confirmButton)
			{
				confirmButton.onClick.AddListener(OnConfirmClicked);
			}

			if(closeButton)
			{
				closeButton.onClick.AddListener(OnCloseClicked);
			}

			m_leftCharacterSelectButton.onClick.AddListener(HandleLeftButtonClicked);
			m_rightCharacterSelectButton.onClick.AddListener(HandleRightButtonClicked);

			base.OnIntroEnd();
		}

		/// <summary>
		/// Drops the toggle listeners when the outro begins, so toggle changes from then on no
		/// longer charge or refund. Clearing m_didInit lets the next InitPopup attach them again.
		/// </summary>
		protected override void OnOutroStart()
		{
			m_didInit = false;
			for (int i = 0; i < m_boosterButtons.Length; i++) {
				m_boosterButtons [i].toggle.onValueChanged.RemoveAllListeners ();
			}
		}

		protected override void OnOutroEnd()
		{
			m_didInit = false;
			if(confirmButton)
			{
				confirmButton.onClick.RemoveListener(OnConfirmClicked);
			}

			if(closeButton)
			{
				closeButton.onClick.RemoveListener(OnCloseClicked);
			}

			m_leftCharacterSelectButton.onClick.RemoveListener(HandleLeftButtonClicked);
			m_rightCharacterSelectButton.onClick.RemoveListener(HandleRightButtonClicked);

			Localization.LanguageChangeEvent -= UpdateLevelIndexText;
			base.OnOutroEnd();
		}
		private void ResetSocialPanel(){
			DoResetSocialPanel(false);
		}
		private void DoResetSocialPanel(bool isFromInit){
			StartCoroutine(DoResetSocialPanelCo(isFromInit));
		}

		private IEnumerator DoResetSocialPanelCo(bool isFromInit){
			if(isFromInit == false){
				yield return new WaitForSeconds(1f);
			}
		}

		protected void UpdateLevelIndexText()
		{
		}
		
		/// <summary>
		/// Refreshes the character UI. The centre text shows the CharacterService level plus one,
		/// so level 0 reads as 1. The animator gets the character's index (HIFIVE 0, JAILBREAK 1,
		/// GENE 2), and the default tooltip becomes that character's description. The side texts
		/// show the fixed numbers 5 and 11.
		/// </summary>
		private void UpdatePopupForActiveCharacter()
		{
			m_centerCharacterLevelText.text = string.Format (Localization.GetText ("Collection_LevelText"), CharacterService.GetCharacterLevel () + 1);
			switch (saveService.playerData.activeCharacter) {
				case CharacterEnum.HIFIVE:
					m_characterAnimator.SetInteger ("CharaterSelected", 0);
					m_defaultTooltip = Localization.GetText ("HiFive_SuperDescription");
					break;
				case CharacterEnum.GENE:
					m_characterAnimator.SetInteger ("CharaterSelected", 2);
					m_defaultTooltip = Localization.GetText ("Gene_SuperDescription");
					break;
				case CharacterEnum.JAILBREAK:
					m_characterAnimator.SetInteger ("CharaterSelected", 1);
					m_defaultTooltip = Localization.GetText ("JailBreak_SuperDescription");
					break;
			}
			tooltipText.text = m_defaultTooltip;
			m_leftCharacterUnlockLevelText.text = string.Format (Localization.GetText ("Collection_LevelText"), 5);
			m_rightCharacterUnlockLevelText.text = string.Format (Localization.GetText ("Collection_LevelText"), 11);
		}
		
		/// <summary>
		/// Steps between HIFIVE and GENE. HIFIVE or JAILBREAK move to GENE only if GENE is
		/// unlocked; GENE always returns to HIFIVE. The UI refreshes only when the character
		/// actually changes.
		/// </summary>
		private void HandleLeftButtonClicked () {
			bool isChanged = false;
			switch (saveService.playerData.activeCharacter) {
				case CharacterEnum.HIFIVE:
					if (CharacterService.IsCharacterUnlocked(CharacterEnum.GENE)) {
						isChanged = true;
						saveService.playerData.activeCharacter = CharacterEnum.GENE;
					}
					break;
				case CharacterEnum.GENE:
					isChanged = true;
					saveService.playerData.activeCharacter = CharacterEnum.HIFIVE;
					break;
				case CharacterEnum.JAILBREAK:
					if (CharacterService.IsCharacterUnlocked(CharacterEnum.GENE)) {
						isChanged = true;
						saveService.playerData.activeCharacter = CharacterEnum.GENE;
					}
					break;
			}
			if (isChanged) {
				UpdatePopupForActiveCharacter ();
			}
		}
		
		/// <summary>
		/// Mirrors the left button using JAILBREAK: HIFIVE or GENE move to it if it is unlocked,
		/// and JAILBREAK always returns to HIFIVE.
		/// </summary>
		private void HandleRightButtonClicked () {
			bool isChanged = false;
			switch (saveService.playerData.activeCharacter) {
				case CharacterEnum.HIFIVE:
					if (CharacterService.IsCharacterUnlocked(CharacterEnum.JAILBREAK)) {
						isChanged = true;
						saveService.playerData.activeCharacter = CharacterEnum.JAILBREAK;
					}
					break;
				case CharacterEnum.GENE:
					if (CharacterService.IsCharacterUnlocked(CharacterEnum.JAILBREAK)) {
						isChanged = true;
						saveService.playerData.activeCharacter = CharacterEnum.JAILBREAK;
					}
					break;
				case CharacterEnum.JAILBREAK:
					isChanged = true;
					saveService.playerData.activeCharacter = CharacterEnum.HIFIVE;
					break;
			}
			if (isChanged) {
				UpdatePopupForActiveCharacter ();
			}
		}

		/// <summary>
		/// Fetched from the service loader on first use, then cached.
		/// </summary>
		EmojiCharacterService CharacterService
		{
			get
			{
				if(m_characterService == null)
				{
					m_characterService = BaseServiceLoader.Get.GetService<EmojiCharacterService>();
				}
				return m_characterService;
			}
		}
	}
}
