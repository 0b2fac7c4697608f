/*
 * HUD row for the saved current mission at position index. Init wires the swap button so it raises
 * SwapEvent with this index, hooks the progress bar's transition-done event to stop the fill
 * sound, shows the swap cost from ArBTestingService, then calls Refresh. Refresh shows the last
 * seen progress and starts WaitToFillMeter, which after a short delay moves the bar to the real
 * progress, plays a fill sound if progress grew, records the real progress as seen and saves.
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
    public class MissionHUDItem : MonoBehaviour
    {
        public Text blurbText = null;
        public Text countText = null;
        public Text costText = null;
        public Button swapButton = null;
        public Image freeVideoArt = null;
        public UIImagerFillMeter progressBar = null;
        public Animator animator = null;
        public Animator fillAnimator = null;

        public AudioClip fillSFX = null;

        public int index = 0;

        public System.Action<int> SwapEvent;

        public int audioFillID = 0;

        public void Init()
        {
			swapButton.onClick.AddListener(OnSwapButtonPressed);

			progressBar.TransitionDoneEvent += EndFillAudio;

			costText.text = string.Empty + ArBTestingService.GetInt(ArBTestingService.DataPoint.MissionSwapCost);

			Refresh();
		}

		public void Refresh()
        {
            // Nothing is shown or started when there is no mission at this index.
            if (SaveService.Instance.playerData.currentMissions.Count > index)
            {
                // set previous fill
                progressBar.SetInitialValue((float)SaveService.Instance.playerData.currentMissions[index].seenProgress / SaveService.Instance.playerData.currentMissions[index].totalRequired);

                // update blurb and quantity labels
                blurbText.text = string.Format(SaveService.Instance.playerData.currentMissions[index].missionId, SaveService.Instance.playerData.currentMissions[index].totalRequired);

                // The blurb above uses the mission ID as a format string, with totalRequired
                // filling {0}; this count shows seen progress until the coroutine updates it.
                countText.text = SaveService.Instance.playerData.currentMissions[index].seenProgress + "/" + SaveService.Instance.playerData.currentMissions[index].totalRequired;

                StartCoroutine(WaitToFillMeter());
            }
        }

		public IEnumerator WaitToFillMeter()
		{
			// The delay shortens by 0.2 s per row: index 0 waits 0.5 s, 1 waits 0.3 s, 2 waits 0.1
			// s.
			yield return new WaitForSeconds(0.5f - (index * 0.2f));

            // fill meter
            if (SaveService.Instance.playerData.currentMissions[index].seenProgress != SaveService.Instance.playerData.currentMissions[index].progress)
            {
                // The fill animation is enabled only when there is unseen progress.
                fillAnimator.enabled = true;
            }

			if (SaveService.Instance.playerData.currentMissions[index].progress >= SaveService.Instance.playerData.currentMissions[index].totalRequired)
			{
				// Progress can exceed totalRequired, so the bar is capped at full.
				progressBar.fillAmount = 1;
			}
			else
			{
				progressBar.fillAmount = (float)SaveService.Instance.playerData.currentMissions[index].progress / SaveService.Instance.playerData.currentMissions[index].totalRequired;
			}

			//play an audio line here
			if (SaveService.Instance.playerData.currentMissions[index].progress > SaveService.Instance.playerData.currentMissions[index].seenProgress)
			{
			    audioFillID = AudioManager.instance.PlaySoundEffect(fillSFX);
			}

            // set previous values
            var tempActiveMission = SaveService.Instance.playerData.currentMissions[index];

            // ActiveMission is a struct, so the list hands back a copy; it must be changed and
            // written back for seenProgress to stick.
            tempActiveMission.seenProgress = SaveService.Instance.playerData.currentMissions[index].progress;

            SaveService.Instance.playerData.currentMissions[index] = tempActiveMission;

            SaveService.Instance.Save(false);

            // Replaces the seen-progress count set by Refresh with the real progress.
            countText.text = SaveService.Instance.playerData.currentMissions[index].progress + "/" + SaveService.Instance.playerData.currentMissions[index].totalRequired;
		}

        public void OnSwapButtonPressed()
        {
            if (SwapEvent != null)
            {
                SwapEvent(index);
            }
        }

        public void EndFillAudio(float value)
        {
            // The transition value is ignored; the sound started in WaitToFillMeter is stopped by
            // its stored ID.
            AudioManager.instance.StopSoundEffect(audioFillID);
        }
    }
}
