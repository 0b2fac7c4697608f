/*
 * Drives one cell of an emoji collection grid, showing how close an emoji is to a full set and
 * paying out coins for any surplus. A caller fills the id, rarity, progress, rescued and max
 * properties and then calls UpdateVisuals, which picks the background, tints the icon and shows
 * the remaining count. An incomplete cell starts a coroutine that counts progress up toward
 * rescued and calls UpdateVisuals again once max is reached. On completion the callback and
 * animation run once per item, and any progress above max is capped and turned into coins that
 * scale up and fly to coinEffectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using QuameVio.ServerService;
using Sony;
using Utils;

namespace QuameVio.Emoji{
	
	public class CollectionItemButton : MonoBehaviour
    {
        /// <summary>
        /// Receives the item id when the completion animation is first triggered.
        /// </summary>
        public delegate void PlayedCollectionAnimationDelegate(int id);

        [SerializeField]
        private GameObject m_lockedCommonBackground = null;
        [SerializeField]
        private GameObject m_lockedRareBackground = null;
        [SerializeField]
        private GameObject m_commonBackground = null;
        [SerializeField]
        private GameObject m_rareBackground = null;
        [SerializeField]
        private GameObject m_noticeIcon = null;
        [SerializeField]
        private GameObject m_progressObject = null;
        [SerializeField]
        private Text m_progressText = null;
        [SerializeField]
        private Transform m_emojiPlacement = null;
        [SerializeField]
        private Color m_normalColor;
        [SerializeField]
        private Color m_greyColor;
        [SerializeField]
        private EmojiSpriteObject m_emojiSpriteObject = null;
        [SerializeField]
        private Animator m_emojiUnlockAnim = null;
        [SerializeField]
        private ParticleSystem m_ProgressSparkles = null;
        [SerializeField]
        private ParticleSystem m_coinSparkleEffect = null;
        [SerializeField]
        private ParticleSystem m_coinSparkleEffect2 = null;
        [SerializeField]
        private ParticleSystem m_resetCountersEffect = null;

        /// <summary>
        /// Instantiated once for each surplus coin in IncrimentCoins.
        /// </summary>
        [HideInInspector]
        public GameObject emojiSavedPrefab;

        /// <summary>
        /// World position that spawned coins fly to, read when each coin asks for its target.
        /// </summary>
        [HideInInspector]
        public Transform coinEffectTransform;

        /// <summary>
        /// Supplies the save service for crediting coins; IncrimentCoins also casts it to
        /// CollectionScreenController.
        /// </summary>
        [HideInInspector]
        public BaseScreenController baseController;

        /// <summary>
        /// Makes the sprite Init and the AnimationDisabled choice happen only on the first
        /// UpdateVisuals, so later changes to Unlocked or progress do not re-evaluate them.
        /// </summary>
        private bool loadedImage = false;

        private PlayedCollectionAnimationDelegate m_playAnimationCallback;

        private int m_id;
        public PlayedCollectionAnimationDelegate PlayAnimationCallback { get { return m_playAnimationCallback; } set { m_playAnimationCallback = value; } }

        private bool m_unlocked;
        private bool m_isRare;
        private int m_progress;
        /// <summary>
        /// Target value that DelayedProgressAndCheck animates progress toward, never beyond max.
        /// </summary>
        private int m_rescued;
        private int m_max;
        /// <summary>
        /// Set before the callback check, so if no callback is assigned at that moment the
        /// animation is skipped for good.
        /// </summary>
        private bool m_didPlayCollectionAnim;
        /// <summary>
        /// Holds only the most recent payout; it is overwritten, not summed.
        /// </summary>
        private int m_coinsGivenToPlayer;

        public int id { get { return m_id; } set { m_id = value; } }
        public bool Unlocked { get { return m_unlocked; } set { m_unlocked = value; } }
        public bool IsRare { get { return m_isRare; } set { m_isRare = value; } }
        public int progress { get { return m_progress; } set { m_progress = value; } }
        public int rescued { get { return m_rescued; } set { m_rescued = value; } }
        public int max { get { return m_max; } set { m_max = value; } }
        public bool DidPlayCollectionAnim { get { return m_didPlayCollectionAnim; } set { m_didPlayCollectionAnim = value; } }
        public int CoinsGivenToPlayer { get { return m_coinsGivenToPlayer; } set { m_coinsGivenToPlayer = value; } }

        /// <summary>
        /// The delay is used only when progress is below max, to hold off the count-up.
        /// </summary>
        public void UpdateVisuals(float delay)
        {
			// True while progress is below max, which selects the locked background variants; the
			// Unlocked property separately decides whether the counter is shown.
			bool unlocked = progress < max;

			m_lockedCommonBackground.SetActive(unlocked && !IsRare);
			m_lockedRareBackground.SetActive(unlocked && IsRare);
			m_commonBackground.SetActive(!unlocked && !IsRare);
			m_rareBackground.SetActive(!unlocked && IsRare);

            if (Unlocked)
            {
                m_progressObject.SetActive(progress < max);
                // With max 10 and progress 7 the counter reads 3.
                m_progressText.text = (max - progress).ToString();
            }
            else
            {
                m_progressObject.SetActive(false);
                m_progressText.text = string.Empty;
            }
                
			if(!loadedImage)
			{
				m_emojiSpriteObject.Init(id);
				// The sprite animates only if the item was unlocked and already complete when
				// first loaded.
				if(Unlocked && progress >= max)
				{
					m_emojiSpriteObject.AnimationDisabled = false;
				}
				else
				{
					m_emojiSpriteObject.AnimationDisabled = true;
				}
				
				loadedImage = true;
			}

			// Passing true also collects inactive child images, so hidden icons get the same tint.
			Image[] emoIcons = m_emojiPlacement.GetComponentsInChildren<Image>(true);

			foreach (Image e in emoIcons) 
			{
				e.color = progress < max ? m_greyColor : m_normalColor;
			}

            if (this.progress >= max)
            {
                bool didPlayAnim = false;
                if (!DidPlayCollectionAnim)
                {
                    DidPlayCollectionAnim = true;
                    didPlayAnim = true;
                    if (PlayAnimationCallback != null)
                    {
                        PlayAnimationCallback(id);
                        StartCoroutine(PlayCollectionAnimation());
                    }
                }

                // With progress 12 and max 10, amt is 2: progress is capped to 10, the service
                // caps the stored count, and 2 coins are paid.
                if (this.progress > max)
                {
					LogIt.Tom("Give them coins");
                    int amt = this.progress - max;
                    this.progress = max;
                    MBSingleton<BaseServiceLoader>.Get.GetService<IEmojiRescueService>().CapOffCollectedEmojis(id);
                    IncrimentCoins(amt, didPlayAnim);
                }
            }
            else
            {
                StartCoroutine(DelayedProgressAndCheck(delay));
            }
				
        }

        /// <summary>
        /// Each 0.1 s tick adds one; with progress 3, rescued 6 and max 10 it takes three ticks and
        /// the text shows 6, 5, 4.
        /// </summary>
        private IEnumerator DelayedProgressAndCheck(float delay)
        {
            yield return new WaitForSeconds(delay);
            while (progress < rescued && progress < max)
            {
                yield return new WaitForSeconds(0.1f);
                progress++;
                m_progressText.text = (max - progress).ToString();
            }

            // Progress cannot pass max in the loop, so this re-entry reaches the completion branch
            // without a coin payout.
            if (this.progress >= max)
            {
                UpdateVisuals(0f);
            }
        }

        /// <summary>
        /// Only activates the effect object when one is assigned; nothing here plays or deactivates
        /// it.
        /// </summary>
        public void PlayResetEffect()
        {
            if (m_resetCountersEffect)
            {
                m_resetCountersEffect.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A count of zero or less does nothing. The full amount is credited in one tracked call,
        /// and the coin objects that follow are visual only.
        /// </summary>
        private void IncrimentCoins(int howMany, bool didPlayCollect)
        {
            if (howMany > 0)
            {
				LogIt.Tom("Give them " + howMany + " coins");
                CoinsGivenToPlayer = howMany;

                baseController.m_saveService.playerData.ReceivedCurrencyTracked(howMany, "Collected Emoji In Full Set", CurrencyTypeEnum.COINS, false, CurrencyEffectorEnum.EXTRA_EMOJI);

                for (int i = 0; i < howMany; i++)
                {
                    GameObject emojiObj = UnityEngine.Object.Instantiate(emojiSavedPrefab) as GameObject;
                    emojiObj.transform.SetParent(transform);
                    emojiObj.transform.position = new Vector3(0f, 0f, -1f);
                    emojiObj.transform.localPosition = new Vector3(0f, 0f, -1f);
                    // Starts at zero scale so ScaleEmojiUpThenFlyThemOut can grow it in.
                    emojiObj.transform.localScale = new Vector3(0, 0, 0);

                    EmojiSaved emojiSaved = emojiObj.GetComponentInChildren<EmojiSaved>();
                    emojiSaved.SetCount(-1);
                    emojiSaved.SetEmojiArt(MBSingleton<BaseServiceLoader>.Get.GetService<IEmojiRescueService>().GetEmojiData(1000));
                    emojiSaved.emojitype = EmojiTypeEnum.Small_Gold;
                    // The fly target is supplied on request through the handler, which sets the
                    // finish callback a second time.
                    emojiSaved.RequestFlyToPositionEmoji += HandleRequestFlyToPositionEmoji;
                    emojiSaved.FlyToCallback = HandleFlyToEffectFinishedEmoji;
                    emojiSaved.curveMod = new Vector3(3, 4, 0);				

                    // Starts are staggered by 0.2 s each, so three coins begin at 0, 0.2 and 0.4
                    // s.
                    StartCoroutine(ScaleEmojiUpThenFlyThemOut(emojiObj, emojiSaved, i * 0.2f));
                }

                (baseController as CollectionScreenController).PlayCoinHit();

                // Sparkles play only when this same call did not also start the collection
                // animation.
                if (!didPlayCollect)
                {
                    m_coinSparkleEffect.gameObject.SetActive(true);
                    m_coinSparkleEffect2.gameObject.SetActive(true);
                    m_coinSparkleEffect.Play();
                    m_coinSparkleEffect2.Play();
                }
            }
        }

        private IEnumerator ScaleEmojiUpThenFlyThemOut(GameObject emojiSavedObject, EmojiSaved emojiSaved, float delay)
        {
            yield return new WaitForSeconds(delay);
            float scaleUpTime = 0.3f;
            float timer = 0f;
            // The do-while runs at least one frame, and Vector3.Lerp clamps its factor, so a timer
            // that overshoots 0.3 s still ends at full scale.
            do
            {
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
                emojiSavedObject.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, timer / scaleUpTime);
            } while (timer < scaleUpTime);

            emojiSaved.StartFlySequenceCoroutine();
        }

        private void HandleRequestFlyToPositionEmoji(EmojiSaved thisEmoji)
        {
            // Read when the coin asks, so it uses wherever the target transform is at that moment.
            thisEmoji.FlyToPosition = coinEffectTransform.position;
            thisEmoji.FlyToCallback = HandleFlyToEffectFinishedEmoji;
        }

        private void HandleFlyToEffectFinishedEmoji(EmojiSaved thisEmoji)
        {
            // The coins were credited all at once in IncrimentCoins.
        }

        private IEnumerator PlayCollectionAnimation()
        {
            // Without an animator the coroutine ends at once; otherwise the animator is enabled
            // after half a second.
            if (m_emojiUnlockAnim != null)
            {
                yield return new WaitForSeconds(0.5f);
                m_emojiUnlockAnim.enabled = true;
                yield return new WaitForSeconds(1f);
            }
        }

    }
}
