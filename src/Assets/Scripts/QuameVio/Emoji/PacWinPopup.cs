/*
 * Shows the level-won popup. SetupScoreForPopup must be called before it opens, because IntroSetup
 * and the tally coroutines read the stored total and bonus. On intro it pauses background music
 * for an opening sound, shows the title image for the current game mode, sets up m_facebookButton
 * according to age, and shows the count of rescued emoji before clearing that collection. After
 * the intro a coroutine sets the score, in two steps when there is a bonus. The close button
 * raises CloseEvent, and the outro end stops music and sound and resets the bonus display.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Emoji{
	public class PacWinPopup : BaseWinPopup {
		// MEMBERS
		public event Action CloseEvent;
		[SerializeField] protected AudioClip openSFX;
		[SerializeField] Image[] m_imageDescriptionArray;
		[SerializeField] protected FacebookButton m_facebookButton;
		[SerializeField] protected GameObject m_pacAttackTopLevelGO;
		[SerializeField] protected UITextInteger m_bonusScoreText;
		[SerializeField] protected Animator m_backgroundAnimator;
		[SerializeField] protected Button m_closeButton;
		[SerializeField] protected Text m_emojiSavedText;
		protected int m_newTotalScore;
		protected int m_pacAttackTotalBonusScore;
		bool m_hasPacAttackBonus;
		/// <summary>
		/// -1 means no opening sound is being tracked; WaitForEffectToFinish sets it back to -1
		/// once the sound stops.
		/// </summary>
		protected int m_sfxID = -1;

		public GameType CurGameMode { get; set; }

		IEmojiRescueService m_rescueService;

		/// <summary>
		/// Any bonus above zero turns on the bonus path. totalNewScore already includes the bonus,
		/// which DoTallyCountUpWithPacAttack subtracts first.
		/// </summary>
		public void SetupScoreForPopup(int pacAttackBonus, int totalNewScore) {
			if (pacAttackBonus > 0) {
				HasPacAttackBonus = true;
			} else {
				HasPacAttackBonus = false;
			}

			m_newTotalScore = totalNewScore;
			m_pacAttackTotalBonusScore = pacAttackBonus;
		}

		public void ClearPacAttack() {
			HasPacAttackBonus = false;
		}

		protected bool HasPacAttackBonus {
			set {
				m_hasPacAttackBonus = value;
			}
			get {
				return m_hasPacAttackBonus;
			}
		}
		
		// OVERRIDDEN METHODS
		protected override void OnIntroStart ()
		{
			Debug.LogWarning ("PacWinPopup - OnIntroStart");
			IntroSetup ();
			base.OnIntroStart ();
		}
		
		protected virtual void IntroSetup() {
			m_bonusScoreText.amount = 0;
			score = 0;
			AudioManager.instance.PauseBkgMusic(true, false);
			m_sfxID = AudioManager.instance.PlaySoundEffect (openSFX);
			StartCoroutine (WaitForEffectToFinish ());
			int titleIndex = 0;
			// Only the image whose position matches the mode's index stays active; for example,
			// Ghost_Attack shows image 2 and hides the rest.
			switch(CurGameMode){
			case GameType.Challenge_Mode:
				titleIndex = 3;
				break;
			case GameType.Ghost_Attack:
				titleIndex = 2;
				break;
			case GameType.Championship:
				titleIndex = 1;
				break;
			case GameType.Rescue:
			default:
				titleIndex = 0;
				break;
			}
			for (int i = 0; i < m_imageDescriptionArray.Length; i++) {
				m_imageDescriptionArray [i].gameObject.SetActive (titleIndex.Equals (i));
			}

			m_facebookButton.ResetButton ();
			// Hidden for under-age players; only over-age players get score, level and stars
			// filled in and the button activated.
			if (CoppaCompliance.IsUnderAge) {
				m_facebookButton.gameObject.SetActive (false);
			} else {
				m_facebookButton.gameObject.SetActive (true);
			}
			if (CoppaCompliance.IsOverAge) {
				m_facebookButton.Score = m_newTotalScore;
				m_facebookButton.Level = levelIndex;
				m_facebookButton.Stars = starCount;
				m_facebookButton.IsActive = true;
			}

			UpdateLevelTextLocalization ();

			m_pacAttackTopLevelGO.SetActive (HasPacAttackBonus);

			if(m_closeButton)
			{
				m_closeButton.onClick.AddListener(OnCloseClicked);
			}

			if (m_emojiSavedText != null) {
				// Shows how many emoji were collected, then empties the collection so the next win
				// counts from zero.
				m_emojiSavedText.text = RescueService.GetInternalCollectionArray ().Count.ToString ();
				RescueService.ResetInternalCollectionArray ();
			}
		}

		/// <summary>
		/// Polls once per frame until the opening sound stops or m_sfxID is cleared, then resumes
		/// background music.
		/// </summary>
		protected IEnumerator WaitForEffectToFinish() {
			while (true) {
				yield return new WaitForEndOfFrame ();
				if (!AudioManager.instance.IsSoundEffectPlaying(m_sfxID)) {
					m_sfxID = -1;
				}
				if (m_sfxID < 0) {
					break;
				}
			}
			AudioManager.instance.PauseBkgMusic(false, false);
		}
		
		protected override void OnIntroEnd()
		{
			Debug.Log ("PacWinPopup - OnIntroEnd");
			base.OnIntroEnd();
			if (HasPacAttackBonus) {
				StartCoroutine (DoTallyCountUpWithPacAttack ());
			} else {
				StartCoroutine (DoTallyCountUpNoPacAttack ());
			}
		}
		
		protected override void OnOutroEnd()
		{
			AudioManager.instance.StopBackgroundMusic();
			if(m_closeButton)
			{
				m_closeButton.onClick.RemoveListener(OnCloseClicked);
			}
			// Stops the opening sound if it is still being tracked.
			if (m_sfxID >= 0) {
				AudioManager.instance.StopSoundEffect (m_sfxID);
			}
			m_facebookButton.IsActive = false;
			m_bonusScoreText.amount = 0;
			m_backgroundAnimator.SetBool ("On", false);
		}
		
		protected override void OnEnable ()
		{
			base.OnEnable ();
			// Subscribed only while enabled, so the level title follows language changes.
			Localization.LanguageChangeEvent += UpdateLevelTextLocalization;
		}
		
		protected override void OnDisable ()
		{
			Localization.LanguageChangeEvent -= UpdateLevelTextLocalization;
			base.OnDisable ();
		}
		
		// PROTECTED METHODS
		protected void UpdateLevelTextLocalization()
		{
			// Level numbers are shown one-based: levelIndex 0 reads as level 1.
			LevelTitleText.text = Localization.GetText("Level_VictoryLevel") + " "
					+ (levelIndex + 1).ToString();
		}
		
		protected IEnumerator DoTallyCountUpNoPacAttack () {
			yield return new WaitForEndOfFrame ();
			score = m_newTotalScore;
			yield return new WaitForSeconds (0.5f);
		}

		/// <summary>
		/// Example: a total of 1200 with a bonus of 200 first shows 1000, turns the background on
		/// after 0.5 s, and after another 0.5 s shows 1200 with a bonus of 200.
		/// </summary>
		protected IEnumerator DoTallyCountUpWithPacAttack () {
			yield return new WaitForEndOfFrame ();
			score = m_newTotalScore - m_pacAttackTotalBonusScore;
			yield return new WaitForSeconds (0.5f);
			m_backgroundAnimator.SetBool ("On", true);
			yield return new WaitForSeconds (0.5f);
			score = m_newTotalScore;
			m_bonusScoreText.amount = m_pacAttackTotalBonusScore;
		}
		
		protected void OnCloseClicked()
		{
			if(CloseEvent != null)
			{
				CloseEvent();
			}
		}

		private IEmojiRescueService RescueService
		{
			get
			{
				if(m_rescueService == null)
				{
					m_rescueService = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>();
				}
				return m_rescueService;
			}
		}
	}
}
