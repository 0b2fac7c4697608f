/*
 * Edits the settings of a PacPopLevelData level by keeping each value in the level data and its
 * on-screen widget in step, through private properties that clamp or default the value as it is
 * set. Bind wires input fields, buttons, dropdowns and tab toggles to handlers and seeds defaults,
 * Unbind removes those listeners, and Load pushes a loaded level's values back through the same
 * properties and resyncs the dropdowns. The game-type property decides which segment controls,
 * side panels, fruit and baby objects, segment separator and draw line are shown. Public methods
 * called from UI events cycle counters and rotation names with wrap-around, or map a dropdown
 * index to an enum name. The segment separator and the ghost draw line share the board and the
 * segment size, and Load sets the segment size before calling their Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuameVio;
using QuameVio.Snuggle;
using QuameVio.BubbleShooter.LevelEditor;

namespace QuameVio.Emoji
{
    public class PacPopLevelEditor : GenericLevelEditor<PacPopLevelData>
    {
		/// <summary>
		/// Serves as both the lower and the upper clamp in SegmentSize, so every stored segment
		/// size is 10. It is also the number of championship release rows that
		/// SetChampionDropDownsToLoadedValues pads the list up to.
		/// </summary>
		private const int DEFAULT_SEGMENT_SIZE = 10;
		private const int DEFAULT_SEGMENT_BUBBLE_ADDITIONS = 0;
		/// <summary>
		/// Written through SuperChompClearCounterSize in Bind. That setter clamps to 0 to 1, so
		/// 0.25 passes unchanged.
		/// </summary>
		private const float DEFAULT_SUPER_SIZE = 0.25f;
		/// <summary>
		/// The same 0 to 1 clamp applies in PowerPelletFillRate, so 0.33 is stored as it is and
		/// shown through float ToString.
		/// </summary>
		private const float DEFAULT_POWER_PELLET_FILL_RATE = 0.33f;
		/// <summary>
		/// Starting duration set in Bind. The duration button then cycles it 3, 4, up to 9, then
		/// back to 1.
		/// </summary>
		private const int DEFAULT_POWER_PELLET = 3;

		/// <summary>
		/// Top of the cycle in ButtonClickPowerPelletDuration: a step from 9 gives 10, which wraps
		/// back to 1.
		/// </summary>
		private const int POWER_PELLET_DURATION_MAX = 9;
		private const int GHOST_RELEASE_DURATION_MAX = 12;
		/// <summary>
		/// Equals the literal 6 at which the HowOften buttons and the championship throw-delay
		/// button wrap.
		/// </summary>
		private const int HOW_OFTEN_BOSS_ROTATION_MAX = 6;
		/// <summary>
		/// Equals the literal 12 at which the HowMuch buttons wrap.
		/// </summary>
		private const int HOW_MUCH_BOSS_ROTATION_MAX = 12;
	


		//---Title Text---//
		[SerializeField] private Dropdown m_gameTypeDropDown;
		/// <summary>
		/// Its caption text, not its index, is parsed into SuperType, so the option labels must
		/// spell the enum names exactly.
		/// </summary>
		[SerializeField] private Dropdown m_superTypeDropDown;

		[SerializeField] private InputField m_segmentSize;         // Name of thing on screen
		[SerializeField] private Button m_segmentPlusButton;       // Name of thing on screen
		[SerializeField] private Button m_segmentMinusButton;      // Name of thing on screen
		[SerializeField] private InputField m_segmentBubbleAdditionsText;         // Name of thing on screen
		[SerializeField] private Button m_segmentBubbleAdditionsPlusButton;       // Name of thing on screen
		[SerializeField] private Button m_segmentBubbleAdditionsMinusButton;      // Name of thing on screen
		/// <summary>
		/// Gets the board in Bind and its SegmentSize from the SegmentSize setter. Its visibility
		/// and ghost-house flag come from the game-type switch, and Load calls its Init.
		/// </summary>
		[SerializeField] private SegmentSeparator m_segmentSeparator;
		/// <summary>
		/// Edits are parsed as a float when editing ends and clamped to 0 to 1 before the text is
		/// rewritten.
		/// </summary>
		[SerializeField] private InputField m_superChompClearCountText;
		/// <summary>
		/// Enabled only for Rescue and for the default branch of the game-type switch.
		/// </summary>
		[SerializeField] private GameObject[] m_babyGameObjects;
		/// <summary>
		/// Enabled only for Championship and for the default branch of the game-type switch.
		/// </summary>
		[SerializeField] private GameObject[] m_fruitGameObjects;

		//---Ghost Attack---//
		[SerializeField] private Toggle m_ghostAttackPanelTab;
		/// <summary>
		/// Every game-type branch makes this inactive. Only the ghost attack tab toggle, and Load's
		/// resync of it, turns it on.
		/// </summary>
		[SerializeField] private RectTransform m_ghostAttackPanel;

		/// <summary>
		/// The rotation Text fields mirror the rotation strings in levelData. Each rotation
		/// property writes both, so these fields are display only and are never read back.
		/// </summary>
		[SerializeField][Space(5f)][Header("Ghost attack panel values")] Text m_smallBossRotation1Field;
		[SerializeField] Text m_smallBossRotation2Field;
		[SerializeField] Text m_smallBossRotation3Field;
		[SerializeField] Text m_smallBossRotation4Field;
		[SerializeField] Text m_medBossRotation2Field;
		[SerializeField] Text m_medBossRotation3Field;
		[SerializeField] Text m_medBossRotation4Field;
		[SerializeField] Text m_bigBossRotation3Field;
		[SerializeField] Text m_bigBossRotation4Field;
		/// <summary>
		/// The HowMany fields show the HowMuch values. The small boss uses slots 1 to 4, the medium
		/// boss 2 to 4 and the big boss 3 and 4, matching the switch cases in the getters and
		/// setters.
		/// </summary>
		[SerializeField] Text m_smallBossHowMany1Field;
		[SerializeField] Text m_smallBossHowMany2Field;
		[SerializeField] Text m_smallBossHowMany3Field;
		[SerializeField] Text m_smallBossHowMany4Field;
		[SerializeField] Text m_medBossHowMany2Field;
		[SerializeField] Text m_medBossHowMany3Field;
		[SerializeField] Text m_medBossHowMany4Field;
		[SerializeField] Text m_bigBossHowMany3Field;
		[SerializeField] Text m_bigBossHowMany4Field;
		[SerializeField] Text m_smallBossHowOften1Field;
		[SerializeField] Text m_smallBossHowOften2Field;
		[SerializeField] Text m_smallBossHowOften3Field;
		[SerializeField] Text m_smallBossHowOften4Field;
		[SerializeField] Text m_medBossHowOften2Field;
		[SerializeField] Text m_medBossHowOften3Field;
		[SerializeField] Text m_medBossHowOften4Field;
		[SerializeField] Text m_bigBossHowOften3Field;
		[SerializeField] Text m_bigBossHowOften4Field;

		//---Championship mode---//
		[SerializeField] [Header("Championship mode Panel.")][Space(5f)] Toggle m_championshipModePanelTab;  
		[SerializeField] private RectTransform m_championshipModePanel;     // Reference to Championship panel
		/// <summary>
		/// Parsed as a float when editing ends, clamped to 0 to 1 by PowerPelletFillRate, then
		/// rewritten with the stored value.
		/// </summary>
		[SerializeField] private InputField m_powerPelletFillRate;
		/// <summary>
		/// Display only, written by the PowerPelletDuration setter.
		/// </summary>
		[SerializeField] private Text m_powerPelletDuration;
		[SerializeField] private Text m_ghostReleaseRate;
		/// <summary>
		/// Laid out three per release row, in left, center, right order. Dropdown i maps to row i /
		/// 3 and side i % 3, so dropdown 7 is row 2, center.
		/// </summary>
		[SerializeField] private Dropdown[] m_ghostTypeDropDownList;
		/// <summary>
		/// One text per release row, showing that row's throwsInBetween. Entry i here is row i of
		/// GhostReleaseSettings.
		/// </summary>
		[SerializeField] private Text[] m_ghostTypeTextThrowDelay;
		/// <summary>
		/// Gets the board in Bind, the segment size from the SegmentSize setter, and the loaded
		/// data plus Init in Load. It is visible only in Championship mode.
		/// </summary>
		[SerializeField] private ChampGhostEditorDrawLine m_champGhostEditorDrawLine;

		//---Common---//
		[SerializeField] [Header("Common")][Space(5f)] Dropdown[] m_inGameBoosters;
		[SerializeField] Dropdown[] m_preGameBoosters;

        protected override void Bind()
        {
			// These lambdas ignore the index that onValueChanged passes and hand over the whole
			// dropdown, because the handlers read the caption text. Being anonymous, they cannot
			// be removed one by one, so Unbind clears these events with RemoveAllListeners.
			m_gameTypeDropDown.onValueChanged.AddListener(a => HandleDropDownChange(m_gameTypeDropDown));
			m_superTypeDropDown.onValueChanged.AddListener(a => HandleSuperDropDownChange(m_superTypeDropDown));

			// onEndEdit fires once editing finishes, so a value is parsed and clamped only when
			// the field is left or submitted, not on every keystroke.
			m_segmentSize.onEndEdit.AddListener(HandleSegmentSizeChange);
			m_segmentPlusButton.onClick.AddListener(OnPlusButtonClicked);
			m_segmentMinusButton.onClick.AddListener(OnMinusButtonClicked);

			m_segmentBubbleAdditionsText.onEndEdit.AddListener(HandleBubbleAdditionsSizeChange);
			m_segmentBubbleAdditionsPlusButton.onClick.AddListener(OnBubbleAdditionsPlusButtonClicked);
			m_segmentBubbleAdditionsMinusButton.onClick.AddListener(OnBubbleAdditionsMinusButtonClicked);

			m_superChompClearCountText.onEndEdit.AddListener(HandleSuperChompClearCounterChange);
			m_powerPelletFillRate.onEndEdit.AddListener(HandlePowerPelletFillRateChange);

			//-Defaults
			CurrentGameType = GameType.Default;
			CurrentSuperType = SuperType.SuperChomp;
			SegmentSize = DEFAULT_SEGMENT_SIZE;
			// The literal 0 lies inside the 0 to 99 clamp of SegmentBubbleAdditions.
			SegmentBubbleAdditions = 0;
			SuperChompClearCounterSize = DEFAULT_SUPER_SIZE;
			// Each rotation starts as the Random_Once name, the same value the rotation setters
			// put in place of null or empty strings.
			SmallBossRotation1 = GhostBossRotations.Random_Once.ToString();
			SmallBossRotation2 = GhostBossRotations.Random_Once.ToString();
			SmallBossRotation3 = GhostBossRotations.Random_Once.ToString();
			SmallBossRotation4 = GhostBossRotations.Random_Once.ToString();
			MedBossRotation2 = GhostBossRotations.Random_Once.ToString();
			MedBossRotation3 = GhostBossRotations.Random_Once.ToString();
			MedBossRotation4 = GhostBossRotations.Random_Once.ToString();
			BigBossRotation3 = GhostBossRotations.Random_Once.ToString();
			BigBossRotation4 = GhostBossRotations.Random_Once.ToString();
		
			PowerPelletFillRate = DEFAULT_POWER_PELLET_FILL_RATE;
			PowerPelletDuration = DEFAULT_POWER_PELLET;
			// Pads GhostReleaseSettings to ten rows and resets the championship dropdowns and
			// throw-delay texts to their first state.
			SetChampionDropDownsToDefaults();
			// Writes the three in-game and three pre-game default booster names and syncs all six
			// booster dropdowns.
			SetBoostersDropDownsToDefaults();



			//-Set up segment separator, must be called prior to loading new levels
			m_segmentSeparator.board = board;

			//-Set up champ ghost editor draw class.
			m_champGhostEditorDrawLine.board = board;
			// The draw class works on a fresh level data object until Load hands it the loaded
			// one.
			m_champGhostEditorDrawLine.levelData = new PacPopLevelData();
			
			// Base binding runs after the defaults and the separator's board are in place.
			base.Bind();

			// Each tab only shows or hides its own panel. Whether a tab can be clicked is set in
			// the game-type switch.
			m_ghostAttackPanelTab.onValueChanged.AddListener(OnGhostAttackTabValueChanged);
			m_championshipModePanelTab.onValueChanged.AddListener(OnChampionshipModeTabValueChanged);
        }

		protected override void Unbind()
		{
			// RemoveAllListeners is needed because the lambdas added in Bind were never stored. It
			// drops every runtime listener on these two dropdowns, not just the ones Bind added.
			m_gameTypeDropDown.onValueChanged.RemoveAllListeners();
			m_superTypeDropDown.onValueChanged.RemoveAllListeners();

			// Method-group listeners can be removed one by one, because a delegate built again
			// from the same method and target compares equal.
			m_segmentSize.onEndEdit.RemoveListener(HandleSegmentSizeChange);
			m_segmentPlusButton.onClick.RemoveListener(OnPlusButtonClicked);
			m_segmentMinusButton.onClick.RemoveListener(OnMinusButtonClicked);

			m_segmentBubbleAdditionsText.onEndEdit.RemoveListener(HandleBubbleAdditionsSizeChange);
			m_segmentBubbleAdditionsPlusButton.onClick.RemoveListener(OnBubbleAdditionsPlusButtonClicked);
			m_segmentBubbleAdditionsMinusButton.onClick.RemoveListener(OnBubbleAdditionsMinusButtonClicked);

			m_superChompClearCountText.onEndEdit.RemoveListener(HandleSuperChompClearCounterChange);

			m_ghostAttackPanelTab.onValueChanged.RemoveListener(OnGhostAttackTabValueChanged);
			m_championshipModePanelTab.onValueChanged.RemoveListener(OnChampionshipModeTabValueChanged);

			m_powerPelletFillRate.onEndEdit.RemoveListener(HandlePowerPelletFillRateChange);

			// Base unbinding runs only after all local listeners are removed.
			base.Unbind();
		}

		//-Ghost boss rotation related buttons in UI panels (this is set using playmaker events)-//
		public void ButtonClickSmallBossRotation(int rotationIndex)
		{
			// Boss number 1 is the small boss, with rotation slots 1 to 4. Any other slot ends in
			// a logged error in SetBossRotation.
			SetBossRotationFromButtonClick(1, rotationIndex); 
		}

		public void ButtonClickMedBossRotation(int rotationIndex)
		{
			// Boss number 2 accepts rotation slots 2 to 4 only.
			SetBossRotationFromButtonClick(2, rotationIndex);
		}

		public void ButtonClickBigBossRotation(int rotationIndex)
		{
			// Boss number 3 accepts rotation slots 3 and 4 only.
			SetBossRotationFromButtonClick(3, rotationIndex);
		}

		public void ButtonClickPowerPelletDuration()
		{
			// Cycles 1 to 9: from 9 the step gives 10, which wraps to 1. A stored 0 steps straight
			// to 1, and a negative value such as -5 steps to -4 and is then raised to 1.
			PowerPelletDuration = PowerPelletDuration + 1;
			if (PowerPelletDuration > POWER_PELLET_DURATION_MAX)
			{
				PowerPelletDuration = 1;
			}
			// Catches durations below 1 that came in with loaded data, because the
			// PowerPelletDuration setter itself does not clamp.
			if (PowerPelletDuration < 1)
			{
				PowerPelletDuration = 1;
			}
			
		}

		//-Championship mode related drop downs (not using playmaker)-//
		public void ChampionshipGhostTypeDropDownChanged_1_Left(int newValue)
		{
			// Row indices are zero based, so the handler named _1 writes row 0. The second
			// argument, 0, 1 or 2, picks left, center or right.
			SetChampionshipTypeDropDownValue(0, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_1_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(0, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_1_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(0, 2, newValue);
		}

		/// <summary>
		/// Throw-delay buttons carry no value; each click advances that row's count by one and
		/// wraps.
		/// </summary>
		public void ChampionGhostTypeThrowDelayChanged_1()
		{
			SetChampionshipTypeThrowDelay(0);
		}

		public void ChampionshipGhostTypeDropDownChanged_2_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(1, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_2_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(1, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_2_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(1, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_2()
		{
			SetChampionshipTypeThrowDelay(1);
		}

		public void ChampionshipGhostTypeDropDownChanged_3_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(2, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_3_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(2, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_3_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(2, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_3()
		{
			SetChampionshipTypeThrowDelay(2);
		}

		public void ChampionshipGhostTypeDropDownChanged_4_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(3, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_4_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(3, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_4_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(3, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_4()
		{
			SetChampionshipTypeThrowDelay(3);
		}

		public void ChampionshipGhostTypeDropDownChanged_5_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(4, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_5_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(4, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_5_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(4, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_5()
		{
			SetChampionshipTypeThrowDelay(4);
		}

		public void ChampionshipGhostTypeDropDownChanged_6_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(5, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_6_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(5, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_6_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(5, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_6()
		{
			SetChampionshipTypeThrowDelay(5);
		}

		public void ChampionshipGhostTypeDropDownChanged_7_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(6, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_7_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(6, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_7_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(6, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_7()
		{
			SetChampionshipTypeThrowDelay(6);
		}

		public void ChampionshipGhostTypeDropDownChanged_8_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(7, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_8_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(7, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_8_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(7, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_8()
		{
			SetChampionshipTypeThrowDelay(7);
		}

		public void ChampionshipGhostTypeDropDownChanged_9_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(8, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_9_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(8, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_9_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(8, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_9()
		{
			SetChampionshipTypeThrowDelay(8);
		}

		public void ChampionshipGhostTypeDropDownChanged_10_Left(int newValue)
		{
			SetChampionshipTypeDropDownValue(9, 0, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_10_Center(int newValue)
		{
			SetChampionshipTypeDropDownValue(9, 1, newValue);
		}

		public void ChampionshipGhostTypeDropDownChanged_10_Right(int newValue)
		{
			SetChampionshipTypeDropDownValue(9, 2, newValue);
		}

		public void ChampionGhostTypeThrowDelayChanged_10()
		{
			SetChampionshipTypeThrowDelay(9);
		}

		private void SetChampionshipTypeDropDownValue(int index, int direction, int newValue)
		{
			// Index-to-name mapping uses the enum order from Enum.GetValues, the same list the
			// dropdowns are filled with, so dropdown index n stores the nth ChampionshipGhostTypes
			// name.
			List<string> dropDownOptions = new List<string>(GetGhostDropDownOptions);

			// A direction other than 0, 1 or 2 changes nothing.
			switch (direction)
			{
				case 0:
					// The row must already exist; padding guarantees rows 0 to 9. A newValue
					// outside the option list throws ArgumentOutOfRangeException from the List
					// indexer.
					levelData.GhostReleaseSettings[index].leftReleaseGhost = dropDownOptions[newValue];
					break;

				case 1:
					levelData.GhostReleaseSettings[index].centerReleaseGhost = dropDownOptions[newValue];
					break;

				case 2:
					levelData.GhostReleaseSettings[index].rightReleaseGhost = dropDownOptions[newValue];
					break;
			}
		}

		/// <summary>
		/// Slot numbers in these handler names are one based, while the helper takes the zero-based
		/// slots 0 to 2.
		/// </summary>
		public void InGameBoosterDropDownChanged1(int newValue)
		{
			SetInGameBoosterDropDownValue(0, newValue);
		}

		public void InGameBoosterDropDownChanged2(int newValue)
		{
			SetInGameBoosterDropDownValue(1, newValue);
		}

		public void InGameBoosterDropDownChanged3(int newValue)
		{
			SetInGameBoosterDropDownValue(2, newValue);
		}

		//-Ghost attack boss related settings that are not affected by playmaker--//
		public void ButtonClickSmallBossHowMuch(int rotationIndex)
		{
			// A slot the small boss does not have reads as 1 and is ignored by the setter, so
			// clicking it changes nothing.
			int value = GetSmallBossRotationHowMuch(rotationIndex);
			value++;
			// Cycles 1 to 12: 12 plus one wraps to 1, and a stored 0 steps straight to 1.
			if (value > 12)
			{
				value = 1;
			}

			SetSmallBossRotationHowMuch(rotationIndex, value);
		}

		public void ButtonClickSmallBossHowOften(int rotationIndex)
		{
			int value = GetSmallBossRotationHowOften(rotationIndex);
			value++;
			// Cycles 1 to 6, so 6 becomes 7 and wraps to 1.
			if (value > 6)
			{
				value = 1;
			}

			SetSmallBossRotationHowOften(rotationIndex, value);
		}

		public void ButtonClickMedBossHowMuch(int rotationIndex)
		{
			// The medium boss accepts slots 2 to 4. Slot 1 reads the fallback 1, steps to 2, and
			// the setter then discards the result.
			int value = GetMedBossRotationHowMuch(rotationIndex);
			value++;
			if (value > 12)
			{
				value = 1;
			}
			
			SetMedBossRotationHowMuch(rotationIndex, value);
		}

		public void ButtonClickMedBossHowOften(int rotationIndex)
		{
			int value = GetMedBossRotationHowOften(rotationIndex);
			value++;
			if (value > 6)
			{
				value = 1;
			}
			
			SetMedBossRotationHowOften(rotationIndex, value);
		}

		public void ButtonClickBigBossHowMuch(int rotationIndex)
		{
			// The big boss accepts slots 3 and 4 only; other slots read 1 and are discarded on
			// write.
			int value = GetBigBossRotationHowMuch(rotationIndex);
			value++;
			if (value > 12)
			{
				value = 1;
			}
			
			SetBigBossRotationHowMuch(rotationIndex, value);
		}
		
		public void ButtonClickBigBossHowOften(int rotationIndex)
		{
			int value = GetBigBossRotationHowOften(rotationIndex);
			value++;
			if (value > 6)
			{
				value = 1;
			}
			
			SetBigBossRotationHowOften(rotationIndex, value);
		}

		public int GetSmallBossRotationHowOften(int index)
		{
			switch (index)
			{
				case 1:
					return levelData.SmallBossRotationHowOften1;
				case 2:
					return levelData.SmallBossRotationHowOften2;
				case 3:
					return levelData.SmallBossRotationHowOften3;
				case 4:
					return levelData.SmallBossRotationHowOften4;
			}

			// Fallback for any slot outside this boss's range. It equals the bottom of the button
			// cycles.
			return 1;
		}

		public void SetSmallBossRotationHowOften(int index, int newValue)
		{
			switch (index)
			{
				case 1:
					levelData.SmallBossRotationHowOften1 = newValue;
					// The data and the on-screen text are written together. Values are stored
					// unclamped, so a loaded 20 shows as 20 until a click steps it to 21 and wraps
					// it to 1.
					m_smallBossHowOften1Field.text = newValue.ToString();
					break;
				case 2:
					levelData.SmallBossRotationHowOften2 = newValue;
					m_smallBossHowOften2Field.text = newValue.ToString();
					break;
				case 3:
					levelData.SmallBossRotationHowOften3 = newValue;
					m_smallBossHowOften3Field.text = newValue.ToString();
					break;
				case 4:
					levelData.SmallBossRotationHowOften4 = newValue;
					m_smallBossHowOften4Field.text = newValue.ToString();
					break;
			}
		}

		public int GetMedBossRotationHowOften(int index)
		{
			switch (index)
			{
				case 2:
					return levelData.MedBossRotationHowOften2;
				case 3:
					return levelData.MedBossRotationHowOften3;
				case 4:
					return levelData.MedBossRotationHowOften4;
			}

			// Fallback for slots outside 2 to 4.
			return 1;
		}

		public void SetMedBossRotationHowOften(int index, int newValue)
		{
			switch (index)
			{
				case 2:
					levelData.MedBossRotationHowOften2 = newValue;
					m_medBossHowOften2Field.text = newValue.ToString();
					break;
				case 3:
					levelData.MedBossRotationHowOften3 = newValue;
					m_medBossHowOften3Field.text = newValue.ToString();
					break;
				case 4:
					levelData.MedBossRotationHowOften4 = newValue;
					m_medBossHowOften4Field.text = newValue.ToString();
					break;
			}
		}

		/// <summary>
		/// Only slots 3 and 4 exist for the big boss.
		/// </summary>
		public int GetBigBossRotationHowOften(int index)
		{
			switch (index)
			{
				case 3:
					return levelData.BigBossRotationHowOften3;
				case 4:
					return levelData.BigBossRotationHowOften4;
			}

			return 1;
		}

		public void SetBigBossRotationHowOften(int index, int newValue)
		{
			switch (index)
			{
				case 3:
					levelData.BigBossRotationHowOften3 = newValue;
					m_bigBossHowOften3Field.text = newValue.ToString();
					break;
				case 4:
					levelData.BigBossRotationHowOften4 = newValue;
					m_bigBossHowOften4Field.text = newValue.ToString();
					break;
			}
		}

		public int GetSmallBossRotationHowMuch(int index)
		{
			switch (index)
			{
				case 1:
					return levelData.SmallBossRotationHowMuch1;
				case 2:
					return levelData.SmallBossRotationHowMuch2;
				case 3:
					return levelData.SmallBossRotationHowMuch3;
				case 4:
					return levelData.SmallBossRotationHowMuch4;
			}

			return 1;
		}

		public void SetSmallBossRotationHowMuch(int index, int newValue)
		{
			switch (index)
			{
				case 1:
					levelData.SmallBossRotationHowMuch1 = newValue;
					// The HowMany Text field shows the HowMuch value for the same slot.
					m_smallBossHowMany1Field.text = newValue.ToString();
					break;
				case 2:
					levelData.SmallBossRotationHowMuch2 = newValue;
					m_smallBossHowMany2Field.text = newValue.ToString();
					break;
				case 3:
					levelData.SmallBossRotationHowMuch3 = newValue;
					m_smallBossHowMany3Field.text = newValue.ToString();
					break;
				case 4:
					levelData.SmallBossRotationHowMuch4 = newValue;
					m_smallBossHowMany4Field.text = newValue.ToString();
					break;
			}
		}

		public int GetMedBossRotationHowMuch(int index)
		{
			switch (index)
			{
				case 2:
					return levelData.MedBossRotationHowMuch2;
				case 3:
					return levelData.MedBossRotationHowMuch3;
				case 4:
					return levelData.MedBossRotationHowMuch4;
			}

			return 1;
		}

		public void SetMedBossRotationHowMuch(int index, int newValue)
		{
			switch (index)
			{	
				case 2:
					levelData.MedBossRotationHowMuch2 = newValue;
					m_medBossHowMany2Field.text = newValue.ToString();
					break;
				case 3:
					levelData.MedBossRotationHowMuch3 = newValue;
					m_medBossHowMany3Field.text = newValue.ToString();
					break;
				case 4:
					levelData.MedBossRotationHowMuch4 = newValue;
					m_medBossHowMany4Field.text = newValue.ToString();
					break;
			}
		}

		public int GetBigBossRotationHowMuch(int index)
		{
			switch (index)
			{
				case 3:
					return levelData.BigBossRotationHowMuch3;
				case 4:
					return levelData.BigBossRotationHowMuch4;
			}

			return 1;
		}

		public void SetBigBossRotationHowMuch(int index, int newValue)
		{
			switch (index)
			{
				case 3:
					levelData.BigBossRotationHowMuch3 = newValue;
					m_bigBossHowMany3Field.text = newValue.ToString();
					break;
				case 4:
					levelData.BigBossRotationHowMuch4 = newValue;
					m_bigBossHowMany4Field.text = newValue.ToString();
					break;
			}
		}

		private void SetInGameBoosterDropDownValue(int index, int newValue)
		{
			// Same mapping as the ghost dropdowns: index n takes the nth name of
			// EditorBoosterTypesInGame in Enum.GetValues order.
			List<string> dropDownOptions = new List<string>(GetInGameBoosterDropDownOptions);

			switch (index)
			{
				case 0:
					// The before and after values go to the Unity console on every change.
					Debug.Log("(Before) - levelData.InGameBooster1 = " + levelData.InGameBooster1 + ". newValue = " + newValue);
					levelData.InGameBooster1 = dropDownOptions[newValue];
					Debug.Log("(After) - levelData.InGameBooster1 = " + levelData.InGameBooster1);
					break;

				case 1:
					Debug.Log("(Before) - levelData.InGameBooster2 = " + levelData.InGameBooster2 + ". newValue = " + newValue);
					levelData.InGameBooster2 = dropDownOptions[newValue];
					Debug.Log("(After) - levelData.InGameBooster2 = " + levelData.InGameBooster2);
					break;

				case 2:
					Debug.Log("(Before) - levelData.InGameBooster3 = " + levelData.InGameBooster3 + ". newValue = " + newValue);
					levelData.InGameBooster3 = dropDownOptions[newValue];
					Debug.Log("(After) - levelData.InGameBooster3 = " + levelData.InGameBooster3);
					break;
			}
		}

		/// <summary>
		/// Slot numbers are one based again; value is the dropdown's new index.
		/// </summary>
		public void PreGameBoosterDropDownChanged1(int value)
		{
			SetPreGameBoosterDropDownValue(0, value);
		}

		public void PreGameBoosterDropDownChanged2(int value)
		{
			SetPreGameBoosterDropDownValue(1, value);
		}

		public void PreGameBoosterDropDownChanged3(int value)
		{
			SetPreGameBoosterDropDownValue(2, value);
		}

		private void SetPreGameBoosterDropDownValue(int index, int newValue)
		{
			// Built fresh on every call from EditorBoosterTypesPreGame, so an out-of-range
			// newValue throws from the List indexer.
			List<string> dropDownOptions = new List<string>(GetPreGameBoosterDropDownOptions);

			switch (index)
			{
				case 0:
					Debug.Log("(Before) - levelData.PreGameBooster1 = " + levelData.PreGameBooster1 + ". newValue = " + newValue);
					levelData.PreGameBooster1 = dropDownOptions[newValue];
					Debug.Log("(After) - levelData.PreGameBooster1 = " + levelData.PreGameBooster1);
					break;
				
				case 1:
					Debug.Log("(Before) - levelData.PreGameBooster2 = " + levelData.PreGameBooster2 + ". newValue = " + newValue);
					levelData.PreGameBooster2 = dropDownOptions[newValue];
					Debug.Log("(After) - levelData.PreGameBooster2 = " + levelData.PreGameBooster2);
					break;
				
				case 2:
					Debug.Log("(Before) - levelData.PreGameBooster3 = " + levelData.PreGameBooster3 + ". newValue = " + newValue);
					levelData.PreGameBooster3 = dropDownOptions[newValue];
					Debug.Log("(After) - levelData.PreGameBooster3 = " + levelData.PreGameBooster3);
					break;
			}
		}

		private void SetChampionshipTypeThrowDelay(int index)
		{
			// Cycles throwsInBetween 1 to 6 for the given row: 6 steps to 7 and wraps to 1. The
			// new count replaces both the row's value and the text at the same index.
			int count = levelData.GhostReleaseSettings[index].throwsInBetween;
			count++;
			if (count > 6)
			{
				count = 1;
			}

			levelData.GhostReleaseSettings[index].throwsInBetween = count;

			// Needs an entry in m_ghostTypeTextThrowDelay for this row.
			m_ghostTypeTextThrowDelay[index].text = count.ToString();
		}

	

		private void SetChampionDropDownsToDefaults()
		{
			//-A new level gets the release rows a loaded level is padded with-//
			SetChampionDropDownsToLoadedValues(new PacPopLevelData());

			// Refills each dropdown's options and forces its index to 0, whatever names the padded
			// rows hold.
			if (m_ghostTypeDropDownList.Length > 0)
			{
				for (int i = 0; i < m_ghostTypeDropDownList.Length; i++)
				{
					m_ghostTypeDropDownList[i].ClearOptions();
					m_ghostTypeDropDownList[i].AddOptions(GetGhostDropDownOptions);
					m_ghostTypeDropDownList[i].value = 0;
				}
			}

			if (m_ghostTypeTextThrowDelay.Length > 0)
			{
				// The first text shows 1 and the rest show 3, matching the throw delays the
				// padding gives row 0 and later rows.
				bool isFirstTime = true;
				for (int i = 0; i < m_ghostTypeTextThrowDelay.Length; i++)
				{
					if (isFirstTime)
					{
						m_ghostTypeTextThrowDelay[i].text = 1.ToString();
					}
					else
					{
						m_ghostTypeTextThrowDelay[i].text = 3.ToString();
					}
					isFirstTime = false;
				}
			}
		}

		private void SetChampionDropDownsToLoadedValues(PacPopLevelData newLevelData)
		{
			// Empties the editor's own list and refills it from newLevelData, so the release rows
			// come only from the new data.
			levelData.GhostReleaseSettings.Clear();
			foreach (PacPopLevelData.ChampGhostReleaseSettings c in newLevelData.GhostReleaseSettings)
			{
				levelData.GhostReleaseSettings.Add(c);
			}

			// Pads to DEFAULT_SEGMENT_SIZE rows. With 4 loaded rows, j from 4 to 9 adds six rows;
			// a list that already holds 10 or more rows is left as it is.
			for (int j = 0; j < DEFAULT_SEGMENT_SIZE; j++)
			{
				if(levelData.GhostReleaseSettings.Count < j+1)
				{
					// Row 0 gets a throw delay of 1 and later rows get 3, with all three sides set
					// to NONE.
					if(j == 0)
					{
						levelData.GhostReleaseSettings.Add(PacPopLevelData.ChampGhostReleaseSettings.GetInstance(1, "NONE", "NONE", "NONE"));
					}
					else
					{
						levelData.GhostReleaseSettings.Add(PacPopLevelData.ChampGhostReleaseSettings.GetInstance(3, "NONE", "NONE", "NONE"));
					}
				}
				
			}

			if (m_ghostTypeDropDownList.Length > 0)
			{
				// xIndex is the release row and directionIndex the side, and the side advances
				// first: dropdowns 0, 1 and 2 are row 0, and dropdowns 3, 4 and 5 are row 1.
				int xIndex = 0;
				int directionIndex = 0;
				List<string> dropDownOptions = new List<string>(GetGhostDropDownOptions);
				for (int i = 0; i < m_ghostTypeDropDownList.Length; i++)
				{
					m_ghostTypeDropDownList[i].ClearOptions();
					// Options are rebuilt from the enum each time, so their positions match the
					// ones SetChampionshipTypeDropDownValue indexes.
					m_ghostTypeDropDownList[i].AddOptions(dropDownOptions);

					switch (directionIndex)
					{
						case 0:
							// IndexOf gives -1 for a stored name that is not among the
							// ChampionshipGhostTypes names.
							m_ghostTypeDropDownList[i].value = dropDownOptions.IndexOf(levelData.GhostReleaseSettings[xIndex].leftReleaseGhost);
							break;

						case 1:
							m_ghostTypeDropDownList[i].value = dropDownOptions.IndexOf(levelData.GhostReleaseSettings[xIndex].centerReleaseGhost);
							break;

						case 2:
							m_ghostTypeDropDownList[i].value = dropDownOptions.IndexOf(levelData.GhostReleaseSettings[xIndex].rightReleaseGhost);
							break;
					}

					directionIndex++;
					if (directionIndex > 2)
					{
						directionIndex = 0;
						xIndex++;
					}
				}
			}

			if (m_ghostTypeTextThrowDelay.Length > 0)
			{
				for (int i = 0; i < m_ghostTypeTextThrowDelay.Length; i++)
				{
					// Row i's count goes to text i, so there can be no more texts than rows, and
					// padding guarantees at least 10 rows.
					m_ghostTypeTextThrowDelay[i].text = levelData.GhostReleaseSettings[i].throwsInBetween.ToString();
				}
			}
		}

		private void SetBoostersDropDownsToDefaults()
		{
			// Default slots are Rainbow, SuperAim and SuperBlast in game, and ObstacleSwap,
			// SuperPellet and RainbowPellet before the game. Each is stored as the name
			// GetNameOfBooster gives for its ID.
			levelData.InGameBooster1 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorInGameBoosterTypeToID(BoosterType.EditorBoosterTypesInGame.Rainbow));
			levelData.InGameBooster2 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorInGameBoosterTypeToID(BoosterType.EditorBoosterTypesInGame.SuperAim));
			levelData.InGameBooster3 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorInGameBoosterTypeToID(BoosterType.EditorBoosterTypesInGame.SuperBlast));
			levelData.PreGameBooster1 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorPreGameBoosterTypeToID(BoosterType.EditorBoosterTypesPreGame.ObstacleSwap));
         levelData.PreGameBooster2 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorPreGameBoosterTypeToID(BoosterType.EditorBoosterTypesPreGame.SuperPellet));
			levelData.PreGameBooster3 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorPreGameBoosterTypeToID(BoosterType.EditorBoosterTypesPreGame.RainbowPellet));
			// Passing levelData itself sends these names through the same conversion Load uses and
			// syncs all six dropdowns.
			SetBoostersDropDownsToLoadedValues(levelData);
		}

		private void SetBoostersDropDownsToLoadedValues(PacPopLevelData newLevelData)
		{
			// Each stored name becomes a booster ID and then a name again, so levelData ends up
			// holding the name GetNameOfBooster returns rather than the raw loaded string.
			levelData.InGameBooster1 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorInGameBoosterTypeToID(newLevelData.InGameBooster1));
			levelData.InGameBooster2 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorInGameBoosterTypeToID(newLevelData.InGameBooster2));
			levelData.InGameBooster3 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorInGameBoosterTypeToID(newLevelData.InGameBooster3));
			levelData.PreGameBooster1 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorPreGameBoosterTypeToID(newLevelData.PreGameBooster1));
         levelData.PreGameBooster2 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorPreGameBoosterTypeToID(newLevelData.PreGameBooster2));
			levelData.PreGameBooster3 = BoosterType.GetNameOfBooster(BoosterType.ConvertEditorPreGameBoosterTypeToID(newLevelData.PreGameBooster3));
			// The dropdown index here is the enum's integer value, while the change handlers map
			// an index to a name by position in Enum.GetValues. The two agree while the enum
			// values run 0, 1, 2 and onward without gaps.
			m_inGameBoosters[0].value = (int)levelData.InGameBooster1.ToEnum<BoosterType.EditorBoosterTypesInGame>();
			m_inGameBoosters[1].value = (int)levelData.InGameBooster2.ToEnum<BoosterType.EditorBoosterTypesInGame>();
			m_inGameBoosters[2].value = (int)levelData.InGameBooster3.ToEnum<BoosterType.EditorBoosterTypesInGame>();
			m_preGameBoosters[0].value = (int)levelData.PreGameBooster1.ToEnum<BoosterType.EditorBoosterTypesPreGame>();
			m_preGameBoosters[1].value = (int)levelData.PreGameBooster2.ToEnum<BoosterType.EditorBoosterTypesPreGame>();
			m_preGameBoosters[2].value = (int)levelData.PreGameBooster3.ToEnum<BoosterType.EditorBoosterTypesPreGame>();
		}

		private List<string> GetGhostDropDownOptions
		{
			get
			{
				// Enum.GetValues returns the values sorted by their underlying number, and that
				// order fixes the option positions of every ghost dropdown.
				ChampionshipGhostTypes[] ghostValues = System.Enum.GetValues(typeof(ChampionshipGhostTypes)) as ChampionshipGhostTypes[];
				List<string> names = new List<string>();
				foreach (ChampionshipGhostTypes value in ghostValues)
				{
					names.Add(value.ToString());
				}
				// Each get returns a new list, so callers may change what they receive without
				// affecting later calls.
				return names;
			}
		}

		private List<string> GetInGameBoosterDropDownOptions
		{
			get
			{
				List<string> names = new List<string>();
				BoosterType.EditorBoosterTypesInGame[] boosterValues = System.Enum.GetValues(typeof(BoosterType.EditorBoosterTypesInGame)) as BoosterType.EditorBoosterTypesInGame[];
				foreach (BoosterType.EditorBoosterTypesInGame value in boosterValues)
				{
					names.Add(value.ToString());
				}
				return names;
			}
		}

		private List<string> GetPreGameBoosterDropDownOptions
		{
			get
			{
				List<string> names = new List<string>();
				BoosterType.EditorBoosterTypesPreGame[] boosterValues = System.Enum.GetValues(typeof(BoosterType.EditorBoosterTypesPreGame)) as BoosterType.EditorBoosterTypesPreGame[];
				foreach (BoosterType.EditorBoosterTypesPreGame value in boosterValues)
				{
					names.Add(value.ToString());
				}
				return names;
			}
		}

		private void SetBossRotationFromButtonClick(int bossIndex, int rotationIndex)
		{
			//-1. Get current rotation type //
			string rotationStateString = GetBossRotation(bossIndex, rotationIndex);
			
			//-2. Convert string to enum-//
			GhostBossRotations rotationState = rotationStateString.ToEnum<GhostBossRotations>();
			
			//-3. Get the next rotation type.
			GhostBossRotations[] rotationValues = System.Enum.GetValues(typeof(GhostBossRotations)) as GhostBossRotations[];
			// Starting at the first value means the last value, or one that matches nothing, wraps
			// to it. With values A, B and C and a current value of C, no i below 2 matches, so the
			// result stays A.
			GhostBossRotations newRotationState = rotationValues[0];
			// The loop stops one short of the end so that rotationValues[i+1] stays in bounds, and
			// it does not break on a match.
			for (int i = 0; i < rotationValues.Length-1; i++)
			{
				if (rotationValues[i] == rotationState)
				{
					newRotationState = rotationValues[i+1];
				}
			}

			// The chosen name goes through the rotation property, which writes both levelData and
			// the Text field.
			SetBossRotation(bossIndex, rotationIndex, newRotationState.ToString());
		}

		private SuperType CurrentSuperType
		{
			// SuperType is stored as a string and parsed again with ToEnum on every read.
			get { return levelData.SuperType.ToEnum<SuperType>(); }
			set
			{
				SuperType oldValue = levelData.SuperType.ToEnum<SuperType>();
				// Only the stored string changes; nothing in the UI reacts to the super type here.
				levelData.SuperType = value.ToString();
			}
		}

		private GameType CurrentGameType
		{
			get { return levelData.GameMode.ToEnum<GameType>(); }
			set
			{
				// Assigning the current value again only rewrites GameMode. The visibility switch
				// below runs only when the mode actually changes, for example from Default to
				// Rescue.
				GameType oldValue = levelData.GameMode.ToEnum<GameType>();
				levelData.GameMode = value.ToString();


				if (value != oldValue)
				{
					// Every branch sets both side panels inactive. A tab made clickable shows its
					// panel only when its toggle later fires.
					switch (value)
					{
						// Ghost attack shows the segment controls and the separator, hides the
						// draw line, fruit and babies, and makes only the ghost attack tab
						// clickable.
						case GameType.Ghost_Attack:
							//-Show segment information
							m_segmentSize.gameObject.SetActive((true));
							m_segmentBubbleAdditionsText.gameObject.SetActive(true);
							m_segmentSeparator.isVisible = true;
							m_champGhostEditorDrawLine.isVisible = false;
							HideShowFruitAndFreinds(false, false);

							//-Show custom ghost attack panel -#
							m_ghostAttackPanelTab.interactable = true;
							m_ghostAttackPanel.gameObject.SetActive(false);

							//-Disable championship mode panel. -#
							m_championshipModePanelTab.interactable = false;
							m_championshipModePanel.gameObject.SetActive(false);

							m_segmentSeparator.hasGhostHouse = false;
							break;
						// Championship is the only mode with the draw line visible and a ghost
						// house on the separator. Fruit shows and babies do not.
						case GameType.Championship:
							//-Show segment information
							m_segmentSize.gameObject.SetActive(true);
							m_segmentBubbleAdditionsText.gameObject.SetActive(true);
							m_segmentSeparator.isVisible = true;
							m_champGhostEditorDrawLine.isVisible = true;
							HideShowFruitAndFreinds(true, false);

							//-Disable ghost attack panel -#
							m_ghostAttackPanelTab.interactable = false;
							m_ghostAttackPanel.gameObject.SetActive(false);

							//-Enable championship mode panel. -#
							m_championshipModePanelTab.interactable = true;
							m_championshipModePanel.gameObject.SetActive(false);

							m_segmentSeparator.hasGhostHouse = true;
							break;
						case GameType.Rescue:
							//-Hide segment information
							m_segmentSize.gameObject.SetActive(false);
							m_segmentBubbleAdditionsText.gameObject.SetActive(false);
							m_segmentSeparator.isVisible = false;
							m_champGhostEditorDrawLine.isVisible = false;
							// Rescue shows babies but not fruit, and hides all segment controls.
							HideShowFruitAndFreinds(false, true);

							//-Disable ghost attack panel -#
							m_ghostAttackPanelTab.interactable = false;
							m_ghostAttackPanel.gameObject.SetActive(false);

							//-Disable championship mode panel. -#
							m_championshipModePanelTab.interactable = false;
							m_championshipModePanel.gameObject.SetActive(false);

							m_segmentSeparator.hasGhostHouse = false;
							break;
						case GameType.Challenge_Mode:
							//-Hide segment information
							m_segmentSize.gameObject.SetActive(false);
							m_segmentBubbleAdditionsText.gameObject.SetActive(false);
							m_segmentSeparator.isVisible = false;
							m_champGhostEditorDrawLine.isVisible = false;
							// Challenge mode hides the segment controls, the fruit and the babies
							// alike.
							HideShowFruitAndFreinds(false, false);

							//-Disable ghost attack panel -#
							m_ghostAttackPanelTab.interactable = false;
							m_ghostAttackPanel.gameObject.SetActive(false);

							//-Disable championship mode panel. -#
							m_championshipModePanelTab.interactable = false;
							m_championshipModePanel.gameObject.SetActive(false);

							m_segmentSeparator.hasGhostHouse = false;
							break;
						default:
							//-Hide segment information
							m_segmentSize.gameObject.SetActive(false);
							m_segmentBubbleAdditionsText.gameObject.SetActive(false);
							m_segmentSeparator.isVisible = false;
							m_champGhostEditorDrawLine.isVisible = false;
							// Any other mode, including Default, shows both fruit and babies with
							// the segment controls hidden.
							HideShowFruitAndFreinds(true, true);

							//-Disable ghost attack panel -#
							m_ghostAttackPanelTab.interactable = false;
							m_ghostAttackPanel.gameObject.SetActive(false);

							//-Disable championship mode panel. -#
							m_championshipModePanelTab.interactable = false;
							m_championshipModePanel.gameObject.SetActive(false);

							m_segmentSeparator.hasGhostHouse = false;
							break;
					}
				}
			}
		}

		private void HideShowFruitAndFreinds(bool fruitActive, bool babyActive)
		{
			// Fruit and baby objects are switched on their own, and each game-type branch passes
			// its own pair of flags.
			foreach (GameObject i in m_fruitGameObjects)
			{
				i.SetActive(fruitActive);
			}

			foreach (GameObject i in m_babyGameObjects)
			{
				i.SetActive(babyActive);
			}
		}

		private void HandleSuperDropDownChange(Dropdown newValue)
		{
			// Parses the caption label of the selected option rather than using the option index.
			CurrentSuperType = newValue.captionText.text.ToEnum<SuperType>();
		}

		private void HandleDropDownChange(Dropdown newValue)
		{
			CurrentGameType = newValue.captionText.text.ToEnum<GameType>();
		}

		private int SegmentSize {
			get { return levelData.SegmentSize; }
			set 
			{ 
				int newValue = value;
				// With both bounds at DEFAULT_SEGMENT_SIZE, every value becomes 10: typing 4 or
				// 30, or pressing the plus or minus button at 10, all store 10.
				if (newValue < DEFAULT_SEGMENT_SIZE)
				{
					newValue = DEFAULT_SEGMENT_SIZE;
				}

				if (newValue > DEFAULT_SEGMENT_SIZE)
				{
					newValue = DEFAULT_SEGMENT_SIZE;
				}

				levelData.SegmentSize = newValue;
				// The text, the separator and the draw line are refreshed on every set, even when
				// the stored value does not change.
				m_segmentSize.text = newValue.ToString();
				m_segmentSeparator.SegmentSize = newValue;  	//-Updates when new value is set.
				m_champGhostEditorDrawLine.SegmentSize = newValue; //-Set new value in draw class.
			}
		}

		private void HandleSegmentSizeChange(string text)
		{
			int result = 0;
			
			// Non-numeric input assigns the current value again, which rewrites the field with the
			// stored number and discards the typed text.
			if (Int32.TryParse(text, out result))
			{
				SegmentSize = result;
			}
			else
			{
				SegmentSize = SegmentSize;
			}
		}

		private void OnPlusButtonClicked()
		{
			// Steps by 2, and the setter then clamps the result.
			SegmentSize = SegmentSize + 2;
		}

		private void OnMinusButtonClicked()
		{
			SegmentSize = SegmentSize - 2;
		}

		private int SegmentBubbleAdditions
		{
			get { return levelData.SegmentBubbleAdditions; }
			set
			{
				// Clamps to 0 to 99, so the minus button at 0 gives -1, which stays 0, and the
				// plus button at 99 gives 100, which stays 99.
				int newValue = value;
				if (newValue < 0)
				{
					newValue = 0;
				}

				if (newValue > 99)
				{
					newValue = 99;
				}

				levelData.SegmentBubbleAdditions = newValue;
				m_segmentBubbleAdditionsText.text = newValue.ToString();
			}
		}

		private void HandleBubbleAdditionsSizeChange(string text)
		{
			int result = 0;
			
			if (Int32.TryParse(text, out result))
			{
				SegmentBubbleAdditions = result;
			}
			else
			{
				// A failed parse restores the field text from the stored value.
				SegmentBubbleAdditions = SegmentBubbleAdditions;
			}
		}

		private void OnBubbleAdditionsPlusButtonClicked()
		{
			SegmentBubbleAdditions = SegmentBubbleAdditions + 1;
		}
		
		private void OnBubbleAdditionsMinusButtonClicked()
		{
			SegmentBubbleAdditions = SegmentBubbleAdditions - 1;
		}

		private void HandleSuperChompClearCounterChange(string text)
		{
			float result = 0;
			// float.TryParse and ToString both use the current culture, so the decimal separator
			// shown is the one parsing expects.
			if (float.TryParse(text, out result))
			{
				SuperChompClearCounterSize = result;
			}
			else
			{
				SuperChompClearCounterSize = SuperChompClearCounterSize;
			}
		}

		private float SuperChompClearCounterSize
		{
			get { return levelData.SuperChompMatchCount; }
			set
			{
				float newValue = value;
				// Clamps the fraction to 0 to 1: typing 1.5 stores and shows 1, and typing -0.2
				// stores 0.
				if (newValue < 0)
				{
					newValue = 0f;
				}

				if (newValue > 1f)
				{
					newValue = 1f;
				}

				levelData.SuperChompMatchCount = newValue;
				m_superChompClearCountText.text = newValue.ToString();
			}
		}

		private void HandlePowerPelletFillRateChange(string text)
		{
			float result = 0f;
			if (float.TryParse(text, out result))
			{
				PowerPelletFillRate = result;
			}
			else
			{
				PowerPelletFillRate = PowerPelletFillRate;
			}
		}

		private float PowerPelletFillRate
		{
			get { return levelData.PowerPelletFillRate; }
			set
			{
				// Same 0 to 1 clamp: typing 0.5 stores 0.5, and typing 2 stores 1.
				float newValue = value;
				if (newValue < 0f)
				{
					newValue = 0f;
				}
				
				if (newValue > 1f)
				{
					newValue = 1f;
				}
				
				levelData.PowerPelletFillRate = newValue;
				m_powerPelletFillRate.text = newValue.ToString();
			}
		}

		private void OnGhostAttackTabValueChanged(bool isOn)
		{
			// The panel's active state follows isOn directly, so turning the tab off hides the
			// panel again.
			m_ghostAttackPanel.gameObject.SetActive(isOn);
		}

		private void OnChampionshipModeTabValueChanged(bool isOn)
		{
			m_championshipModePanel.gameObject.SetActive(isOn);
		}

		private string GetBossRotation(int bossNumber, int rotationIndex)
		{
			switch (bossNumber)
			{
				case 1:
					switch (rotationIndex)
					{
						case 1:
							return SmallBossRotation1;
						case 2:
							return SmallBossRotation2;
						case 3:
							return SmallBossRotation3;
						case 4:
							return SmallBossRotation4;
						// Invalid slots log an error and return the string error, which
						// SetBossRotationFromButtonClick then passes to ToEnum.
						default:
							Debug.LogError("GetBossRotation() failed.  Out of range. No rotation index - " + rotationIndex);
							return "error";
					}
				
				case 2:
					switch (rotationIndex)
					{
						case 2:
							return MedBossRotation2;
						case 3:
							return MedBossRotation3;
						case 4:
							return MedBossRotation4;
						default:
							Debug.LogError("GetBossRotation() failed.  Out of range. No rotation index - " + rotationIndex);
							return "error";
					}

				case 3:
					switch (rotationIndex)
					{
						case 3:
							return BigBossRotation3;
						case 4:
							return BigBossRotation4;
						default:
							Debug.LogError("GetBossRotation() failed.  Out of range. No rotation index - " + rotationIndex);
							return "error";
					}
			}

			// Reached only for a boss number other than 1, 2 or 3, because every inner switch
			// returns.
			Debug.LogError("GetBossRotation() failed.  Out of range. No boss # - " + bossNumber);
			return "error";
		}

		private void SetBossRotation(int bossNumber, int rotationIndex, string value)
		{
			// Uses the same slot ranges as GetBossRotation. An invalid pair logs an error and
			// writes nothing.
			switch (bossNumber)
			{
				case 1:
					switch (rotationIndex)
					{
						case 1:
							SmallBossRotation1 = value;
							break;
						case 2:
							SmallBossRotation2 = value;
							break;
						case 3:
							SmallBossRotation3 = value;
							break;
						case 4:
							SmallBossRotation4 = value;
							break;
						default:
							Debug.LogError("SetBossRotation() failed.  Out of range. No rotation index - " + rotationIndex);
							break;
					}
					break;
				
				case 2:
					switch (rotationIndex)
					{
						case 2:
							MedBossRotation2 = value;
							break;
						case 3:
							MedBossRotation3 = value;
							break;
						case 4:
							MedBossRotation4 = value;
							break;
						default:
							Debug.LogError("SetBossRotation() failed.  Out of range. No rotation index - " + rotationIndex);
							break;
					}
					break;
				
				case 3:
					switch (rotationIndex)
					{
						case 3:
							BigBossRotation3 = value;
							break;
						case 4:
							BigBossRotation4 = value;
							break;
						default:
							Debug.LogError("SetBossRotation() failed.  Out of range. No rotation index - " + rotationIndex);
							break;
					}
					break;

				default:
					Debug.LogError("SetBossRotation() failed.  Out of range. No boss # - " + bossNumber);
					break;
			}
		}

		private string SmallBossRotation1
		{
			get { return levelData.SmallBossRotation1; }
			set
			{
				// Null or empty names become Random_Once, so the stored value and the field are
				// never blank.
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}

				levelData.SmallBossRotation1 = value;
				m_smallBossRotation1Field.text = value;
			}
		}

		private string SmallBossRotation2
		{
			get { return levelData.SmallBossRotation2; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.SmallBossRotation2 = value;
				m_smallBossRotation2Field.text = value;
			}
		}

		private string SmallBossRotation3
		{
			get { return levelData.SmallBossRotation3; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.SmallBossRotation3 = value;
				m_smallBossRotation3Field.text = value;
			}
		}

		private string SmallBossRotation4
		{
			get { return levelData.SmallBossRotation4; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.SmallBossRotation4 = value;
				m_smallBossRotation4Field.text = value;
			}
		}
		
		private string MedBossRotation2
		{
			// Medium rotations are stored under the MediumBossRotation names in the level data.
			get { return levelData.MediumBossRotation2; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.MediumBossRotation2 = value;
				m_medBossRotation2Field.text = value;
			}
		}

		private string MedBossRotation3
		{
			get { return levelData.MediumBossRotation3; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.MediumBossRotation3 = value;
				m_medBossRotation3Field.text = value;
			}
		}

		private string MedBossRotation4
		{
			get { return levelData.MediumBossRotation4; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.MediumBossRotation4 = value;
				m_medBossRotation4Field.text = value;
			}
		}

		private string BigBossRotation3
		{
			get { return levelData.BigBossRotation3; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.BigBossRotation3 = value;
				m_bigBossRotation3Field.text = value;
			}
		}

		private string BigBossRotation4
		{
			get { return levelData.BigBossRotation4; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = GhostBossRotations.Random_Once.ToString();
				}
				
				levelData.BigBossRotation4 = value;
				m_bigBossRotation4Field.text = value;
			}
		}

		private int PowerPelletDuration
		{
			get { return levelData.PowerPelletDuration; }
			set
			{
				// Stored unclamped; only ButtonClickPowerPelletDuration keeps the value within 1
				// to 9.
				levelData.PowerPelletDuration = value;
				m_powerPelletDuration.text = value.ToString();
			}
		}

		public override bool Load(PacPopLevelData newLevelData)
        {
			//Set up the UI panels so the booleans are not null  (this fixes a bug when loading a level and UI panels are disabled when they shouldn't be)
			OnGhostAttackTabValueChanged(m_ghostAttackPanelTab.isOn);
			OnChampionshipModeTabValueChanged(m_championshipModePanelTab.isOn);

            // The base load runs after the tab resync. Everything below pushes newLevelData into
            // the UI whatever the base load returns.
            bool retValue = base.Load(newLevelData);

			//-1, Switch to new pac pop game type.
			CurrentGameType = newLevelData.GameMode.ToEnum<GameType>();

			//~2, Set properly to new drop down.
			for (int i = 0; i < m_gameTypeDropDown.options.Count; i++)
			{
				// Compares option labels with the stored GameMode string. On a match, i is pushed
				// past the count to end the loop; with no match, the dropdown keeps its current
				// index.
				if (m_gameTypeDropDown.options[i].text == newLevelData.GameMode.ToString())
				{
					m_gameTypeDropDown.value = i;
					i = m_gameTypeDropDown.options.Count + 1;
				}
			}
			//-------//

			//-1, Switch to new pac pop super type-//
			CurrentSuperType = newLevelData.SuperType.ToEnum<SuperType>();

			//~2, Set properly to new drop down.
			for (int i = 0; i < m_superTypeDropDown.options.Count; i++)
			{
				if (m_superTypeDropDown.options[i].text == newLevelData.SuperType.ToString())
				{
					m_superTypeDropDown.value = i;
					i = m_superTypeDropDown.options.Count + 1;
				}
			}
			//------------//

			SegmentSize = newLevelData.SegmentSize;
			SegmentSize = DEFAULT_SEGMENT_SIZE;	//Loaded value was incorrect.
			// Bubble additions and the super chomp fraction are clamped by their setters as they
			// come in.
			SegmentBubbleAdditions = newLevelData.SegmentBubbleAdditions;
			SuperChompClearCounterSize = newLevelData.SuperChompMatchCount;

			//--2 Update segment seperator (must be completed after setting SegmentSize)--//
			m_segmentSeparator.Init();

			//--3 Update the champ ghost editor-//
			m_champGhostEditorDrawLine.levelData = newLevelData;
			// The draw class gets newLevelData itself, not the editor's levelData, and its Init
			// runs after the segment size was set above.
			m_champGhostEditorDrawLine.Init();
			
			//Need to rest game type once again since segment size could change visibility of objects depending on segment size
			CurrentGameType = CurrentGameType;
			CurrentSuperType = CurrentSuperType;

			// Empty rotation strings in the loaded data become Random_Once here.
			SmallBossRotation1 = newLevelData.SmallBossRotation1;
			SmallBossRotation2 = newLevelData.SmallBossRotation2;
			SmallBossRotation3 = newLevelData.SmallBossRotation3;
			SmallBossRotation4 = newLevelData.SmallBossRotation4;
			MedBossRotation2 = newLevelData.MediumBossRotation2;
			MedBossRotation3 = newLevelData.MediumBossRotation3;
			MedBossRotation4 = newLevelData.MediumBossRotation4;
			BigBossRotation3 = newLevelData.BigBossRotation3;
			BigBossRotation4 = newLevelData.BigBossRotation4;

			//-Ghost attack related-//
			PowerPelletFillRate = newLevelData.PowerPelletFillRate;
			// The fill rate is clamped to 0 to 1, while the duration is stored as loaded.
			PowerPelletDuration = newLevelData.PowerPelletDuration;

			//-Championship mode-//
			//--Update drop downs and text input field for ghost throws.--//
			SetChampionDropDownsToLoadedValues(newLevelData);

			//-Boosters-//
			SetBoostersDropDownsToLoadedValues(newLevelData);

			//-Ghost attack boss related settings-//
			SetSmallBossRotationHowMuch(1, newLevelData.SmallBossRotationHowMuch1);
			// HowMuch and HowOften values are copied unclamped, and each setter updates its Text
			// field.
			SetSmallBossRotationHowMuch(2, newLevelData.SmallBossRotationHowMuch2);
			SetSmallBossRotationHowMuch(3, newLevelData.SmallBossRotationHowMuch3);
			SetSmallBossRotationHowMuch(4, newLevelData.SmallBossRotationHowMuch4);

			SetSmallBossRotationHowOften(1, newLevelData.SmallBossRotationHowOften1);
			SetSmallBossRotationHowOften(2, newLevelData.SmallBossRotationHowOften2);
			SetSmallBossRotationHowOften(3, newLevelData.SmallBossRotationHowOften3);
			SetSmallBossRotationHowOften(4, newLevelData.SmallBossRotationHowOften4);


			// Medium slots start at 2 and big slots at 3, matching the setters' cases.
			SetMedBossRotationHowMuch(2, newLevelData.MedBossRotationHowMuch2);
			SetMedBossRotationHowMuch(3, newLevelData.MedBossRotationHowMuch3);
			SetMedBossRotationHowMuch(4, newLevelData.MedBossRotationHowMuch4);

			SetMedBossRotationHowOften(2, newLevelData.MedBossRotationHowOften2);
			SetMedBossRotationHowOften(3, newLevelData.MedBossRotationHowOften3);
			SetMedBossRotationHowOften(4, newLevelData.MedBossRotationHowOften4);

			SetBigBossRotationHowMuch(3, newLevelData.BigBossRotationHowMuch3);
			SetBigBossRotationHowMuch(4, newLevelData.BigBossRotationHowMuch4);

			SetBigBossRotationHowOften(3, newLevelData.BigBossRotationHowOften3);
			SetBigBossRotationHowOften(4, newLevelData.BigBossRotationHowOften4);

			
			return retValue;
        }

		public override void Redraw()
		{
			// The base redraw runs first, then both type properties are assigned again. The
			// game-type setter applies panel changes only when the parsed value differs from the
			// stored one.
			base.Redraw();
			//Need to rest game type once again since segment size could change visibility of objects depending on segment size
			CurrentGameType = CurrentGameType;
			CurrentSuperType = CurrentSuperType;
		}

        protected override string resourcesLoadPath
        {
            get
            {
                // Overrides the base class's resource folder with a constant string ending in a
                // slash.
                return "PlaceholderLevelData/";
            }
        }
    }
}
