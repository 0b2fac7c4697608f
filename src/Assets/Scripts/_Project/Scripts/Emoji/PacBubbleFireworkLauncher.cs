/*
 * Launcher for firework bubbles that tracks launched bubbles until their pop ends, and exposes
 * whether any are still popping. BaseBubble instances are popped right away once their drop
 * override clears, instead of through the base timed pop. Launched bubbles have their pop sound
 * removed. Score text effects come from the pool and go back when their animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
    public class PacBubbleFireworkLauncher : BubbleFireworkLauncher
    {
        [SerializeField]
        private GameObject scoreTextEffectPrefab = null;

        public bool areBubblesPopping
        {
            // True while any launched bubble has not yet reported its pop end.
            get { return m_activeBubbles.Count > 0; }
        }

        private List<IBubble> m_activeBubbles;

        void Start()
        {
            // The list is created before the handlers are attached, since both handlers use it.
            m_activeBubbles = new List<IBubble>();

            BubbleLaunchedEvent += HandleBubbleLaunched;
            BubblePopEndedEvent += HandleBubblePopEnd;
        }

        private void OnDisable()
        {
            BubblePopEndedEvent -= HandleBubblePopEnd;
            BubbleLaunchedEvent -= HandleBubbleLaunched;
        }

        protected override IEnumerator SchedulePop(IBubble bubble, float delay)
        {
            // For BaseBubble instances the delay argument is not used; the coroutine waits frame
            // by frame while PopAfterDropConditionOverride is set, then removes the Rigidbody2D
            // and pops.
            if (bubble as BaseBubble != null)
            {
                BaseBubble bb = bubble as BaseBubble;

                while (bb.PopAfterDropConditionOverride)
                {
                    yield return null;
                }

                bubble.PopEndEvent += OnBubblePopped;
                // We want to pop this super bubble right away instead of waiting for it to hit something
                Rigidbody2D rbComponent = bubble.gameObject.GetComponent<Rigidbody2D>();
                Destroy(rbComponent);

                bubble.Pop();
            }
            else
            {
                // Other bubbles go through the base scheduling, which receives the delay.
                yield return base.SchedulePop(bubble, delay);
            }
        }

        private void HandleBubblePopEnd(IBubble bubble)
        {
            m_activeBubbles.Remove(bubble);
        }

        private void HandleBubbleLaunched(IBubble bubble)
        {
            // Added on launch and removed by HandleBubblePopEnd, so the list covers bubbles
            // between launch and pop end.
            m_activeBubbles.Add(bubble);
            (bubble as BaseBubble).popSfx = null;
        }

        protected IScoreTextEffect SpawnScoreAtPosition(int score, Vector3 position)
        {
            // Returns null when no prefab is set; otherwise the caller gets the effect already
            // playing.
            if (scoreTextEffectPrefab == null) { return null; }

            GameObject scoreTextEffectGO = PoolManager.GetInstance(scoreTextEffectPrefab);
            IScoreTextEffect scoreTextEffect = scoreTextEffectGO.GetComponent<IScoreTextEffect>();
            scoreTextEffectGO.transform.position = position;

            scoreTextEffect.AnimationEndEvent += OnScoreTextEffectFinished;
            scoreTextEffect.Play();
            scoreTextEffect.score = score;

            return scoreTextEffect;
        }

        private void OnScoreTextEffectFinished(IScoreTextEffect scoreTextEffect)
        {
            // Unsubscribing before pooling means a reused effect does not call this handler twice.
            scoreTextEffect.AnimationEndEvent -= OnScoreTextEffectFinished;
            PoolManager.PoolObject((scoreTextEffect as IPoolable).gameObject);
        }
    }
}
