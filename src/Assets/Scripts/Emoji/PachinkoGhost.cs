/*
 * Drives a pachinko bumper that bobs in place, plays hit and result animations, and tracks every
 * bubble bouncing on the board in one static dictionary shared by all ghosts. Each bubble gets a
 * private copy of its physics material on first contact, its bounce count grows with each ghost
 * hit, and after enough bounces its bounciness, friction and collider radius are damped. Ghost
 * hits and zone kills both report points through the static bounceActionEvent, scaled by
 * ScoreModifier. InitializeStatics must run at level start to reset this shared state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class PachinkoGhost : MonoBehaviour, IPachinko
    {
        public static int ScoreModifier = 1;

        /// <summary>
        /// Per-bubble record: bounceCount is 1 after the first ghost hit and grows from there,
        /// while -1 marks a bubble already scored by a zone.
        /// </summary>
        protected struct BubbleInstanceInfo
        {
            public int bounceCount;
            private PhysicsMaterial2D physicsMaterial;

            public BubbleInstanceInfo(int bounceCount)
            {
                this.bounceCount = bounceCount;
                this.physicsMaterial = null;
            }

            /// <summary>
            /// Clones the collider's material, or the cached one when it has none, and puts the
            /// clone on the collider so damping changes only this bubble.
            /// </summary>
            public BubbleInstanceInfo(Collider2D c2d)
            {
                if (c2d.sharedMaterial != null)
                {
                    physicsMaterial = Instantiate(c2d.sharedMaterial);
                }
                else if (s_cachedPhysicsMaterial != null)
                {
                    physicsMaterial = Instantiate(s_cachedPhysicsMaterial);
                }
                else
                {
                    physicsMaterial = null;
                }

                if (physicsMaterial != null)
                {
                    s_cachedPhysicsMaterial = c2d.sharedMaterial;
                    c2d.sharedMaterial = physicsMaterial;
                }

                this.bounceCount = 1;
            }


            public void DecreasePhysics( float declineRate)
            {
                if (physicsMaterial == null && s_cachedPhysicsMaterial != null)
                {
                    physicsMaterial = Instantiate(s_cachedPhysicsMaterial);
                }

                if ( physicsMaterial != null)
                {
                    // Moves both values toward zero by the rate: at 0.5, a bounciness of 0.8
                    // becomes 0.4 on this call and 0.2 on the next.
                    physicsMaterial.bounciness = Mathf.Lerp(physicsMaterial.bounciness, 0f, declineRate);
                    physicsMaterial.friction = Mathf.Lerp(physicsMaterial.friction, 0f, declineRate);
                }
            }

            public void DeleteMaterial()
            {
                Destroy(physicsMaterial);
            }
        }

        private static int s_totalBounces = 0;
        private static int s_pachinkoBubblesCleared = 0;
        private static bool s_hasCleanedUpBubbles = false;
        /// <summary>
        /// Keyed by bubble id and shared by every ghost; access it through IDToBubbleInstance,
        /// which creates it on first use.
        /// </summary>
        private static Dictionary<int, BubbleInstanceInfo> s_idBubbleInstanceDict;
        private bool m_direction;
        /// <summary>
        /// Bobbing aims for 0.15 units above or below the start but turns around past 0.14, so the
        /// direction flips before the target is reached.
        /// </summary>
        private float ThresholdDistance= 0.14f;
        private float AbsoluteDistance = 0.15f;
        private float timeElapsed;
        private Vector3 m_originalPosition;
        [SerializeField]
        private Transform m_bouncePointsPosition;
        [SerializeField]
        private int m_ghostID;
        [SerializeField]
        private int bouncePoints = 25;
        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private AudioClip m_bummerHitSfx;

        [SerializeField]
        private int DeclineBounceThreshold = 3;
        [SerializeField]
        private float DeclineRate = 0.5f;
        [SerializeField]
        private float ColliderDeclineRate = 0.2f;

        public bool m_codeControlledBob;

        public static event System.Action<int, IPachinko> bounceActionEvent;
        private static float AverageBounces
        {
            get
            {
                // Floats avoid integer truncation: 10 bounces over 4 bubbles gives 2.5; with no
                // bubbles cleared the result is NaN.
                return (float)s_totalBounces / (float)s_pachinkoBubblesCleared;
            }
        }
        private static PhysicsMaterial2D s_cachedPhysicsMaterial;
        public void TurnBlue()
        {
            PlayWinAnimation(true);
        }

        public void ResetTurnBlue()
        {
            PlayWinAnimation(false);
            m_animator.SetBool("Reset", true);
        }

        protected static Dictionary<int, BubbleInstanceInfo> IDToBubbleInstance
        {
            get
            {
                if (s_idBubbleInstanceDict == null)
                {
                    s_idBubbleInstanceDict = new Dictionary<int, BubbleInstanceInfo>();
                }
                return s_idBubbleInstanceDict;
            }
        }

        public Transform scoreOffset
        {
            get
            {
                // Falls back to the ghost's own transform when no bounce-points anchor is set.
                return (m_bouncePointsPosition != null) ? m_bouncePointsPosition : this.transform;
            }
        }

        public int pachinkoID
        {
            get
            {
                return m_ghostID;
            }
        }

        private void Awake()
        {
            m_originalPosition = this.transform.localPosition;
            // A random start phase keeps several ghosts from bobbing in step.
            timeElapsed = Random.Range(0f, 1f);
        }

        private void Update()
        {
            if (m_codeControlledBob)
            {
                CodeControlledBob();
            }

            // The static flag lets only the first ghost to update each frame sweep out bubbles
            // marked -1, and LateUpdate clears it for the next frame. Keys are collected first
            // because removing from a dictionary while enumerating it throws.
            if (!s_hasCleanedUpBubbles)
            {
                List<int> deadKeys = new List<int>();
                var enumerator = IDToBubbleInstance.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Value.bounceCount < 0)
                    {
                        deadKeys.Add(enumerator.Current.Key);
                    }
                }
                for (int i = 0; i < deadKeys.Count; i++)
                {
                    IDToBubbleInstance.Remove(deadKeys[i]);
                }
                s_hasCleanedUpBubbles = true;
            }
        }

        private void LateUpdate()
        {
            s_hasCleanedUpBubbles = false;
        }

        private float GetPointAbove(float amount)
        {
            return m_originalPosition.y + amount;
        }

        private float GetPointBelow(float amount)
        {
            return m_originalPosition.y - amount;
        }

        /// <summary>
        /// Unity also calls a method with this name in the editor when the component is reset.
        /// </summary>
        private void Reset()
        {
            m_direction = !m_direction; //flip direction
            timeElapsed = 0f;
        }

        public void PlayWinAnimation(bool win = true)
        {
            m_animator.SetBool("Win", win);
        }

        public void PlayLoseAnimation(bool lose = true)
        {
            m_animator.SetBool("Lose", lose);
        }

        public void PlayJumpOffScreenAnimation()
        {
            m_animator.SetTrigger("JumpOffScreen");
            // Bobbing is stopped so code no longer sets localPosition while the animation plays;
            // the ghost is deactivated 1.5 seconds later.
            m_codeControlledBob = false;
            StartCoroutine(DisableGhostAfterDelay(1.5f));
        }

        IEnumerator DisableGhostAfterDelay(float delay = 1f)
        {
            yield return new WaitForSeconds(delay);
            this.gameObject.SetActive(false);
        }

        private void CodeControlledBob()
        {
            Vector3 newPos = this.transform.localPosition;
            float deltaTime = Time.deltaTime;

            // The Lerp factor grows by 0.2 to 0.3 of the frame time, so it reaches 1 after roughly
            // 3.3 to 5 seconds unless the threshold flips direction first.
            timeElapsed += deltaTime * Random.Range(0.2f, 0.3f);
            newPos.y = Mathf.Lerp(newPos.y, m_direction ? GetPointAbove(AbsoluteDistance) : GetPointBelow(AbsoluteDistance), timeElapsed);

            if (newPos.y > GetPointAbove(ThresholdDistance) ||
                newPos.y < GetPointBelow(ThresholdDistance))
            {
                Reset();
            }

            this.transform.localPosition = newPos;
        }

        public void OnCollisionExit2D(Collision2D coll)
        {
            BaseBubble target = coll.collider.GetComponent<BaseBubble>();
            if (target != null)
            {
                // First contact creates the entry with one bounce; a bubble with no collider only
                // logs a warning, gets no entry and so earns no bounce points.
                if (!IDToBubbleInstance.ContainsKey(target.id))
                {
                    if(target.collider2d != null)
                    {
                        BubbleInstanceInfo newInfo = new BubbleInstanceInfo(target.collider2d);
                        IDToBubbleInstance.Add(target.id, newInfo);
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("[PachinkoGhost] No Collision2D found on {0}", coll.gameObject.name));
                    }
                }
                else
                {
                    var info = IDToBubbleInstance[target.id];
                    // Entries at -1 belong to bubbles already scored by a zone and keep that mark.
                    if (info.bounceCount > 0)
                    {
                        info.bounceCount++;
                        IDToBubbleInstance[target.id] = info;
                    }
                    else
                    {
                        //We're just still bouncing in the zone
                    }
                }

                if (m_animator != null)
                {
                    m_animator.SetTrigger("Hit");
                    AudioManager.instance.PlaySoundEffect(m_bummerHitSfx);
                }

                if (IDToBubbleInstance.ContainsKey(target.id))
                {
                    int bounceCount = IDToBubbleInstance[target.id].bounceCount;
                    // With the default threshold of 3, damping starts on the third ghost hit; the
                    // radius then moves 20% toward 0.25, so 0.5 becomes 0.45.
                    if (bounceCount >= DeclineBounceThreshold)
                    {
                        IDToBubbleInstance[target.id].DecreasePhysics(DeclineRate);
                        CircleCollider2D circleCollider = coll.collider as CircleCollider2D;
                        if(circleCollider != null)
                        {
                            circleCollider.radius = Mathf.Lerp(circleCollider.radius, .25f, ColliderDeclineRate);
                        }                       
                    }
                    // Fires for any tracked bubble, including one marked -1; with 25 bounce points
                    // and a modifier of 2 the handler gets 50.
                    if (bounceActionEvent != null)
                    {
                        bounceActionEvent(bouncePoints * ScoreModifier, this);
                    }
                }
            }
            
        }

        /// <summary>
        /// Also drops every bounceActionEvent subscriber, so listeners must subscribe again after
        /// this call.
        /// </summary>
        public static void InitializeStatics()
        {
            IDToBubbleInstance.Clear();
            s_pachinkoBubblesCleared = 0;
            s_totalBounces = 0;
            ScoreModifier = 1;
            bounceActionEvent = null;
        }

        /// <summary>
        /// Scores a bubble that reached a zone: a bubble that bounced off ghosts has its cloned
        /// material destroyed, its bounces counted toward the totals and is marked -1, while one
        /// never seen is added already marked -1. Both award the zone's points times ScoreModifier;
        /// a bubble already at -1 earns nothing again.
        /// </summary>
        public static void RemoveBubbleInfo(int bubbleID, PachinkoZone zoneKilledIn)
        {
            if (IDToBubbleInstance.ContainsKey(bubbleID))
            {
                int bubbleBounces = IDToBubbleInstance[bubbleID].bounceCount;
                if (bubbleBounces > 0)
                {
                    IDToBubbleInstance[bubbleID].DeleteMaterial();
                    IDToBubbleInstance[bubbleID] = new BubbleInstanceInfo(-1);
                    s_pachinkoBubblesCleared++;
                    s_totalBounces += bubbleBounces;
                    if (bounceActionEvent != null)
                    {
                        bounceActionEvent(zoneKilledIn.Points * ScoreModifier, zoneKilledIn);
                    }
                }
            }
            else
            {
                BubbleInstanceInfo newInfo = new BubbleInstanceInfo(-1);
                IDToBubbleInstance.Add(bubbleID, newInfo);
                if (bounceActionEvent != null)
                {
                    bounceActionEvent(zoneKilledIn.Points * ScoreModifier, zoneKilledIn);
                }
            }
        }
    }
}
