/*
 * Runs scene transitions behind a loading popup. LoadLevel starts a coroutine that plays the popup
 * intro, raises PreLoadLevelEvent and then does one of two things: when Gameplay is reloaded from
 * Gameplay it loads that scene directly, otherwise it loads a "Blank" scene. From the blank scene,
 * UpdateFromBlankScene must be called once per step: it cleans up pools, service resources, unused
 * assets and garbage, then loads the target scene asynchronously while the slider shows progress.
 * FinishLoading plays the outro and clears isLoading. The first instance persists across scenes,
 * and later instances destroy themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using QuameVio.Emoji;
using QuameVio.ServerService;
using Utils;
using System;

namespace QuameVio.BubbleShooter
{
    public class LoadingScreenLoader : MonoBehaviour
    {
        public Action PreLoadLevelEvent;

        /// <summary>
        /// Static, so the previous and target scene names survive the scene changes made during a
        /// load.
        /// </summary>
        public static string m_prevScene = string.Empty;
        static string m_newScene = string.Empty;

        public bool isLoading
        {
            get
            {
                return m_isLoading;
            }
            private set
            {
                m_isLoading = value;

                // The raycaster is enabled exactly while loading and disabled once loading ends.
                uiBlocker.enabled = m_isLoading;
            }
        }

        bool m_isLoading;

        static LoadingScreenLoader instance;

        [SerializeField]
        AnimatorPopup popup;
        [SerializeField]
        AnimatorPopup secondaryPopup;

        [SerializeField]
        GraphicRaycaster uiBlocker;

        [SerializeField]
        Slider m_slider;

        void Awake()
        {
            // Destroying the whole GameObject, not just this component, stops a duplicate popup
            // from staying in the new scene.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            SetSliderValue(0f);
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        bool locked;

        public void LoadLevel(string levelName)
        {
            // The slider is reset even when the request is rejected below.
            SetSliderValue(0f);

            // A second LoadLevel during a load is ignored with a warning rather than queued.
            if (isLoading)
            {
                Debug.LogWarning("You cannot load multiple levels simultaneously. YOU ARE DOING IT WRONG.");
                return;
            }
            
            //set app background loading priority to high
            Application.backgroundLoadingPriority = ThreadPriority.High;
            StartCoroutine(LoadLevelCoroutine(levelName));
        }

        IEnumerator LoadLevelCoroutine(string levelName)
        {
            //show transition-in animation for loading screen
            SetSliderValue(0f);
            float prevTimeSinceStartup = Time.realtimeSinceStartup;

            isLoading = true;
            locked = true;

            // OnTransitionInEnded clears locked and removes this handler again.
            popup.IntroEndEvent += OnTransitionInEnded;
            popup.isOn = true;

            if (secondaryPopup)
            {
                secondaryPopup.isOn = true;
            }

            float timer = 0f;
            // Waits for the intro to finish, but for at most about 0.5 seconds of deltaTime, so a
            // missing IntroEndEvent cannot stall the load.
            while (locked && timer < 0.5f)
            {
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();

            if (PreLoadLevelEvent != null)
            {
                PreLoadLevelEvent();
            }

            m_prevScene = SceneManager.GetActiveScene().name;
            m_newScene = levelName;

            // Resetting the static counter makes the next blank-scene sequence start at step 1.
            m_frameCounter = 0;

            // Reloading Gameplay from Gameplay skips the blank scene and its cleanup steps. The
            // slider jumps straight to full.
            if (m_prevScene == m_newScene && m_newScene == LoadingScreen.GAME_PLAY_SCENE)
            {
                SetSliderValue(1f);
                SceneManager.LoadScene("Gameplay");
                // LoadScene takes effect on a later frame, so subscribing right after the call
                // still catches this load's sceneLoaded.
                SceneManager.sceneLoaded += HandleSceneLoadedEvent;
            }
            else
            {
                SceneManager.LoadScene("Blank");
            }
        }

        static int m_frameCounter = 0;

        public void UpdateFromBlankScene()
        {
            // One step runs per call, in a fixed order; once the counter passes 6 further calls do
            // nothing until the next load resets it.
            m_frameCounter++;

            switch (m_frameCounter)
            {
                case 1:
                    PoolManager.CleanUpPool();
                    break;
                case 2:
                    // Cleanup runs only when the service loader exists and has that service, so a
                    // missing service is skipped rather than treated as an error.
                    if (BaseServiceLoader.Exists && BaseServiceLoader.Get.ServiceExists<IEmojiRescueService>())
                    {
                        BaseServiceLoader.Get.GetService<IEmojiRescueService>().CleanUpResources();
                    }
                    break;
                case 3:
                    Resources.UnloadUnusedAssets();
                    break;
                case 4:
                    System.GC.Collect();
                    
                    break;
                case 5:
                    // On the blank-scene path PreLoadLevelEvent is raised a second time here,
                    // after the one in LoadLevelCoroutine.
                    if (PreLoadLevelEvent != null)
                    {
                        PreLoadLevelEvent();
                    }
                    
                    break;
                case 6:
                    StartCoroutine(LoadSceneWithProgress(m_newScene));
                    break;
            }
        }

        IEnumerator LoadSceneWithProgress(string sceneName)
        {
            AsyncOperation tempOperation = SceneManager.LoadSceneAsync(sceneName);
            SetSliderValue(0f);

            yield return new WaitForEndOfFrame();

            while (!tempOperation.isDone)
            {
                float curValue = tempOperation.progress;

                // Only forward moves are applied, so the bar never goes backwards while the
                // operation reports progress.
                if (m_slider && curValue >= m_slider.value)
                {
                    SetSliderValue(curValue);
                }

                yield return new WaitForEndOfFrame();
            }

            SetSliderValue(1f);
            // Yielding the IEnumerator runs FinishLoading as a nested coroutine, so the outro
            // starts once the scene is done.
            yield return FinishLoading();
        }

        void HandleSceneLoadedEvent(Scene scene, LoadSceneMode loadMode)
        {
            // Unsubscribing first makes this handler react to a single scene load only.
            SceneManager.sceneLoaded -= HandleSceneLoadedEvent;
            StartCoroutine(FinishLoading());
        }

        IEnumerator FinishLoading()
        {
            //show transition-out animation for loading screen
            locked = true;

            popup.OutroEndEvent += OnTransitionOutEnded;
            popup.isOn = false;

            if (secondaryPopup)
            {
                secondaryPopup.isOn = false;
            }

            float timer = 0f;
            // Same 0.5 second cap as the intro wait, in case OutroEndEvent never fires.
            while (locked && timer < 0.5f)
            {
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
            }
            yield return new WaitForEndOfFrame();

            //set app background loading priority to low
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            isLoading = false;
        }

        void SetSliderValue(float value)
        {
            if (m_slider)
            {
                m_slider.value = value;
            }
        }

        void OnTransitionInEnded(IPopup obj)
        {
            popup.IntroEndEvent -= OnTransitionInEnded;
            locked = false;
        }

        void OnTransitionOutEnded(IPopup obj)
        {
            // Resetting the bar after the outro means the next loading screen starts empty.
            SetSliderValue(0f);
            popup.OutroEndEvent -= OnTransitionOutEnded;
            locked = false;
        }
    }
}
