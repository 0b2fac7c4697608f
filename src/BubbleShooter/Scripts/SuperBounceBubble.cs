/*
 * Turns a bubble into a short-lived sweeping super that pops the board bubbles it passes over
 * instead of landing. The first Activate call arms it and starts a deadline. From then on,
 * FixedUpdate casts a circle along each physics step's movement and hands every hit to
 * TryPopBubble, which records bubbles in a shared set so each one is popped at most once per run.
 * Once the first pop lands, travelled distance also counts. End pops this bubble when the distance
 * limit, the pop count limit or the deadline is passed. OnSpawn loads both limits from the
 * character's super level, so it must run before Activate.
 */
using System.Collections.Generic;
using UnityEngine;
using QuameVio.ServerService;

namespace QuameVio.BubbleShooter
{
    public class SuperBounceBubble : BaseBubble, IDontLandOnBoard
    {

        [SerializeField] private GameObject artPrefab = null;
        [SerializeField] private AudioClip swooshSfx = null;
        [SerializeField] private GameObject m_yellowPopEffect = null;
        private float superDistance = 6;
        private int superPoppedCount = 6;
        private float superTimeOut = 3f;
        private float superTime;

        private Vector2 m_lastPos;
        private float m_totalDistance;
        /// <summary>
        /// Fixed buffer for the non-allocating cast, so at most five hits are handled per physics
        /// step.
        /// </summary>
        private RaycastHit2D[] m_results = new RaycastHit2D[5];
        /// <summary>
        /// Every bubble popped during the current run; its count is checked against
        /// superPoppedCount.
        /// </summary>
        private HashSet<GameObject> m_hitBubbles = new HashSet<GameObject>();
        private bool isOn;
        public bool isDone { get; private set; }
        private bool isActivated;

        private bool isColliding { get; set; }

        private Animator m_animator;

        /// <summary>
        /// Animator on the current art, looked up on first use and then cached.
        /// </summary>
        public Animator ArtAnimator
        {
            get
            {
                if (m_animator == null && bubbleArt != null)
                {
                    m_animator = bubbleArt.GetComponent<Animator>();
                }
                return m_animator;
            }
        }

        public override void Activate()
        {
            // Only the first call after spawn arms the super; later calls fall through to the base
            // activation.
            if (!isActivated)
            {
                isActivated = true;
                isOn = true;
                isDone = false;
                isColliding = false;

                m_lastPos = transform.position;
                m_hitBubbles.Clear();
                m_totalDistance = 0;
                // With the default timeout, the run ends three seconds after activation at the
                // latest.
                superTime = Time.time + superTimeOut;

                if (ArtAnimator != null)
                {
                    ArtAnimator.SetTrigger("Activate");
                }
                if (swooshSfx)
                {
                    AudioManager.instance.PlaySoundEffect(swooshSfx);
                }
            }
            else
            {
                base.Activate();
            }

        }

        private void End()
        {
            isOn = false;
            isDone = true;
            isColliding = false;
            Pop();
        }

        private void FixedUpdate()
        {
            if (isOn)
            {
                Vector2 currPos = transform.position;
                // Sweeps from the previous step's position to the current one, so fast movement
                // can't skip bubbles that lie between physics steps.
                var toPos = currPos - m_lastPos;
                var dir = toPos.normalized;
                var dist = toPos.magnitude;

                int hitCount = Physics2D.CircleCastNonAlloc(m_lastPos, 0.5f, dir, m_results, dist, 256);
                for (int i = 0; i < hitCount && i < m_results.Length; i++)
                {
                    TryPopBubble(m_results[i].collider.gameObject);
                }
                m_lastPos = currPos;
                // Distance only accumulates after the first pop. Example: with a super level of 4,
                // the run ends once more than four units are travelled after the first hit, or
                // once five bubbles have been popped.
                if (isColliding)
                {
                    m_totalDistance += dist;
                    if (m_totalDistance > superDistance)
                    {
                        End();
                    }
                    if (m_hitBubbles.Count > superPoppedCount)
                    {
                        End();
                    }
                }
                if (superTime < Time.time)
                {
                    End();
                }
            }
        }

        private void TryPopBubble(GameObject hitObject)
        {
            // Null objects and bubbles already hit in this run are ignored.
            if (hitObject == null || m_hitBubbles.Contains(hitObject))
                return;

            IBubble bubble = hitObject.GetComponent<IBubble>();
            if (bubble != null)
            {
                // Inactive, dropped, popped or already scheduled bubbles don't count as hits and
                // don't start distance tracking.
                if (bubble.gameObject.activeSelf && !bubble.isDropped && !bubble.isPopped && !bubble.isScheduledToPop )
                {
                    isColliding = true;
                    m_hitBubbles.Add(hitObject);
                    bubble.PopBySuper(-3, false);
                }

            }
        }

        public override void OnDespawn()
        {
            base.OnDespawn();
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            // Both limits come from the same level value, so the pop count and the distance in
            // world units scale together.
            superPoppedCount = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterSuperLevel(CharacterEnum.GENE);
            superDistance = superPoppedCount;
            // Clearing the flag lets the next Activate arm the super again after a respawn.
            isActivated = false;
            isDone = false;
            SetArt(artPrefab, artPlacement);
            if (ArtAnimator != null)
            {
                ArtAnimator.SetTrigger("Init");
            }
        }
    }
}
