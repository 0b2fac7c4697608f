/*
 * Handles the tutorial's play button: a click either sends a first-session player to one more
 * tutorial step or starts level 1 of world 1. While the static FacebookHold flag is true, clicks
 * do nothing. The rescue service is fetched once and then reused.
 */
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class FTUEPlayButton : MonoBehaviour {

    /// <summary>
    /// FTUEManager's three Facebook connection callbacks set this back to false.
    /// </summary>
    public static bool FacebookHold = false;

    private IEmojiRescueService m_rescueService;

    void Start () {
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(OnLevelInfoPopupPlayClicked);        
    }

    protected virtual void OnLevelInfoPopupPlayClicked()
    {
        if (FacebookHold == false)
        {
            FTUEManager.CloseFTUE();
            // First-session case: player level 1 with a first mission at zero progress. It shows
            // the pre-game tutorial step, sets the level start time to 30, enables every Blur
            // effect, and returns without loading a level.
            if (SaveService.Instance.playerData.playerLevel == 1 && SaveService.Instance.playerData.currentMissions.Count > 0)
            {
                if (SaveService.Instance.playerData.currentMissions[0].progress == 0)
                {
                    FTUEManager.CallFTUE("FTUE_Pre_HighFiveSuperDescription");
                    GamePlayConsts.LEVEL_START_TIME = 30;
                    Blur[] blurs = FindObjectsOfType(typeof(Blur)) as Blur[];
                    for (int i = 0; i < blurs.Length; i++)
                    {
                        blurs[i].enabled = true;
                    }
                    return;
                }
            }

            Sony.Analytics.BasicEvent("title_playButton");
            BaseGameInitializer.SetLevelConfiguration("levelIndex", 1);
            BaseGameInitializer.SetLevelConfiguration("worldId", 1);
            RescueService.ResetInternalCollectionArray();
            BaseGameInitializer.PlayLevel("Gameplay");
        }
    }

    private IEmojiRescueService RescueService
    {
        get
        {
            if (m_rescueService == null)
            {
                m_rescueService = QuameVio.ServerService.BaseServiceLoader.Get.GetService<IEmojiRescueService>();
            }

            return m_rescueService;
        }
    }
}
