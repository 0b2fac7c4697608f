/*
 * Shows a reward or unlock message over one of seven background objects, with at most one of them
 * active. Callers pick the background either directly by reward image or by emoji location;
 * choosing by location also sets the title, and the body text is set separately. Backgrounds are
 * cleared on enable, on disable and before each direct selection, so reopening the popup starts
 * with none shown.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Emoji
{
    public class CollectionUnlockPopup : ConfirmPopup
    {
        /// <summary>
        /// Each value selects one background object. Coins, Gems and Bkg2 can be reached only
        /// through the reward-image overload.
        /// </summary>
        public enum RewardImageEnum
        {
            Coins,
            Gems,
            HiFive,
            Gene,
            JailBreak,
            Frenzy,
            Bkg2
        }

        [SerializeField]
        private Text m_titleText;

        [SerializeField]
        private Text m_unlockText;

        [SerializeField]
        private GameObject m_coinsBkg;

        [SerializeField]
        private GameObject m_gemsBkg;

        [SerializeField]
        private GameObject m_hiFiveBkg;

        [SerializeField]
        private GameObject m_geneBkg;

        [SerializeField]
        private GameObject m_jailBreakBkg;

        [SerializeField]
        private GameObject m_frenzyBkg;

        [SerializeField]
        private GameObject m_backgroundTwoBkg;

        /// <summary>
        /// Clearing after the base enable leaves the popup with no background until a
        /// SetBackgroundImage call.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ClearActiveImage();
        }

        protected override void OnDisable()
        {
            ClearActiveImage();
            base.OnDisable();
        }

        /// <summary>
        /// Sets only the body text; the title comes from the location overload.
        /// </summary>
        public void SetCollectionText( string text )
        {
            m_unlockText.text = text;
        }

        /// <summary>
        /// The title resets to "Reward" on every call. It changes to "Character Unlocked" only for
        /// the three character locations, and only when firstTime is true.
        /// </summary>
        public void SetBackgroundImage(EmojiLocationEnum whichSlot, bool firstTime = false)
        {
            m_titleText.text = "Reward";
            switch( whichSlot )
            {
                // These five locations all share the Frenzy background.
                case EmojiLocationEnum.Textopolis:
                case EmojiLocationEnum.Animals:
                case EmojiLocationEnum.Food:
                case EmojiLocationEnum.Technology:
                case EmojiLocationEnum.Music:
                {
                    SetBackgroundImage(RewardImageEnum.Frenzy);
                    break;
                }

                case EmojiLocationEnum.HiFive:
                {
                    if (firstTime)
                    {
                        m_titleText.text = "Character Unlocked";
                    }
                    SetBackgroundImage(RewardImageEnum.HiFive);
                    break;
                }

                case EmojiLocationEnum.Gene:
                {
                    if (firstTime)
                    {
                        m_titleText.text = "Character Unlocked";
                    }
                    SetBackgroundImage(RewardImageEnum.Gene);
                    break;
                }

                case EmojiLocationEnum.JailBreak:
                {
                    if (firstTime)
                    {
                        m_titleText.text = "Character Unlocked";
                    }
                    SetBackgroundImage(RewardImageEnum.JailBreak);
                    break;
                }

                // An unsupported location logs an error and leaves the title as "Reward" and
                // whichever background was already active.
                default:
                Debug.LogError(base.GetType() + "::SetBackgroundImage(" + whichSlot + ") - is not supported.  Use other function?");
                break;
            }

        }


        /// <summary>
        /// Clears every background first, so after this call exactly one is active, or none if the
        /// value is outside the enum.
        /// </summary>
        public void SetBackgroundImage( RewardImageEnum whichOne )
        {
            ClearActiveImage();
            switch (whichOne)
            {
                case RewardImageEnum.Coins:
                {
                    m_coinsBkg.SetActive(true);
                    break;
                }
                case RewardImageEnum.Gems:
                {
                    m_gemsBkg.SetActive(true);
                    break;
                }
                case RewardImageEnum.HiFive:
                {
                    m_hiFiveBkg.SetActive(true);
                    break;
                }

                case RewardImageEnum.Gene:
                {
                    m_geneBkg.SetActive(true);
                    break;
                }

                case RewardImageEnum.JailBreak:
                {
                    m_jailBreakBkg.SetActive(true);
                    break;
                }

                case RewardImageEnum.Frenzy:
                {
                    m_frenzyBkg.SetActive(true);
                    break;
                }
                case RewardImageEnum.Bkg2:
                {
                    m_backgroundTwoBkg.SetActive( true );
                    break;
                }
                default:
                Debug.LogError(base.GetType() + "::SetBackgroundImage(" + whichOne + ") - Is not supported.");
                break;


            }


        }


        /// <summary>
        /// All seven objects must be assigned, since each one is deactivated unconditionally.
        /// </summary>
        private void ClearActiveImage()
        {
            m_coinsBkg.SetActive(false);
            m_gemsBkg.SetActive(false);
            m_hiFiveBkg.SetActive(false);
            m_geneBkg.SetActive(false);
            m_jailBreakBkg.SetActive(false);
            m_frenzyBkg.SetActive(false);
            m_backgroundTwoBkg.SetActive(false);

        }
    }
}
