/*
 * Player launcher for the pachinko-style board. In LateUpdate it turns a released mouse click or
 * touch outside a dead zone into a wall-only trajectory from the active bubble. It hands that path
 * to deadly cells that handle thrown vectors, then runs the base launcher update. GetTrajectory
 * traces the shot with circle casts, reflecting off walls and stopping on bubbles or when the path
 * stops climbing. Pachinko zone colliders and their ghosts are enabled, animated and forward
 * bounce scores through PacMan animation states and the one-shot animation events wired in Awake.
 * SetActiveSuper instantiates the aim line prefab for the current super.
 */
using System;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using Utils;
using QuameVio.ServerService;
using UnityEngine;

namespace QuameVio.Emoji
{
    public class PacBubbleLauncher : BubbleLauncher
    {
        public event Action<bool> BubbleInutChangedEvent;
        /// <summary>
        /// Raised by DispatchBounceEvent with the points and pachinko object of each ghost bounce.
        /// </summary>
        public event Action<int, IPachinko> bounceActionFromShooter;

        [SerializeField]
        private AnimatorOneShotAnimation[] m_oneShotAnimationTriggers;
        [SerializeField]
        private Collider2D[] pachinkoZones;
        [SerializeField]
        private Collider2D m_extraTapDeadZone;
        [SerializeField]
        private Animator m_gainBubbleAnimator;
        [SerializeField]
        private Animator m_bubbleIntroAnimator;		
        [SerializeField]        
        private Transform m_emojiCharacterPlacement;        

        [SerializeField]
        private HiFiveSuperAimLine m_hiFiveAimLine;
        [SerializeField]
        private GeneSuperAimLine m_geneAimLine;
        [SerializeField]
        private JailBreakSuperAimLine m_jailBreakAimLine;

        /// <summary>
        /// Path from the last accepted release, filled by GetTrajectory.
        /// </summary>
        private List<Vector2> m_previousPointTrajectory;

        /// <summary>
        /// When set, GetTrajectory cuts the path where it crosses board.maxY and stops there.
        /// </summary>
        [NonSerialized]
        public bool popSuperThrownBubbleAtTop = false;

        private bool m_bubblesCanBeThrown = false;

        private Camera m_gameCamera;

        public Transform EmojiCharacterPlacement
        {
            get { return m_emojiCharacterPlacement; }
        }

        public void PlayIntro()
        {
            m_bubbleIntroAnimator.SetBool("active", true);
        }

        protected void Awake()
        {
            shootingSpeed = 42;
            // Throwing starts disabled; AllowBubblesToBeThrown turns it on.
            BubblesCanBeThrown = false;

            m_oneShotAnimationTriggers[0].Play();
            m_oneShotAnimationTriggers[0].StartEvent += HandleAnimationStartEvent;
            m_oneShotAnimationTriggers[1].StartEvent += HandleSwapAnimationEvent;
            m_oneShotAnimationTriggers[2].StartEvent += HandleNewBubbleAnimationEvent;
        }

        private void OnDestroy()
        {
        }
        
        protected override void LateUpdate()
        {
            if (BubblesCanBeThrown)
            {
                bool isInputting = false;
                Vector3 touchWorldLocation = Vector3.zero;
                Vector3 touchScreenLocation = Vector3.zero;
                // Without a main camera isInputting stays false, but the base update still runs.
                if (Camera.main)
                {
                    // When a mouse is present, touch input is ignored. In both cases only a
                    // release counts: GetMouseButtonUp, or a first touch that Ended or was
                    // Canceled.
                    if (Input.mousePresent)
                    {
                        touchScreenLocation = Input.mousePosition;
                        touchWorldLocation = Camera.main.ScreenToWorldPoint(touchScreenLocation);
                        isInputting = Input.GetMouseButtonUp(0);
                    }
                    else
                    {
                        if (Input.touchCount > 0)
                        {
                            Touch theTouch = Input.GetTouch(0);
                            touchScreenLocation = theTouch.position;
                            touchWorldLocation = Camera.main.ScreenToWorldPoint(touchScreenLocation);
                            isInputting = Input.touchCount > 0 && (theTouch.phase == TouchPhase.Ended || theTouch.phase == TouchPhase.Canceled);
                        }
                        else
                        {
                            isInputting = false;
                        }
                    }
                }

                if (isInputting)
                {
                    // A release inside the dead zone is dropped before any trajectory is computed.
                    if (!IsLocationLegal(touchWorldLocation, touchScreenLocation))
                    {
                        isInputting = false;
                    }
                    else
                    {
                        IBubble activeBubble = bubbleQueue.activeBubble;

                        // This trajectory ignores bubbles, so only walls bend it.
                        const bool ignoreBubbles = true;
                        if (activeBubble != null)
                        {
                            // The aim direction runs from the active bubble to the release point.
                            GetTrajectory(activeBubble.gameObject.transform.position, touchWorldLocation - activeBubble.gameObject.transform.position, ignoreBubbles, out m_previousPointTrajectory);

                            if (m_previousPointTrajectory.Count >= 2)
                            {
                                // Only deadly cells that implement IHandleThrownVector receive the
                                // path; the cast check skips the others.
                                List<IBubble> cells = board.GetCells(BlockStates.Deadly);

                                foreach (IBubble subCell in cells)
                                {
                                    IHandleThrownVector cell = subCell as IHandleThrownVector;
                                    if (cell != null)
                                    {
                                        cell.HandleThrow(m_previousPointTrajectory);
                                    }
                                }
                            }
                        }
                    }
                }
                
                // The base update runs only while throwing is allowed, so disabling throwing also
                // stops it.
                base.LateUpdate();
            }
        }

        public void AllowBubblesToBeThrown()
        {
            BubblesCanBeThrown = true;
        }

        public void Hide(bool hidden)
        {
        }

        public void SuperEndOfTurn()
        {
        }

        public bool BubblesCanBeThrown
        {
            get
            {
                return m_bubblesCanBeThrown;
            }
            set
            {
                m_bubblesCanBeThrown = value;
            }
        }

        public void SetGainBubbleCount(int newValue)
        {
            // The value is negated before it reaches the animator: a gain of 3 sets Bubbles to -3.
            newValue *= -1;
            m_gainBubbleAnimator.SetInteger("Bubbles", newValue);

        }

        protected override void BubbleThrownStart()
        {
        }
	
        protected override void BubbleThrownEnded()
        {
            if (bubbleQueue.bubbleCount > 0)
            {
            }
        }

        protected override void BubbleWaypointStarted(Vector2 direction)
        {
        }

        private void HandleAnimationStartEvent(IOneShotAnimation thing)
        {

            // Ghost statics are reset before the bounce handler is attached, and the zones are
            // enabled afterwards.
            PachinkoGhost.InitializeStatics();
            PachinkoGhost.bounceActionEvent += DispatchBounceEvent;


            foreach (Collider2D pachinkoZone in pachinkoZones)
            {
                pachinkoZone.enabled = true;
            }
        }

        private void HandleSwapAnimationEvent(IOneShotAnimation thing)
        {
            PacAudioManager audio = AudioManager.instance as PacAudioManager;

            if(audio != null)
            {
                audio.PlaySoundEffect(audio.AudioDB.GetAudioClip("BubbleSwap"));
            }
        }

        private void HandleNewBubbleAnimationEvent(IOneShotAnimation thing)
        {
        }

        private void DispatchBounceEvent(int bouncePoints, IPachinko pachinkoObject)
        {
            // Forwarded only when something has subscribed, so a bounce with no listener does
            // nothing.
            if (bounceActionFromShooter != null)
            {
                bounceActionFromShooter(bouncePoints, pachinkoObject);
            }
        }

        public void PlayPacManAnimation(PacManAnimStates state, Action<PacManAnimStates> callback = null)
        {
            // Win re-enables the zone colliders and Lose plays each ghost's lose animation with
            // true. The idle and Exit states do nothing, and any other state plays the lose
            // animation with false. Null zone entries are skipped.
            switch (state)
            {
                case PacManAnimStates.Win_Idle:
                case PacManAnimStates.Lose_Idle:
                    break;
                case PacManAnimStates.Win:
                    foreach(Collider2D pachinko in pachinkoZones)
                    {
                        if(pachinko == null) { continue; }
                        pachinko.enabled = true;
                    }
                    break;
                case PacManAnimStates.Lose:
                    foreach (Collider2D pachinko in pachinkoZones)
                    {
                        if (pachinko == null) { continue; }
                        PachinkoGhost ghost = pachinko.GetComponent<PachinkoGhost>();
                        if (ghost != null)
                        {
                            ghost.PlayLoseAnimation(true);
                        }
                    }
                    break;
                case PacManAnimStates.Exit:

                    break;
                default:
                    foreach (Collider2D pachinko in pachinkoZones)
                    {
                        if (pachinko == null) { continue; }
                        PachinkoGhost ghost = pachinko.GetComponent<PachinkoGhost>();
                        if (ghost != null)
                        {
                            ghost.PlayLoseAnimation(false);
                        }
                    }
                    break;
            }
        }

        public void QueueNextPacManAnimation(PacManAnimStates newState)
        {
        }

        public bool PlayPacManAnimationIfStateIs(PacManAnimStates newState, PacManAnimStates[] triggerStates, bool queueIfNot = false, Action<PacManAnimStates> callbackOnDone = null)
        {
            bool success = false;
            
            return success;
        }

        public void ForceTurnBlue(bool isBlue)
        {
            foreach (Collider2D pachinko in pachinkoZones)
            {
                PachinkoGhost ghost = pachinko.GetComponent<PachinkoGhost>();
                if (ghost != null)
                {
                    if(isBlue)
                    {
                        ghost.TurnBlue();
                    }
                    else
                    {
                        ghost.ResetTurnBlue();
                    }
                }
            }
        }

        public void TriggerPachinkoComplete()
        {
            foreach (Collider2D pachinko in pachinkoZones)
            {
                // ScoreModifier is static, so setting it to 2 affects every ghost; it is only set
                // when pachinkoZones has at least one entry.
                PachinkoGhost.ScoreModifier = 2;
                PachinkoGhost ghost = pachinko.GetComponent<PachinkoGhost>();
                if (ghost != null)
                {
                    ghost.PlayWinAnimation(true);
                }

            }
        }

        private void HandlePacmanExitTriggers(int index)
        {
            // An index of 999 returns without touching any zone; any other value must be a valid
            // index into pachinkoZones.
            if (index == 999) { return; }

            Collider2D pachinko = pachinkoZones[index];

            PachinkoGhost ghost = pachinko.GetComponent<PachinkoGhost>();
            if (ghost != null)
            {
                ghost.PlayJumpOffScreenAnimation();
            }
        }

        public Camera GameCamera
        {
            get
            {
                return m_gameCamera;
            }
            set
            {
                m_gameCamera = value;
            }
        }

        protected override bool IsLocationLegal(Vector3 touchLocation, Vector3 screenTouchLocation)
        {
            bool isLocationLegal = true;

            // Only the dead zone is checked; the screen position is not used.
            if (m_extraTapDeadZone.OverlapPoint(new Vector2(touchLocation.x, touchLocation.y)))
            {
                isLocationLegal = false;
            }

            return isLocationLegal;
        }
        
        /// <summary>
        /// Shared two-entry buffer for the non-allocating casts in GetTrajectory; only the first
        /// hit is read.
        /// </summary>
        private RaycastHit2D[] hits = new RaycastHit2D[2];

        protected override bool GetTrajectory(Vector2 initialPoint, Vector2 direction, bool ignoreBubbles, out List<Vector2> points)
        {
            points = new List<Vector2>();

            float smallestSurfaceAngle = 125f;
            float surfaceAngle = Vector2.Angle(Vector2.down, direction);

            // Shots must point within 55 degrees of straight up, meaning an angle from down of at
            // least 125. Straight up gives 180 and passes; a horizontal aim gives 90 and returns
            // false with an empty list.
            if (surfaceAngle < smallestSurfaceAngle)
            {
                return false;
            }

            Vector2 rayOrigin = initialPoint;
            // Starts as right and is replaced by a wall's normal on each wall hit, so the
            // reflection below uses the last wall touched.
            Vector2 rayNormal = Vector2.right;
            points.Add(rayOrigin);

            direction = direction.normalized;
            float actualRadius = board.cellRadius;
            // When the full-size cast hits something other than a wall, a second cast with this
            // smaller radius decides between a wall and a bubble.
            float smallerRadius = actualRadius * smallBubbleRadiusFactor;

            int bounceCount = 0;
            const int bounceMax = 10;
            int numHits;

            int bubbleLayer = 8;
            int pachinkoLayer = 12;
            int wallLayer = 11;
            int superBubbleLayer = 13;

            int ignoreBubblesLayerMask;

            // With ignoreBubbles only walls are cast against; otherwise bubble, pachinko, wall and
            // super bubble layers all stop the ray.
            if (ignoreBubbles)
            {
                ignoreBubblesLayerMask = (1 << wallLayer);
            }
            else
            {
                ignoreBubblesLayerMask = (1 << bubbleLayer) | (1 << pachinkoLayer) | (1 << wallLayer) | (1 << superBubbleLayer);
            }

            bool isDone = false;
            // Each accepted point must lie higher than the previous one; the path ends as soon as
            // a hit is not above the highest point so far.
            float lastHighestHitpointY = -66;
            while (!isDone)
            {
                Vector2 hitPoint = Vector3.zero;
                // The cast starts 0.1 units ahead of the origin so it does not register the
                // surface the last point sits on.
                numHits = Physics2D.CircleCastNonAlloc(rayOrigin + (direction * 0.1f), actualRadius, direction, hits, Mathf.Infinity, ignoreBubblesLayerMask);

                if (numHits > 0)
                {
                    hitPoint = hits[0].centroid;

                    if (hits[0].collider.gameObject.layer == wallLayer)
                    {
                        // A wall hit keeps the circle's centre at contact as the next point and
                        // stores the wall normal for the reflection.
                        rayNormal = hits[0].normal;
                    }
                    else
                    {
                        // A non-wall hit is recast from the origin itself with the smaller radius;
                        // if that cast reaches a wall first, the full-size wall-only cast supplies
                        // the point and the path keeps bouncing.
                        numHits = Physics2D.CircleCastNonAlloc(rayOrigin, smallerRadius, direction, hits, Mathf.Infinity, ignoreBubblesLayerMask);

                        if (numHits > 0)
                        {
                            if (hits[0].collider.gameObject.layer == wallLayer)
                            {
                                numHits = Physics2D.CircleCastNonAlloc(rayOrigin + (direction * 0.1f), actualRadius, direction, hits, Mathf.Infinity, (1 << wallLayer));
                                if(numHits > 0 && hits[0].collider != null)
                                {
                                    hitPoint = hits[0].centroid;
                                }
                            }
                            else
                            {
                                // A bubble ends the path, with the end point pushed forward for a
                                // super bubble and pulled back for others. With cellRadius 0.5 and
                                // a smaller radius of 0.4, a super bubble ends 0.9 past the
                                // centroid and another bubble 0.1 before it.
                                if (hits[0].collider.gameObject.layer == superBubbleLayer)
                                {
                                    hitPoint = hits[0].centroid + (smallerRadius * direction) + (direction * actualRadius);
                                }
                                else
                                {
                                    hitPoint = hits[0].centroid + (smallerRadius * direction) - (direction * actualRadius);
                                }

                                isDone = true;
                            }
                        }
                    }
                }
                else
                {
                    // A cast that hits nothing returns false, leaving points with the origin and
                    // any earlier bounces.
                    return false;
                }

                if (popSuperThrownBubbleAtTop && hitPoint.y > board.maxY)
                {
                    isDone = true;

                    // The replacement point is where the segment from the last point toward the
                    // hit crosses y = maxY. From (0,0) toward (2,4) with maxY 2, the ratio x/y is
                    // 0.5, so xDiff = 0.5 * 2 = 1 and the point becomes (1,2).
                    if (points.Count > 0)
                    {
                        Vector2 directionTemp = points[points.Count - 1];
                        Vector2 lastPointVectors = directionTemp - hitPoint;
                        lastPointVectors.Normalize();
                        float yDiff = board.maxY - directionTemp.y;
                        float xDiff = (lastPointVectors.x * yDiff) / lastPointVectors.y;
                        Vector2 yAdjustment = new Vector2(xDiff, yDiff);
                        hitPoint = directionTemp + yAdjustment;
                    }
                }

                // Each new point becomes the next origin, and the direction is reflected about
                // rayNormal.
                if(hitPoint.y > lastHighestHitpointY)
                {
                    lastHighestHitpointY = hitPoint.y;
                    points.Add(hitPoint);
                    rayOrigin = points[points.Count - 1];
                    direction = Vector2.Reflect(direction, rayNormal);
                }
                else
                {
                    isDone = true;
                }

                // After ten casts the path is returned as it stands, with true.
                if (++bounceCount == bounceMax)
                {
                    return true;
                }
            }

            // Fewer than two points give no segment, so the list is cleared and false returned.
            if (points.Count < 2)
            {
                points.Clear();
                return false;
            }

            return true;
        }

        private void HandleHideSuperArtworkEvent()
        {
            // Needs a non-null active bubble.
            bubbleQueue.activeBubble.bubbleArt.SetActive(false);
        }

        private bool m_settingBeforeVideo;

        private void HandleVideoAdStartedEvent()
        {
            // The throwing flag is saved when the ad starts and restored on close; a close without
            // a prior start restores the field's default false.
            m_settingBeforeVideo = BubblesCanBeThrown;
            BubblesCanBeThrown = false;
        }

        private void HandleVideoAdCloseEvent()
        {
            BubblesCanBeThrown = m_settingBeforeVideo;
        }
        
        private void OnDisable()
        {
        }
        #region Super Aim Logic 

        public void SetActiveSuper(SuperType curSuper)
        {
            // Each call instantiates a new copy of the matching prefab: SuperChomp uses the HiFive
            // line, BounceChomp the Gene line and SplitChomp the JailBreak line.
            switch (curSuper)
            {
                case SuperType.SuperChomp:
                    HiFiveSuperAimLine hifiveAimLine = Instantiate(m_hiFiveAimLine);
                    ActiveSuperAimLine = hifiveAimLine;
                    break;
                case SuperType.BounceChomp:
                    GeneSuperAimLine geneAimLine = Instantiate(m_geneAimLine);
                    ActiveSuperAimLine = geneAimLine;
                    break;
                case SuperType.SplitChomp:
                    JailBreakSuperAimLine jailbreakAimLine = Instantiate(m_jailBreakAimLine);
                    ActiveSuperAimLine = jailbreakAimLine;
                    break;
                default:
                    // Any other super logs an error and leaves ActiveSuperAimLine unchanged.
                    Debug.LogError(GetType() + "::SetActiveSuper() - This super does not have an active ISuperAimLine. - " + curSuper);
                    break;
            }
        }

        public void DisableSuperAimLine()
        {
            // Setting null detaches the current aim line; this method does not destroy the
            // instance.
            ActiveSuperAimLine = null;
        }
        #endregion
    }
}
