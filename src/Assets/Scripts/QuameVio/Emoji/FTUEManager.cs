/*
 * Runs the tutorial through a single scene instance reached by static methods. It shows steps from
 * a database as a scrim, a text box and spawned prefabs, and removes them once their hold time has
 * passed. Inside a level it forwards ticks, input and gauge events to an FTUEForceLevel found in
 * the scene. Outside one, it advances the integer stage through a fixed chain of steps. Scene
 * changes either flag the first or second session on that level object or, for players without an
 * age, open an age-gate popup whose closing queues the pre-game step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace QuameVio.Emoji {
	public class FTUEManager : MonoBehaviour {
        [SerializeField] private TargetingScrim m_scrim;
        [SerializeField] private Transform m_FTUEPopParent;
        [SerializeField] private Animator m_FTUEPopAnimator;
        [SerializeField] private FTUEDatabase m_FTUEDatabase;
        [SerializeField] private RectTransform m_FTUEDialogBox;
        [SerializeField] private Text m_FTUEDialogText;

        /// <summary>
        /// Only the first manager to wake becomes the instance. Every static method goes through
        /// it, so one must exist before they are called.
        /// </summary>
        private static FTUEManager m_instance = null;
        /// <summary>
        /// Time.time before which CloseFTUE refuses to close. Only steps that use the scrim set it.
        /// </summary>
        public float holdTill = 0;
        private FTUEForceLevel m_inLevel;
        protected PopupService m_popupService;

        public static FTUEManager instance { get { return m_instance; } }

        /// <summary>
        /// Out-of-level progress. EnterWorld starts it at 1 or 5, and FTUETic and releases advance
        /// it. Values with no case, such as 0, 3, 4 or 11, are ignored.
        /// </summary>
        public int stage = 0;

        private FTUEForceLevel inLevel
        {
            get
            {
                // Unity's null check is also true for a destroyed object, so the search reruns
                // after the level object is gone. With none in the scene, it searches on every
                // access.
                if (m_inLevel == null)
                {
                    m_inLevel = FindObjectOfType<FTUEForceLevel>();
                }
                return m_inLevel;
            }
        }

        private PopupService popupService
        {
            get
            {
                if (m_popupService == null)
                {
                    m_popupService = FindObjectOfType<PopupService>();
                }
                return m_popupService;
            }
        }

		void Awake() {			
            // Subscribed on every wake, including by managers that do not become the instance.
            SceneManager.activeSceneChanged += SceneChangeEvent;
			if (m_instance == null) {
                m_instance = this;
            }
		}

        void LateUpdate()
        {
            Vector3 worldPos = Vector3.zero;
            bool releaseInput = false;
            bool pressInput = false;
            Vector3 screenMousePos = Vector3.zero;

            // Mouse is read first, with the first touch as a fallback. Without a main camera, both
            // flags stay false.
            if (Camera.main)
            {
                if (Input.mousePresent)
                {
                    screenMousePos = Input.mousePosition;
                    worldPos = Camera.main.ScreenToWorldPoint(screenMousePos);
                    pressInput = Input.GetMouseButton(0);
                    releaseInput = Input.GetMouseButtonUp(0);
                }
                else if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);
                    screenMousePos = touch.position;
                    worldPos = Camera.main.ScreenToWorldPoint(screenMousePos);
                    // A touch counts as pressed until it ends or is cancelled, and as released on
                    // that frame.
                    pressInput = Input.touchCount > 0 && touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended;
                    releaseInput = Input.touchCount > 0 && (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended);
                }
                else
                {
                    pressInput = false;
                    releaseInput = false;
                }
            }
            if (pressInput || releaseInput)
            {
                // Shifts screen pixels to screen-centered coordinates to compare with targetArea;
                // on a 1080x1920 screen, a tap at (640,1010) becomes (100,50). Input outside the
                // target is dropped unless the last target blocks, in which case it passes.
                if (!m_scrim.targetArea.Contains(screenMousePos - (Vector3.right * Screen.width * 0.5f) - (Vector3.up * Screen.height * 0.5f)) && !m_scrim.lastBlock)
                {
                    pressInput = false;
                    releaseInput = false;
                }
            }

            if (pressInput && inLevel != null)
            {
                inLevel.MouseDown();
            }

            if(releaseInput)
            {
                if (inLevel != null)
                {
                    inLevel.MouseUp();
                }
                else
                {
                    // With no level object, a release advances stages 8 and 9 at once, but stage
                    // 10 only when the tutorial can be closed.
                    switch(stage)
                    {
                        case 8:
                            stage++;
                            break;
                        case 9:
                            FTUEManager.instance.stage++;
                            break;
                        case 10:
                            if (FTUEManager.CloseFTUE())
                            {
                                stage++;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the step up by id and logs a warning if it is missing. An analytics event reports
        /// its position as a 1-based index. The scrim, text box and prefab are each optional. The
        /// text box is laid out the same midpoint way as the scrim pieces.
        /// </summary>
        public static void CallFTUE(string id)
        {
            FTUEData ftueData = instance.m_FTUEDatabase.GetFTUE(id);
            
            if (ftueData != null)
            {
                Debug.LogWarning("FTUE '" + id + "' called.");
                Sony.Analytics.TutorialEvent(id, instance.m_FTUEDatabase.GetFTUEIndex(id) + 1);
                if (ftueData.useScrim)
                {
                    if (ftueData.scrimType == TargetingScrimType.Cover)
                    {
                        instance.m_scrim.Cover();

                    }
                    else
                    {
                        instance.m_scrim.Target(ftueData.scrimTarget, ftueData.scrimType, ftueData.scrimBlockTarget);
                    }
                    // Example: with scrimHold 2 at time 10, CloseFTUE returns false until time 12.
                    instance.holdTill = Time.time + ftueData.scrimHold;
                }

                if (ftueData.useTextBox)
                {
                    instance.m_FTUEDialogText.text = ftueData.textText;
                    instance.m_FTUEDialogBox.sizeDelta = ftueData.textRect.size;
                    instance.m_FTUEDialogBox.localPosition = new Vector3(ftueData.textRect.min.x, ftueData.textRect.min.y, -60) + (Vector3)instance.m_FTUEDialogBox.sizeDelta * 0.5f;
                    instance.m_FTUEDialogBox.gameObject.SetActive(true);
                    instance.m_FTUEPopAnimator.enabled = ftueData.bounceTextBox;
                }

                // The prefab is spawned under the pop parent with its local transform reset;
                // CloseFTUE later destroys every child there.
                if (ftueData.prefab != null)
                {
                    Transform pop = Instantiate(ftueData.prefab);
                    pop.SetParent(instance.m_FTUEPopParent);
                    pop.localPosition = Vector3.zero;
                    pop.rotation = Quaternion.identity;
                    pop.localScale = Vector3.one;
                }
            }
            else
            {
                Debug.LogWarning("FTUE '" + id + "' not found.");
            }
        }

        /// <summary>
        /// While the hold runs, it returns false and leaves everything shown. Callers use the
        /// result to decide whether to advance stage.
        /// </summary>
        public static bool CloseFTUE()
        {
            Debug.Log("trying to close FTUE");
            if (Time.time >= instance.holdTill)
            {
                instance.m_scrim.HideScrim();
                instance.m_FTUEDialogBox.gameObject.SetActive(false);
                // The children are gathered into a list before any are destroyed, so the index
                // loop over childCount runs apart from the destruction.
                List<GameObject> children = new List<GameObject>();

                for (int i = 0; i < instance.m_FTUEPopParent.childCount; i++)
                {
                    children.Add(instance.m_FTUEPopParent.GetChild(i).gameObject);
                }

                children.ForEach(child => Destroy(child));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inside a level, the tick belongs to the level object. Outside, stage 1 advances at once.
        /// Stages 2, 8, 9 and 10 advance only once CloseFTUE succeeds. Stages 5, 6 and 7 also open
        /// the next step. A tick during a hold changes nothing.
        /// </summary>
        public static void FTUETic()
        {
            if (instance.inLevel != null)
            {
                instance.inLevel.FTUETic();
            }
            else
            {
                switch (instance.stage)
                {
                    case 1:
                        instance.stage += 1;
                        break;
                    case 2:
                        if (CloseFTUE())
                        {
                            instance.stage += 1;

                        }
                        break;
                    case 5:
                        if (CloseFTUE())
                        {
                            CallFTUE("FTUE_PR2_LevelingCollect");
                            instance.stage += 1;
                        }
                        break;
                    case 6:
                        if (CloseFTUE())
                        {
                            CallFTUE("FTUE_PR2_Collection");
                            instance.stage += 1;
                        }
                        break;
                    case 7:
                        if (CloseFTUE())
                        {
                            CallFTUE("FTUE_PR2_CollectionRewards");
                            instance.stage += 1;
                        }
                        break;
                    case 8:
                        if (CloseFTUE())
                        {
                            instance.stage += 1;
                        }
                        break;
                    case 9:
                        if (CloseFTUE())
                        {
                            instance.stage += 1;
                        }
                        break;
                    case 10:
                        if (CloseFTUE())
                        {
                            instance.stage += 1;
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Subscribing here and unsubscribing on close keeps a single handler attached across
        /// repeated openings.
        /// </summary>
        protected virtual void OpenAgeGatePopup()
        {
            AgeGatePopup popup = popupService.GetPopup<AgeGatePopup>("AgeGatePopup");
            popup.CloseEvent += CloseAgeGatePopup;
            popupService.OpenPopup(popup);
        }

        protected virtual void CloseAgeGatePopup()
        {
            if (popupService == null)
            {
                LogIt.Error(this, "Unable to close the AgeGate. null m_popupService");
                return;
            }

            AgeGatePopup popup = popupService.GetPopup<AgeGatePopup>("AgeGatePopup");
            if (popup == null)
            {
                LogIt.Error(this, "Unable to find the AgeGate to close.");
                return;
            }

            popup.CloseEvent -= CloseAgeGatePopup;

            // After the gate, the mission service's RerollMissionIfNull runs. Level 1 players then
            // get the pre-game step, and the popup is closed last.
            MissionService.instance.RerollMissionIfNull();
            if (SaveService.Instance.playerData.playerLevel == 1)
            {
                FTUEManager.CallFTUE("FTUE_Pre_PregameScreen");
            }
            popupService.ClosePopup(popup);
        }

        /// <summary>
        /// All three connection outcomes do the same: try to close the current step, queue the
        /// pre-game step at player level 1, and clear FacebookHold so the play button responds
        /// again. The close result is ignored.
        /// </summary>
        public static void FacebookConnectionClosed()
        {
            CloseFTUE();
            if (SaveService.Instance.playerData.playerLevel == 1)
            {
                FTUEManager.CallFTUE("FTUE_Pre_PregameScreen");
            }
            FTUEPlayButton.FacebookHold = false;
        }

        public static void FacebookConnectionSuccess()
        {
            CloseFTUE();
            if (SaveService.Instance.playerData.playerLevel == 1)
            {
                FTUEManager.CallFTUE("FTUE_Pre_PregameScreen");
            }
            FTUEPlayButton.FacebookHold = false;
        }

        public static void FacebookConnectionFailed()
        {
            CloseFTUE();
            if (SaveService.Instance.playerData.playerLevel == 1)
            {
                FTUEManager.CallFTUE("FTUE_Pre_PregameScreen");
            }
            FTUEPlayButton.FacebookHold = false;
        }

        /// <summary>
        /// Gauge events are forwarded only when a level object exists; otherwise they are dropped.
        /// </summary>
        public static void SuperHalfFull()
        {
            if (instance.inLevel != null)
            {
                instance.inLevel.SuperHalfFull();
            }
        }

        public static void SuperReady()
        {
            if (instance.inLevel != null)
            {
                instance.inLevel.SuperReady();
            }
        }

        public static void FrenzyHalfFull()
        {
            if (instance.inLevel != null)
            {
                instance.inLevel.FrenzyHalfFull();
            }
        }

        public static void FrenzyFull()
        {
            if (instance.inLevel != null)
            {
                instance.inLevel.FrenzyFull();
            }
        }

        /// <summary>
        /// Unlike the static forwards, this method, FTUELevelStart and ShowTallyTutorial expect a
        /// level object in the scene.
        /// </summary>
        public void BubbleFired()
        {
            inLevel.BubbleFired();
        }

        /// <summary>
        /// Runs on every active scene change. At player level 1 with missions, first-mission
        /// progress 0 sets the level object's firstFTUE and progress 1 sets secondFTUE. The
        /// age-gate branch runs only when that level-1 test fails and playerAge is below 1.
        /// </summary>
        public void SceneChangeEvent(Scene from, Scene level)
        {
            if (SaveService.Instance.playerData.playerLevel == 1 && SaveService.Instance.playerData.currentMissions.Count > 0)
            {
                if (SaveService.Instance.playerData.currentMissions[0].progress == 0 && inLevel != null)
                {
                    inLevel.firstFTUE = true;
                }
                if (SaveService.Instance.playerData.currentMissions[0].progress == 1 && inLevel != null)
                {
                    inLevel.secondFTUE = true;
                }
            }
            else if (SaveService.Instance.playerData.playerAge < 1)
            {
                StartCoroutine(OpenAgeGateDelayed());
            }

        }

        /// <summary>
        /// Waits 0.1 seconds of scaled time before opening the popup.
        /// </summary>
        public IEnumerator OpenAgeGateDelayed()
        {                         
            yield return new WaitForSeconds(0.1f);
            OpenAgeGatePopup();
        }

        /// <summary>
        /// Hides any scrim. For level 1 players it starts the out-of-level chain: progress 1 shows
        /// the missions step, sets the level start time to 60 and sets stage 1; progress 2 shows
        /// the leveling step and sets stage 5. Other progress values leave stage unchanged.
        /// </summary>
        public static void EnterWorld()
        {
            instance.m_scrim.HideScrim();
            if (SaveService.Instance.playerData.playerLevel == 1 && SaveService.Instance.playerData.currentMissions.Count > 0)
            {
                if (SaveService.Instance.playerData.currentMissions[0].progress == 1)
                {
                    GamePlayConsts.LEVEL_START_TIME = 60;
                    CallFTUE("FTUE_PR1_Missions");
                    instance.stage = 1;
                }
                if (SaveService.Instance.playerData.currentMissions[0].progress == 2)
                {
                    CallFTUE("FTUE_PR2_Leveling");
                    instance.stage = 5;
                }
            }



        }

        public void FTUELevelStart()
        {
            inLevel.StartTutorial();
        }

        public static void ShowTallyTutorial()
        {
            instance.inLevel.Tally();
        }
    }
}
