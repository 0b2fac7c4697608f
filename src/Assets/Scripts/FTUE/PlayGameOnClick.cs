/*
 * Starts level 1 of world 1 when the attached button is clicked. Before loading, it closes the
 * current tutorial step and sends the manager a tutorial tick.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using UnityStandardAssets.ImageEffects;

public class PlayGameOnClick : MonoBehaviour {

    private IEmojiRescueService m_rescueService;

    // Use this for initialization
    void Start () {
		// Existing listeners are not cleared, so any others on the button run as well.
		GetComponent<Button> ().onClick.AddListener (OnLevelInfoPopupPlayClicked);
	}

    protected virtual void OnLevelInfoPopupPlayClicked()
    {
        // The close result is ignored, so the level loads even while a scrim hold is still
        // running.
        QuameVio.Emoji.FTUEManager.CloseFTUE();
        QuameVio.Emoji.FTUEManager.FTUETic();
        BaseGameInitializer.SetLevelConfiguration("levelIndex", 1);
        BaseGameInitializer.SetLevelConfiguration("worldId", 1);
        RescueService.ResetInternalCollectionArray();
        BaseGameInitializer.PlayLevel("Gameplay");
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
