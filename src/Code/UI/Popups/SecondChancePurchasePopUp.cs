/*
 * Popup offering a paid second chance. Init resets the playBonusMode and processing flags to true.
 * It then writes the gem cost, item name, goal progress and the saved highest score into whichever
 * text fields are assigned. The save service used for the high score is found in the scene on
 * first use and cached.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class SecondChancePurchasePopUp : ConfirmCancelPopup
    {
        
        [SerializeField]
        Text m_boosterCostText;
        [SerializeField]
        Text m_titleText;

        SaveService m_saveService;

        [SerializeField]
        protected Text m_goalAchievedText, m_goalTotalText, m_highScoreText;
        
        public bool playBonusMode = true;

        public bool processing = true;
        
        public void Init(ItemData purchaseData, GameType levelType, int goalAchieved, int goalTotal)
        {
            playBonusMode = true;
            processing = true;
            // Each text is optional; an unassigned field is skipped rather than written.
            if (m_boosterCostText != null)
            {
                m_boosterCostText.text = purchaseData.itemCostGems.ToString();
            }
            if (m_titleText != null)
            {
                m_titleText.text = purchaseData.name;
            }
            if (m_goalAchievedText != null)
            {
                m_goalAchievedText.text = goalAchieved.ToString();
            }
            if (m_goalTotalText != null)
            {
                m_goalTotalText.text = goalTotal.ToString();
            }            
            if (m_highScoreText != null)
            {
                m_highScoreText.text = saveService.playerData.highestScore.ToString();
            }
        }
        
        protected override void OnIntroStart()
        {
            base.OnIntroStart();  
        }
        
        protected override void OnOutroEnd()
        {
            base.OnOutroEnd();                      
        }

        SaveService saveService
        {
            get
            {
                if (m_saveService == null)
                {
                    // The scene search repeats on each access until a SaveService exists; after
                    // that the cached one is used.
                    m_saveService = FindObjectOfType<SaveService>();
                }
                return m_saveService;
            }
        }
    }
}
