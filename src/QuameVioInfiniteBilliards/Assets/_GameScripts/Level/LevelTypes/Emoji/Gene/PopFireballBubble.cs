/*
 * Defines a projectile bubble that never lands on the board. SetMovementVector trims its waypoints
 * and starts a coroutine that moves it along them at a fixed speed. Activate is two-phase: the
 * first call starts the animation and sound, and later calls reach base.Activate. While activated,
 * LateUpdate checks a small circle each frame and super-pops, with id -3, every live bubble it
 * touches. That is limited to rowLength rows above the lowest bubble in the first frame that
 * touched any. The bubble pops itself when it passes that limit or stops moving, and then returns
 * to the pool.
 */
namespace QuameVio.BubbleShooter {
	using System.Collections;
	using System.Collections.Generic;
    using QuameVio.ServerService;
    using QuameVio.Emoji;
    using UnityEngine;
    using Utils;
    public class PacPopFireballBubble : BaseBubble, IDontLandOnBoard
    {
        #region private variables
        [SerializeField]
        private GameObject artPrefab;
        /// <summary>
        /// Caps the time used for one movement step at 0.033 s, so at speed 10 a slow frame moves
        /// the fireball at most 0.33 units.
        /// </summary>
        private const float LAG_COMPENSATION = 0.033f;
        [SerializeField]
        private AudioClip swooshSfx;
        [SerializeField]
        private GameObject m_yellowPopEffect;
        /// <summary>
        /// Lowest y among the bubbles hit in the first overlap that found any; it anchors the row
        /// limit and stays fixed afterwards.
        /// </summary>
        private float? firstBubblePosition = null;
        /// <summary>
        /// Position at the end of the previous LateUpdate, used to tell that movement has stopped.
        /// </summary>
        private Vector3? previousPosition = null;
        private bool m_isDone = false;
        private bool isActivated;
        [SerializeField]
        private int rowLength = 6;
        private Animator m_animator;
        #endregion

        #region properties
        public bool isDone 
        {
            get 
            {
                return m_isDone;
            }
            private set 
            {
                m_isDone = value;
            }
        }

        public Animator ArtAnimator
        {
            get
            {
                // Stays null while there is no art, and is looked up again on the next access.
                if (m_animator == null)
                {
                    if (bubbleArt != null)
                    {
                        m_animator = bubbleArt.GetComponent<Animator>();
                    }
                }
                return m_animator;
            }
        }
        #endregion

        public override void Activate()
        {
            // The first call only arms the fireball; base activation happens on any later call.
            if (!isActivated)
            {
                isActivated = true;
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

        private void LateUpdate()
        {
            // Before activation nothing happens. Once done, the object is pooled from here.
            if(!isActivated || isDone)
            {
                if (isDone)
                {
                    PoolManager.PoolObject(gameObject);
                }
                return;
            }
            bool needsPop = false;
            if (firstBubblePosition != null)
            {
                // Limit is the first y plus (rowLength - 1) rows of 2 × cellRadius: rowLength 6
                // with cellRadius 0.5 gives first + 5. Past it, the fireball is clamped back and
                // pops.
                if(gameObject.transform.position.y >= firstBubblePosition + (rowLength - 1) * (board.cellRadius * 2.0f))
                {
                    Vector3 pos = gameObject.transform.position;
                    pos.y = firstBubblePosition.Value + (rowLength - 1) * (board.cellRadius * 2.0f);
                    gameObject.transform.position = pos;
                    needsPop = true;
                }
            }
            if(previousPosition != null)
            {
                Vector3 dir = base.transform.position - previousPosition.Value;
                // No movement since the last frame, as after the final waypoint, also pops the
                // fireball.
                if (dir.magnitude <= float.Epsilon)
                {
                    needsPop = true;
                }
                else
                {
                    dir = base.transform.position + dir;
                    dir.z = base.transform.position.z;
                }
            }
            if (needsPop)
            {
                // isDone is set before Pop so the movement coroutine stops and the next LateUpdate
                // pools the object; the overlap below still runs this frame.
                isDone = true;
                Pop();
            }

			int mask = (1 << 8) | (1 << 17);
			// Only colliders on physics layers 8 and 17 within half a cell radius count as
			// touched.
			Collider2D[] hits = Physics2D.OverlapCircleAll (gameObject.transform.position, board.cellRadius * 0.5f, mask);
			if (hits != null)
			{
                // The anchor is taken from the first frame with any bubble hit and is never moved
                // afterwards.
                if (firstBubblePosition == null)
                {
                    foreach (Collider2D hit in hits)
                    {
                        IBubble bubble = hit.GetComponent<IBubble>();
                        if (bubble != null)
                        {
                            if (firstBubblePosition == null)
                            {
                                firstBubblePosition = bubble.gameObject.transform.position.y;
                            }
                            else
                            {
                                firstBubblePosition = Mathf.Min(firstBubblePosition.Value, bubble.gameObject.transform.position.y);
                            }
                        }
                    }
                }
                foreach (Collider2D hit in hits)
				{
					
					IBubble bubble = hit.GetComponent<IBubble>();
                    // Inactive, dropping, popping or scheduled bubbles are skipped, and so is any
                    // above the row limit. The rest get PopBySuper(-3), which PacColoredBubble
                    // uses to pick its super pop effect.
                    if (bubble != null && bubble.gameObject.activeSelf)
                    {
                        if (!bubble.isDropped && !bubble.isPopped && !bubble.isScheduledToPop)
                        {
                            if (firstBubblePosition != null)
                            {
                                if (bubble.gameObject.transform.position.y > firstBubblePosition + (rowLength - 1) * (board.cellRadius * 2.0f))
                                {
                                    QuameVioLogger.LogWarning(bubble + " will be skipped");
                                    continue;
                                }
                            }
                            bubble.PopBySuper(-3, false);
                            continue;
                        }
                        else
                        {
                            QuameVioLogger.LogWarning(bubble + " is already popping/dropping.");
                        }
                    }
                }
            }
            previousPosition = gameObject.transform.position;
        }
        public override void OnDespawn()
        {
            base.OnDespawn();
        }
        public override void OnSpawn()
        {
            // Resets every per-flight field because pooled instances are reused.
            base.OnSpawn();
            rowLength = MBSingleton<BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterSuperLevel(CharacterEnum.GENE);
            isDone = false;
            isActivated = false;
            firstBubblePosition = null;
            previousPosition = null;
            SetArt(artPrefab, artPlacement);
            if (ArtAnimator != null)
            {
                ArtAnimator.SetTrigger("Init");
            }
        }
        /// <summary>
        /// Replaces, in the caller's own array, every waypoint at or below the current y with the
        /// current position, then starts from the last such index. With the fireball at y 0 and
        /// waypoint y values [-1, 2, -0.5, 5], indices 0 and 2 are replaced, and the path becomes
        /// [current position, the y 5 waypoint].
        /// </summary>
        public void SetMovementVector(Vector2[] waypoints)
        {
            int waypointsref = -1;
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (waypoints[i].y <= this.transform.position.y)
                {
                    waypoints[i] = this.transform.position;
                    waypointsref = i;
                }
            }
            if (waypointsref >= 0)
            {
                Vector2[] waypoint = new Vector2[waypoints.Length - waypointsref];
                for (int j = waypointsref; j < waypoints.Length; j++)
                {
                    waypoint[(j - waypointsref)] = waypoints[j];
                }
                waypoints = waypoint;
            }
            StartCoroutine(RepositionFireBallCoroutine(waypoints));
        }
        IEnumerator RepositionFireBallCoroutine(Vector2[] waypoints)
        {
            float speed = 10f;
            Transform bubbleTransform = this.transform;
            IDontLandOnBoard fireball = this;
            // Index 0 is the starting point. The direction is fixed when each waypoint begins, and
            // the last step is shortened to the remaining distance.
            for (int i = 1; i < waypoints.Length; i++) {
                Vector2 currentWaypoint = waypoints [i];
                Vector2 direction = (currentWaypoint - (Vector2)bubbleTransform.position).normalized;
                bool reachedWaypoint = false;
                // Movement stops early once isDone is set by LateUpdate.
                while (!reachedWaypoint && (fireball == null || !fireball.isDone)) {
                    float distance = ((Vector2)bubbleTransform.position - currentWaypoint).magnitude;
                    Vector2 moveDelta = direction * speed * Mathf.Min(LAG_COMPENSATION, Time.deltaTime);
                    if (moveDelta.magnitude > distance) {
                        moveDelta = Vector2.ClampMagnitude (moveDelta, distance);
                        reachedWaypoint = true;
                    }
                    bubbleTransform.position += (Vector3)moveDelta;

                    yield return null;
                }
            }
            // After the path ends, the object waits until it has popped before returning to the
            // pool.
            while (!isPopped)
            {
                yield return null;
            }
            PoolManager.PoolObject(gameObject);
        }
    }
}
