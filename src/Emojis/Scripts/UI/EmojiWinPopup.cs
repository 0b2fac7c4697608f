/*
 * Drives the end-of-round win popup. On intro it clears old emoji items, zeroes the score display,
 * pauses background music while an opening sound plays and resumes it once that sound stops, shows
 * the Facebook button only for players who are not under age and have a connection, and feeds
 * character and highscore to the background animator. When the intro ends, a coroutine pushes the
 * total stored by SetupScoreForPopup into score. ShowEmojis, called from outside, fills slots with
 * one item per distinct emoji from the round and reports counts to MissionService. CreateCharacter
 * and CleanUpCharacter manage the character animation on their own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuameVio.Emoji 
{
    public class EmojiWinPopup : QuameVio.BubbleShooter.ConfirmPopup 
    {
        #region INSPECTOR PARAMS
        [SerializeField] private QuameVio.BubbleShooter.UITextInteger scoreText;
        [SerializeField] protected AudioClip openSFX = null;
        [SerializeField] protected FacebookButton m_facebookButton;
        [SerializeField] protected Animator m_backgroundAnimator;
        /// <summary>
        /// Slots are filled in order, and their count caps how many distinct emojis ShowEmojis can
        /// display.
        /// </summary>
        [SerializeField] protected Transform[] m_emojiPlacement;
        [SerializeField] private EmojiWinPopupItem m_commonEmojiPrefab;
        [SerializeField] private EmojiWinPopupItem m_rareEmojiPrefab;
        [SerializeField] private Transform m_characterPlacement;
        [SerializeField] private float m_animStartDelay;        
        [SerializeField] private GameObject m_tryAgainText;

        [SerializeField] private GameObject m_hiFiveAnimPrefab;
        [SerializeField] private GameObject m_geneAnimPrefab;
        [SerializeField] private GameObject m_jailBreakAnimPrefab;
        #endregion
        /// <summary>
        /// Written to the background animator's Character parameter in OnIntroStart, so it must be
        /// set before the popup opens.
        /// </summary>
        public int character = 0;
        public bool highscore = false;
        
        #region INSTANCE
        
        // ======================================
		public int score
		{
			get { return m_score; }
			// Each assignment pushes the same value to the score label and the Facebook button, so
			// the two stay in step.
			set
			{
				m_score = value;
				scoreText.amount = m_score;
                m_facebookButton.Score = m_score;
			}
		}
        
        /// <summary>
        /// Target of the tally. It must be set through SetupScoreForPopup before OnIntroEnd, or the
        /// count-up goes to whatever value was left over, which is zero on a fresh instance.
        /// </summary>
        protected int m_newTotalScore;
        // ======================================
        public void SetupScoreForPopup(int totalNewScore)
        {
            m_newTotalScore = totalNewScore;
        }

        private EmojiCharacterSpineAnimController m_characterInstance;
        private List<EmojiWinPopupItem> m_emojiInstances = new List<EmojiWinPopupItem>();
        private int m_score;
        /// <summary>
        /// Handle of the opening sound. -1 means nothing is tracked, and WaitForEffectToFinish
        /// resets it to -1 once the sound stops.
        /// </summary>
        protected int m_sfxID = -1;
        #endregion

        #region CALLBACKS
        protected override void OnIntroStart ()
        {
            if(m_tryAgainText)
            {
                m_tryAgainText.SetActive(false);
            }
            // Destroys emoji items left from an earlier showing, so reopening starts with empty
            // slots.
            CleanUp();

            IntroSetup();
            base.OnIntroStart();
            scoreText.amount = 0;
            
            m_backgroundAnimator.SetInteger("Character", character); 
            m_backgroundAnimator.SetBool("HighScore",highscore);
            m_backgroundAnimator.SetBool("On",true);
            
        }
        
        protected virtual void IntroSetup()
        {
            score = 0;

            AudioManager m_audioManager = AudioManager.instance;
            
            m_audioManager.PauseBkgMusic(true, false);
            m_sfxID = m_audioManager.PlaySoundEffect(openSFX);
            StartCoroutine(WaitForEffectToFinish());
            
            m_facebookButton.ResetButton();
            // Needs an InternetChecker in the scene. The button is hidden for under-age players or
            // when there is no connection; otherwise it is shown, primed with the new total and
            // enabled.
            if(CoppaCompliance.IsUnderAge || !(GameObject.FindObjectOfType<InternetChecker>().HasConnection))
            {
                m_facebookButton.gameObject.SetActive(false);
            }
            else
            {
                m_facebookButton.gameObject.SetActive(true);
                m_facebookButton.Score = m_newTotalScore;
                m_facebookButton.IsActive = true;
            }
        }

        public void ShowEmojis()
        {
            // Each entry is one emoji produced this round. Copies share an Id and are folded into
            // counts below.
            List<EmojiBaseData> emojiProducedOnRound = Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().GetInternalCollectionArray();
            // With no try-again object assigned, an empty list falls through, places nothing and
            // reports zero counts.
            if(m_tryAgainText)
            {
                if( emojiProducedOnRound.Count > 0)
                {
                    m_tryAgainText.SetActive(false);
                }
                else
                {
                    m_tryAgainText.SetActive(true);
                    return;
                }
            }
            
            FTUEManager.ShowTallyTutorial(); //Enqueued to happen after the collection animations
            
            //Count how many of each emoji
            Dictionary<int,int> dictionaryOfCollection = new Dictionary<int, int>();
            // Example: ids [4, 4, 9] give {4: 2, 9: 1}.
            for(int i = 0; i < emojiProducedOnRound.Count; ++i)
            {
                if(!dictionaryOfCollection.ContainsKey(emojiProducedOnRound[i].Id))
                {
                    dictionaryOfCollection.Add(emojiProducedOnRound[i].Id,1);
                }
                else
                {
                    dictionaryOfCollection[emojiProducedOnRound[i].Id] += 1;
                }
            }
                        
            int commonCount = 0;
            int characterCount = 0;
            
            CleanUp();
            
            int medalIndex = 0;
            // The outer loop walks these types in order, so slots fill with all Common entries
            // first, then CharacterCommon, and so on. Types not listed here are never placed.
            EmojiTypeEnum[] orderOfImportance = new EmojiTypeEnum[]{EmojiTypeEnum.Common,EmojiTypeEnum.CharacterCommon,EmojiTypeEnum.Small_Gold,EmojiTypeEnum.Rare,EmojiTypeEnum.CharacterRare,EmojiTypeEnum.Heart,EmojiTypeEnum.Large_Gold,EmojiTypeEnum.Small_Gem};
            for(int i = 0; i < orderOfImportance.Length; ++i)
            {
                foreach(KeyValuePair<int,int> entry in dictionaryOfCollection)
                {
                    // This break only leaves the inner loop. Once the slots are full, every later
                    // pass breaks at once, so any further distinct emojis are dropped.
                    if(medalIndex >= m_emojiPlacement.Length)
                    {
                        break;
                    }
                    
                    EmojiBaseData emojiData = EmojiBaseData.GetClone(Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().GetEmojiData(entry.Key));
                    if(emojiData.EmojiType != orderOfImportance[i])
                    {
                        continue;
                    }

                    // Mission counts add one per distinct Id, not per copy: three copies of one
                    // character emoji add 1. Character types feed characterCount, Common and Rare
                    // feed commonCount, and the remaining types feed neither.
                    if(emojiData.EmojiType == EmojiTypeEnum.CharacterCommon)
                    {
                        characterCount += 1;
                    }
                    if(emojiData.EmojiType == EmojiTypeEnum.CharacterRare)
                    {
                        characterCount += 1;
                    }
                    if(emojiData.EmojiType == EmojiTypeEnum.Common)
                    {
                        commonCount += 1;
                    }
                    if(emojiData.EmojiType == EmojiTypeEnum.Rare)
                    {
                        commonCount += 1;
                    }
                    EmojiWinPopupItem instanceOfEmojiWinPopup = null;
                    // A type matching neither helper leaves the instance null. An error is logged,
                    // but medalIndex still advances, so that slot stays empty.
                    if(EmojiTypeEnumHelpers.IsCommonEmojiType(emojiData.EmojiType))
                    {
                        instanceOfEmojiWinPopup = (EmojiWinPopupItem)GameObject.Instantiate (m_commonEmojiPrefab);
                    }
                    else if(EmojiTypeEnumHelpers.IsRareEmojiType(emojiData.EmojiType))
                    {
                        instanceOfEmojiWinPopup = (EmojiWinPopupItem)GameObject.Instantiate (m_rareEmojiPrefab);
                    }

                    if(instanceOfEmojiWinPopup != null)
                    {
                        // The item is parented to the slot with zero local position and rotation
                        // and unit scale, so it sits exactly on the slot.
                        instanceOfEmojiWinPopup.transform.parent = m_emojiPlacement[medalIndex];
                        instanceOfEmojiWinPopup.transform.localPosition = Vector3.zero;
                        instanceOfEmojiWinPopup.transform.localScale = Vector3.one;
                        instanceOfEmojiWinPopup.transform.localRotation = Quaternion.identity;

                        instanceOfEmojiWinPopup.SetCount(entry.Value);
                        instanceOfEmojiWinPopup.SetEmojiArt(emojiData);
                        // Staggered start: with m_animStartDelay 0.2, slots 0, 1 and 2 start after
                        // 0.2, 0.4 and 0.6 seconds.
                        instanceOfEmojiWinPopup.StartAnimation(m_animStartDelay * ( medalIndex + 1 ));
                        m_emojiInstances.Add(instanceOfEmojiWinPopup);
                    }
                    else
                    {
                        Debug.LogError(this.GetType() + "::IntroSetup() - Emoji Info is not defined.");
                    }
                    medalIndex++;
                }
            }

            // Reported once after all passes, including when no items were placed.
            MissionService.instance.CollectEmojiCharacter(characterCount);
            MissionService.instance.CollectEmojis(commonCount);
        }
            
        /// <summary>
        /// Polls at the end of every frame until the tracked sound is no longer playing, then
        /// unpauses background music. It always waits at least one frame.
        /// </summary>
        protected IEnumerator WaitForEffectToFinish ()
        {
            do
            {
                yield return new WaitForEndOfFrame();
                if(!AudioManager.instance.IsSoundEffectPlaying(m_sfxID))
                {
                    m_sfxID = -1;
                }
            } while(m_sfxID >= 0);
            
            AudioManager.instance.PauseBkgMusic(false, false);
        }
        
        protected override void OnIntroEnd ()
        {
            Debug.Log("PacWinPopup - OnIntroEnd");
            base.OnIntroEnd ();

            //Trigger for child classes in case they want score to update before tally count up.
            scoreText.amount = score;
            
            // The coroutine runs on this popup, so deactivating the object before it finishes
            // stops the tally.
            StartCoroutine(DoTallyCountUpNoPacAttack());
        }
        
        protected override void OnOutroEnd ()
        {
            CleanUp();
            AudioManager.instance.StopBackgroundMusic ();
            // Stops the opening sound only while it is still tracked as playing.
            if(m_sfxID >= 0)
            {
                AudioManager.instance.StopSoundEffect(m_sfxID);
            }
            m_facebookButton.IsActive = false;
            m_backgroundAnimator.SetBool("On",false);
        }

        protected override void OnEnable()
        {
            if(m_tryAgainText)
            {
                m_tryAgainText.SetActive(false);
            }
            
            base.OnEnable();
        }

        // NEW EXIT STATEMENT TO PREVENT 'OBJECT NOT DETECTED' ERRORS
        protected override void OnDisable()
        {
            // Items are destroyed here as well, so none outlive a deactivated popup.
            CleanUp();
            base.OnDisable();
        }
        // END EXIT STATEMENT...
        
        protected IEnumerator DoTallyCountUpNoPacAttack()//FYI this name really doesn't make sense anymore, but to not mess everything up, I didn't want to change the name.
        {
            yield return new WaitForEndOfFrame();//Apparently setting the score and calling this immediately doesn't cause the count effect, so we wait for a frame

            // Through the score setter, this updates both the label and the Facebook button.
            score = m_newTotalScore;

            yield return new WaitForSeconds(0.5f);//wait for the count up
        }
        
        private void CleanUp()
        {
            if (m_emojiInstances.Count > 0)
            {
                // Walks the list backwards; Unity's null check skips items already destroyed
                // elsewhere. The list is cleared afterwards in every case.
                for (int i = m_emojiInstances.Count - 1; i >= 0 ; i--)
                {
                    if (m_emojiInstances[i] && m_emojiInstances[i].gameObject != null)
                    {
                        GameObject.Destroy(m_emojiInstances[i].gameObject);
                    }
                }
            }
            m_emojiInstances.Clear();
        }
        #endregion

        public void CleanUpCharacter()
        {
            // Nulling the field makes a second call do nothing.
            if(m_characterInstance != null)
            {
                GameObject.Destroy(m_characterInstance.gameObject);
                m_characterInstance = null;
            }
        }
        
        public void CreateCharacter()
        {
            GameObject instantiatedPrefab = null;

            // HIFIVE and any unlisted value both use the hi-five prefab.
            switch (SaveService.Instance.playerData.activeCharacter)
            {
                case CharacterEnum.GENE:
                    instantiatedPrefab = GameObject.Instantiate(m_geneAnimPrefab);
                    break;
                
                case CharacterEnum.JAILBREAK:
                    instantiatedPrefab = GameObject.Instantiate(m_jailBreakAnimPrefab);
                    break;

                case CharacterEnum.HIFIVE:
                default:
                    instantiatedPrefab = GameObject.Instantiate(m_hiFiveAnimPrefab);
                    break;
            }
            instantiatedPrefab.transform.ParentToAndReset(m_characterPlacement);
            // The prefab must hold an EmojiCharacterSpineAnimController somewhere in its
            // hierarchy, because the next two calls use it directly.
            m_characterInstance = instantiatedPrefab.GetComponentInChildren<EmojiCharacterSpineAnimController>();
            m_characterInstance.PlayAnimation(EmojiCharacterSpineAnimController.AnimationTriggers.Win);
            m_characterInstance.ForceSortingForTally();
            
        }
    }
}
