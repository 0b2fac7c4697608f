/*
 * Drives a three-slot mission panel and a player-level bar, mostly from saved player data and the
 * mission service. Init binds each item's progress-bar and swap events, and the level bar's done
 * event, then paints the current state. When an item's bar finishes animating, TransitionEndEvent
 * checks every slot for completion, sends analytics, rotates finished items to the end of the
 * list, drops fresh ones in and refills the level bar. When the level bar finishes and enough
 * missions are done, PlayerLevelUp raises the level, slides the items away and shows the reward.
 * EndUnlockVisual then brings the panel back. The progressItems list order is the slot order, and
 * several coroutines rearrange it on timers, so methods that index it depend on when they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.Frameworks.Localization;
using UnityEngine.UI;
using DG.Tweening;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Expects progressItems and progressSlots to have matching counts, and at least three items,
    /// because the level-up and unlock code index slots 0 to 2 directly.
    /// </summary>
    public class MissionHUDManager : MonoBehaviour
    {
        public Animator unlockAnimator;
        public Text titleText, unlockText, levelText, levelProgressText;
        /// <summary>
        /// Only a starting value: Init replaces it with the A/B-tested swap cost.
        /// </summary>
        public int swapCost = 30;
        public UIImagerFillMeter levelProgressBar;
        public List<Transform> progressSlots = new List<Transform>();
        public List<MissionHUDItem> progressItems = new List<MissionHUDItem>();
        public Transform completionTarget;
        public Animator fillAnimator;
        public AudioClip fillSFX, swapSFX;
        public AudioClip levelUpSFX, levelUpRewardSFX;
        public Image background;
        public GameObject gene, blueGene, booster;
        public Text boosterText;
        public GameObject pointValue;

        /// <summary>
        /// Invoked with no null check when a paid swap lacks gems, so it must be assigned before
        /// that can happen.
        /// </summary>
        public System.Action CallStore;

        /// <summary>
        /// freeVideoSwapIconsEnabled remembers the last icon state, so Update touches the icons
        /// only when video availability changes. transitionLock blocks calls to TransitionEndEvent
        /// made while it is still running.
        /// </summary>
        bool freeVideoSwapIconsEnabled = false,
            transitionLock;

        /// <summary>
        /// Handle returned by the fill sound in RefreshPlayerLevel, kept so WaitForPlayerLevel can
        /// stop that sound.
        /// </summary>
        int audioFillID;
        /// <summary>
        /// Set by StartUnlockVisual and read by EndUnlockVisual, so the reward screen must open
        /// before it closes.
        /// </summary>
        PlayerLevelData currentRewardData;
        /// <summary>
        /// Each key gets the slot number appended, for example "MissionProgressSlot0", so every
        /// slot keeps its own last-reported mission, cohort and progress.
        /// </summary>
        const string MISSION_PROGRESS_PREF = "MissionProgressSlot", ACTIVE_MISSION_PREF = "ActiveMissionPrefValue", ACTIVE_COHORT_PREF = "ActiveCohortPrefValue";

        /// <summary>
        /// Holds a time, not a flag: the earliest Time.time at which another swap click is
        /// accepted.
        /// </summary>
        float swappingMission;

        private void Update()
        {
            // Polled every frame, but the loops run only on a change. If video becomes available,
            // every item's free-video art turns on once. When it stops being available, the art
            // turns off once.
            if (Sony.Advertising.CanRequestVideo() && !freeVideoSwapIconsEnabled)
            {
                for(int i = 0; i < progressItems.Count; i++)
                {
                    progressItems[i].freeVideoArt.gameObject.SetActive(true);
                }
                freeVideoSwapIconsEnabled = true;
            }
            else if (!Sony.Advertising.CanRequestVideo() && freeVideoSwapIconsEnabled)
            {
                for (int i = 0; i < progressItems.Count; i++)
                {
                    progressItems[i].freeVideoArt.gameObject.SetActive(false);
                }
                freeVideoSwapIconsEnabled = false;
            }
        }

        public void Init()
        {            
            // Runs before anything reads currentMissions, so the refresh below and the
            // unseen-progress check see filled slots.
            MissionService.instance.RerollMissionIfNull();

            swapCost = ArBTestingService.GetInt(ArBTestingService.DataPoint.MissionSwapCost);
            // The level is shown as a number while it is at or below the cap. Once PlayerLevelUp
            // pushes it past the cap, the localized max text is shown instead.
            if (SaveService.Instance.playerData.playerLevel <= MissionService.playerLevelCap)
            {
                levelText.text = "LV." + SaveService.Instance.playerData.playerLevel;
            }
            else
            {
                levelText.text = Localization.GetText("Level_Max");
            }

            UpdatePlayerLevelProgressText();
                
            // The bar starts at completed over needed without animating. For example, 2 of 5 gives
            // 0.4.
            levelProgressBar.SetInitialValue((float)SaveService.Instance.playerData.completedMissions / (float)MissionService.instance.GetNeededLevels());

            levelProgressBar.TransitionDoneEvent += WaitForPlayerLevel;
            bool missionDataUnseen = false;
            for (int i = 0; i < progressItems.Count; i++)
            {
                progressItems[i].progressBar.TransitionDoneEvent += TransitionEndEvent;
                progressItems[i].SwapEvent += SwapMissionClicked;  
                progressItems[i].index = i;
                progressItems[i].Init();
                // A slot whose saved progress differs from its seen progress still has a progress
                // animation to play.
                if (SaveService.Instance.playerData.currentMissions.Count > i && SaveService.Instance.playerData.currentMissions[i].progress != SaveService.Instance.playerData.currentMissions[i].seenProgress)
                    missionDataUnseen = true;
            }

            if (missionDataUnseen)
            {
                // The HUD stays non-interactive until TransitionEndEvent or WaitForPlayerLevel
                // turns it back on after the pending animations.
                GameObject.FindObjectOfType<BaseHud>().interactable = false;
            }

            RefreshMissions();

            // Covers missions already completed while away, since no bar transition would
            // otherwise start the level-up.
            if(SaveService.Instance.playerData.completedMissions >= MissionService.instance.GetNeededLevels())
            {
                StartCoroutine(PlayerLevelUp());
            }
        }

        public void SwapMissionClicked(int index)
        {
            // A 1.5 second cooldown. A click at 10.0 s sets the limit to 11.5 s, and clicks before
            // then are ignored.
            if (swappingMission > Time.time)
                return;
            else
                swappingMission = Time.time + 1.5f;

            // A rewarded video takes priority over gems. When one can be requested, the swap is
            // free and happens only in the success callback.
            if (Sony.Advertising.CanRequestVideo())
            {
                System.Action success = () =>
                {
                    HandleSwapMission(index, true);
                };

                System.Action fail = () =>
                {
                    IAMBlocker.Disable();
                };

                // The blocker is enabled before the ad. The failure callback disables it again;
                // the success callback goes straight to the swap.
                IAMBlocker.Enable();
                Sony.Advertising.ShowRewardedVideo(Sony.AdLocation.MISSIONSWAP, success, fail);
                
            }
            else
            {
                if (SaveService.Instance.playerData.gems >= swapCost)
                    HandleSwapMission(index, false);
                else
                {
                    CallStore();
                }
            }
        }

        private void HandleSwapMission(int index, bool isFree)
        {            
            // Mission state is captured for analytics before SwapMission, because RerollQuest
            // replaces the slot's mission.
            ActiveMission currentMission = MissionService.instance.GetCurrentQuestState(index);
            Sony.Analytics.SwapMissionEvent(currentMission.missionId, currentMission.cohort, currentMission.progress, currentMission.totalRequired);
            SwapMission(index);
            // Gems are spent only for non-video swaps, after the swap has started.
            // SwapMissionClicked already checked that the balance covers swapCost.
            if(!isFree)
                SaveService.Instance.playerData.SpendCurrencyTracked(swapCost, "Swap Mission", 1, CurrencyTypeEnum.GEMS, Sony.CurrencyEffectorEnum.SWAPMISSION);
        }

        /// <summary>
        /// Handler for every item's progress-bar TransitionDoneEvent. Besides detecting
        /// completions, it is where mission analytics are deduplicated through PlayerPrefs.
        /// </summary>
        public void TransitionEndEvent(float value)
        {
            if (transitionLock)
                return;
            transitionLock = true;
            List<int> completedMissions = new List<int>();

            for (int i = 0; i < progressItems.Count; i++)
            {

                if (MissionService.instance.CheckMissionCompletion(i))
                {
                    progressItems[i].animator.SetBool("Complete", true);
                    // A finished item flies to completionTarget: 0.5 s delay, then 1 s with an
                    // InBack ease. The reordering below waits longer than that.
                    progressItems[i].transform.DOMove(completionTarget.position, 1f).SetEase(Ease.InBack).SetDelay(0.5f);
                    completedMissions.Add(i);
                }
                else if(SaveService.Instance.playerData.currentMissions.Count > i)
                {
                    // Treated as a newly seen assignment unless the slot's stored mission id and
                    // cohort both match the current mission.
                    bool isFirstPlace = true;
                    if(PlayerPrefs.GetString(ACTIVE_MISSION_PREF + i, string.Empty) == SaveService.Instance.playerData.currentMissions[i].missionId)
                    {
                        if(PlayerPrefs.GetInt(ACTIVE_COHORT_PREF + i, -1) == SaveService.Instance.playerData.currentMissions[i].cohort)
                        {
                            isFirstPlace = false;
                        }
                    }

                    if(isFirstPlace)
                    {
                        // A new mission with no progress sends an assigned event. A new mission
                        // that already has progress falls through to the progress reporting below.
                        if (SaveService.Instance.playerData.currentMissions[i].progress < 1)
                        {
                            Sony.Analytics.MissionAssignedEvent(SaveService.Instance.playerData.currentMissions[i].missionId, SaveService.Instance.playerData.currentMissions[i].cohort, SaveService.Instance.playerData.currentMissions[i].totalRequired);
                            isFirstPlace = true;
                        }
                        else
                        {
                            isFirstPlace = false;
                        }

                        // The stored id and cohort are updated so the next call sees this mission
                        // as known.
                        PlayerPrefs.SetString(ACTIVE_MISSION_PREF + i, SaveService.Instance.playerData.currentMissions[i].missionId);
                        PlayerPrefs.SetInt(ACTIVE_COHORT_PREF + i, SaveService.Instance.playerData.currentMissions[i].cohort);
                    }

                    if (!isFirstPlace)
                    {
                        // A progress event is sent only when progress differs from the last value
                        // stored for the slot. The default of -1 means the first check always
                        // reports.
                        if (PlayerPrefs.GetInt(MISSION_PROGRESS_PREF + i, -1) != SaveService.Instance.playerData.currentMissions[i].progress)
                        {
                            Sony.Analytics.MissionProgressEvent(SaveService.Instance.playerData.currentMissions[i].missionId, SaveService.Instance.playerData.currentMissions[i].cohort, SaveService.Instance.playerData.currentMissions[i].totalRequired, SaveService.Instance.playerData.currentMissions[i].progress);
                            PlayerPrefs.SetInt(MISSION_PROGRESS_PREF + i, SaveService.Instance.playerData.currentMissions[i].progress);
                        }
                    }
                }
            }

            // Completed slots are handled from highest to lowest. Rolling a higher slot to the end
            // leaves the positions of lower completed slots unchanged.
            for(int i = completedMissions.Count - 1; i >= 0; i--)
            {
                StartCoroutine(RollUpMissionsBack(completedMissions[i], 2.3f));
                // The mission data is refreshed at once, while the visual roll-up and drop-in
                // follow after 2.3 s and 3.3 s.
                MissionService.instance.RefreshSlot(completedMissions[i]);
                // The loop counter, not the slot, is passed here. DropInMission counts it from the
                // end, so with two completions the last two slots receive the new items.
                StartCoroutine(DropInMission(3.3f, i));
            }

            if (completedMissions.Count > 0)
            {
                // Turned on only when at least one mission finished in this pass.
                fillAnimator.enabled = true;
            }

            if(completedMissions.Count > 0)
            {
                Sony.Analytics.PlayerLevelProgressEvent(SaveService.Instance.playerData.completedMissions, MissionService.instance.GetNeededLevels());
            }

            // Pushes the new completed count into the level bar. That starts its transition, which
            // ends in WaitForPlayerLevel.
            RefreshPlayerLevel();
            transitionLock = false;
            GameObject.FindObjectOfType<BaseHud>().interactable = true;
        }

        /// <summary>
        /// Runs when the level bar finishes filling. It stops the fill sound started in
        /// RefreshPlayerLevel and starts the level-up once the completed count reaches the needed
        /// count.
        /// </summary>
        public void WaitForPlayerLevel(float value)
        {
            AudioManager.instance.StopSoundEffect(audioFillID);
            UpdatePlayerLevelProgressText();
            if (SaveService.Instance.playerData.completedMissions >= MissionService.instance.GetNeededLevels())
            {
                StartCoroutine(PlayerLevelUp());
            }
            GameObject.FindObjectOfType<BaseHud>().interactable = true;
        }

        /// <summary>
        /// The counter is reset before the level changes, so the bar and text computed afterwards
        /// start from zero.
        /// </summary>
        public IEnumerator PlayerLevelUp()
        {
            SaveService.Instance.playerData.completedMissions = 0;

            // At or below the cap the level goes up by one, so a player at the cap moves past it
            // and is shown the max text. Above the cap, a win at the cap level is recorded
            // instead.
            if (SaveService.Instance.playerData.playerLevel <= MissionService.playerLevelCap)
            {                
                SaveService.Instance.playerData.playerLevel++;
            }
            else
            {
                // Ends as the index of the last entry whose level equals the cap. Every matching
                // entry is incremented.
                int hasWonPreviously = -1;
                for (int i = 0; i < SaveService.Instance.playerData.maxLevelWins.Count; i++)
                {
                    if (SaveService.Instance.playerData.maxLevelWins[i].level == MissionService.playerLevelCap)
                    {
                    hasWonPreviously = i;
                        SaveService.Instance.playerData.maxLevelWins[i].quantity++;
                    }
                }

                // If no entry was found, one is added with quantity 1, and its index is the old
                // list count.
                if (hasWonPreviously < 0)
                {
                    hasWonPreviously = SaveService.Instance.playerData.maxLevelWins.Count;
                    SaveService.Instance.playerData.maxLevelWins.Add(new MaxLevelWinData(MissionService.playerLevelCap, 1));
                }

                Sony.Analytics.MaxLevelRewardEvent(SaveService.Instance.playerData.maxLevelWins[hasWonPreviously].level, SaveService.Instance.playerData.maxLevelWins[hasWonPreviously].quantity);
            }

            Sony.Analytics.PlayerLevelUpEvent(MissionService.instance.GetNeededLevels());
            // Waits 2 s so the completion animations can play before the panel clears.
            yield return new WaitForSeconds(2);
            // The three items slide right, starting 0.2 s apart. Only the last slide's completion
            // opens the reward screen, so the reveal follows the final item.
            progressItems[0].transform.DOLocalMove(Vector3.right * 3000f, 1f).SetEase(Ease.InBack);
            progressItems[1].transform.DOLocalMove(Vector3.right * 3000f, 1f).SetEase(Ease.InBack).SetDelay(0.2f);
            progressItems[2].transform.DOLocalMove(Vector3.right * 3000f, 1f).SetEase(Ease.InBack).SetDelay(0.4f)
                .OnComplete(()=> {
                    StartUnlockVisual();
                });
            // The new missions are rolled right away, while the items are still sliding out.
            // EndUnlockVisual refreshes them when they return.
            MissionService.instance.RerollMissionList();
            if (SaveService.Instance.playerData.playerLevel <= MissionService.playerLevelCap)
            {
                levelText.text = "LV." + SaveService.Instance.playerData.playerLevel;
            }
            else
            {
                levelText.text = Localization.GetText("Level_Max");                
            }

            UpdatePlayerLevelProgressText();
            
            // Set without a transition, so resetting to zero does not fire the bar's done event.
            levelProgressBar.SetInitialValue(0);
        }

        public void StartUnlockVisual()
        {
                
            progressItems[0].gameObject.SetActive(false);
            progressItems[1].gameObject.SetActive(false);
            progressItems[2].gameObject.SetActive(false);
            // Looks up reward data at playerLevel minus one, using the level left after
            // PlayerLevelUp.
            currentRewardData = MissionService.instance.GetLevelData(SaveService.Instance.playerData.playerLevel - 1);
            // Every reward visual is hidden first, so only the one matching the reward type is
            // shown below.
            background.gameObject.SetActive(false);
            gene.SetActive(false);
            blueGene.SetActive(false);
            booster.SetActive(false);
            boosterText.text = string.Empty;
            pointValue.SetActive(false);
            unlockText.text = currentRewardData.rewardDescription;
            titleText.text = "Reward";
            switch (currentRewardData.rewardType)
            {
                case LevelRewardType.Booster:
                    ItemService.AwardItem(new ItemData { itemQuantity = (int)currentRewardData.rewardValue, itemType = ItemType.Boosters }, Sony.CurrencyEffectorEnum.USERLEVELUP);
                    booster.SetActive(true);
                    // The count is shown only for more than one booster. A value of 3 shows "X3",
                    // and 1 shows nothing.
                    if (currentRewardData.rewardValue > 1)
                    {
                        boosterText.text = "X" + currentRewardData.rewardValue;
                    }
                    break;
                case LevelRewardType.Background:
                    BackgroundManager.UnlockBackground();
                    background.gameObject.SetActive(true);
                    background.sprite = BackgroundManager.GetBackground(SaveService.Instance.playerData.forcedBackground).image;
                    break;
                case LevelRewardType.Character:
                    // The character is picked by reward value. Value 1 shows gene, value 2 shows
                    // blueGene, and any other value shows no character.
                    if (currentRewardData.rewardValue == 1)
                    {
                        gene.SetActive(true);
                    }
                    if (currentRewardData.rewardValue == 2)
                    {
                        blueGene.SetActive(true);
                    }
                    break;
                case LevelRewardType.PointValue:
                    pointValue.SetActive(true);
                    // The reward value becomes the saved base score multiplier itself, not an
                    // addition to it.
                    SaveService.Instance.playerData.BaseScoreMultiplier = currentRewardData.rewardValue;
                    break;
                default:
                    break;
            }
            
            AudioManager.instance.PlaySoundEffect(levelUpSFX);
            unlockAnimator.SetBool("MissionReward", true);
        }
        
        public void UnlockAnimationAudioTrigger()
        {
            AudioManager.instance.PlaySoundEffect(levelUpRewardSFX);
            FTUEManager.FTUETic();
        }

        public void EndUnlockVisual()
        {
            // Rebinds the items to the missions rolled during PlayerLevelUp before they come back
            // into view.
            RefreshMissions();
            FTUEManager.FTUETic();
            unlockAnimator.SetBool("MissionReward", false);
            titleText.text = "Missions";
            SetAllToLeft();
            switch (currentRewardData.rewardType)
            {
                case LevelRewardType.Booster:
                    break;
                case LevelRewardType.Background:
                    break;
                // Character rewards then open the collection screen: page 3 for value 1, page 6
                // for value 2.
                case LevelRewardType.Character:
                    if (currentRewardData.rewardValue == 1)
                    {
                        GameObject.FindObjectOfType<BaseSceneController>().GoToCollectionScreen(3);
                    }
                    if (currentRewardData.rewardValue == 2)
                    {
                        GameObject.FindObjectOfType<BaseSceneController>().GoToCollectionScreen(6);
                    }
                    break;
                case LevelRewardType.PointValue:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Puts the first three items far left and clears their Complete flag, then bounces every
        /// item to its slot origin in 0.5 s.
        /// </summary>
        public void SetAllToLeft() {
            progressItems[0].transform.localPosition = Vector3.right * -3000f;
            progressItems[1].transform.localPosition = Vector3.right * -3000f;
            progressItems[2].transform.localPosition = Vector3.right * -3000f;

            progressItems[0].animator.SetBool("Complete", false);
            progressItems[1].animator.SetBool("Complete", false);
            progressItems[2].animator.SetBool("Complete", false);

            RefreshMissions();
            
            for(int i = 0; i < progressItems.Count; i++)
            {
                progressItems[i].transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
            }
        }

        [ContextMenu("Test")]
        public void test()
        {
            // Editor helper. It sets the first mission, and the second if there is one, to full
            // progress. The edited value is stored back into the list, so the change holds whether
            // ActiveMission is a struct or a class. The first mission is read without a count
            // check.
            ActiveMission mission = SaveService.Instance.playerData.currentMissions[0];
            mission.progress = SaveService.Instance.playerData.currentMissions[0].totalRequired;            
            SaveService.Instance.playerData.currentMissions[0] = mission;

            if(SaveService.Instance.playerData.currentMissions.Count > 1)
            {
                mission = SaveService.Instance.playerData.currentMissions[1];
                mission.progress = SaveService.Instance.playerData.currentMissions[1].totalRequired;
                SaveService.Instance.playerData.currentMissions[1] = mission;
            }
            
            SaveService.Instance.Save();
            RefreshMissions();
        }

        [ContextMenu("Reset Completion")]
        public void ResetCompletion()
        {
            // Editor helper. It clears only the completed counter and redraws the bar. The level
            // stays the same.
            SaveService.Instance.playerData.completedMissions = 0;
            SaveService.Instance.Save();
            RefreshPlayerLevel();
        }

        public void SwapMission(int slot)
        {
            // The quest is rerolled before the animation so the item that drops back in shows the
            // new mission.
            MissionService.instance.RerollQuest(slot);
            RemoveMission(slot);
            AudioManager.instance.PlaySoundEffect(swapSFX);
        }

        void RemoveMission(int index)
        {
            // The removed item slides out for 1 s. The list is reordered at 1 s, and the new item
            // drops into the last slot at 2 s.
            progressItems[index].transform.DOLocalMove(Vector3.right * 3000f, 1f).SetEase(Ease.InBack);
            StartCoroutine(RollUpMissionsBack(index, 1f));            
            StartCoroutine(DropInMission(2f));
        }

        /// <summary>
        /// Moves the item at index to the end and shifts the later ones up one place, reparenting
        /// each to its new slot. For example, [A,B,C] with index 0 becomes [B,C,A]. The true flag
        /// keeps the shifted items' world positions, so the visual step can animate them.
        /// </summary>
        private IEnumerator RollUpMissionsBack(int index, float delay)
        {
            yield return new WaitForSeconds(delay);

            MissionHUDItem extra = progressItems[index];
            for (int i = index+1; i < progressItems.Count; i++)
            {
                progressItems[i - 1] = progressItems[i];
                progressItems[i - 1].transform.SetParent(progressSlots[i - 1], true);
            }
            progressItems[progressItems.Count - 1] = extra;
            progressItems[progressItems.Count - 1].transform.SetParent(progressSlots[progressItems.Count - 1]);
            StartCoroutine(RollUpMissionsVisual());
        }

        private IEnumerator RollUpMissionsVisual(float delay = 0)
        {
            yield return new WaitForSeconds(delay);

            // Every item except the last is tweened to its slot origin. The last one is left for
            // DropInMission.
            for (int i = 0; i < progressItems.Count - 1; i++)
            {
                progressItems[i].transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
            }

            RefreshMissions();

        }

        private IEnumerator DropInMission(float delay, int index = 0)
        {
            // The index is counted from the end: with three items, 0 means slot 2 and 1 means slot
            // 1.
            index = progressItems.Count - 1 - index;
            // The delay is split 90/10. With a delay of 2, the item is placed at the left after
            // 1.8 s and reparented and bounced in after another 0.2 s.
            yield return new WaitForSeconds(delay * 0.9f);            
            progressItems[index].transform.localPosition = Vector3.right * -2000f;
            progressItems[index].animator.SetBool("Complete", false);
            yield return new WaitForSeconds(delay * 0.1f);
            progressItems[index].transform.SetParent(progressSlots[index]);
                
            progressItems[index].transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutBounce);
        }

        /// <summary>
        /// Items beyond the number of current missions are hidden. Even slots (0 and 2) get the
        /// purple look. The index is set again because the roll-up coroutines reorder the list.
        /// </summary>
        private void RefreshMissions()
        {
            for (int i = 0; i < progressItems.Count; i++)
            {
                if (SaveService.Instance.playerData.currentMissions.Count > i)
                {
                    progressItems[i].gameObject.SetActive(true);
                    progressItems[i].animator.SetBool("Purple", i % 2 == 0);
                }
                else
                {
                    progressItems[i].gameObject.SetActive(false);
                }
                progressItems[i].index = i;
                progressItems[i].Refresh();
            }
        }

        private void RefreshPlayerLevel()
        {
            if (SaveService.Instance.playerData.playerLevel <= MissionService.playerLevelCap)
            {
                levelText.text = "LV." + SaveService.Instance.playerData.playerLevel;
            }
            else
            {
                levelText.text = Localization.GetText("Level_Max");
            }

            UpdatePlayerLevelProgressText();

            // The fill sound plays only when the bar is about to grow. WaitForPlayerLevel, bound
            // to the bar's done event in Init, stops it.
            if (levelProgressBar.fillAmount < (float)SaveService.Instance.playerData.completedMissions / (float)MissionService.instance.GetNeededLevels())
            {
                audioFillID = AudioManager.instance.PlaySoundEffect(fillSFX);
            }
            levelProgressBar.fillAmount = (float)SaveService.Instance.playerData.completedMissions / (float)MissionService.instance.GetNeededLevels();
        }

        private void UpdatePlayerLevelProgressText()
        {
            int progress = SaveService.Instance.playerData.completedMissions;
            int missionsNeeded = MissionService.instance.GetNeededLevels();

            // The text is clamped, so 7 completed out of 5 shows "5/5". The bar ratio above is not
            // clamped.
            if (progress > missionsNeeded)
                progress = missionsNeeded;

            levelProgressText.text = progress + "/" + missionsNeeded;
        }
    }
}
