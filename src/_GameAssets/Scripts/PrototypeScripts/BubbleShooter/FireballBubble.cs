/*
 * A bubble that does not land on the board. Once activated, it plays a swoosh. Then, every frame
 * in LateUpdate, it schedules an immediate pop for each live bubble collider on layer 8 within
 * half a cell radius. The lowest bubble y in the first frame with a hit sets a ceiling rowLength -
 * 1 rows above it, and bubbles above that ceiling are spared. When the fireball reaches the
 * ceiling or stops moving, it is clamped, marked done, scheduled to pop and raises its activate
 * event. OnSpawn resets all of this state.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class FireballBubble : BaseBubble, IDontLandOnBoard
    {
#region Fields

        [SerializeField] private GameObject artPrefab;
        /// <summary>
        /// Number of rows the fireball may cross, counting the first row it hits.
        /// </summary>
        [SerializeField] private int rowLength = 6;
        [SerializeField] private AudioClip swooshSfx;

        private bool m_isDone = false;
        private bool isActivated = false;

        /// <summary>
        /// Lowest bubble y in the first frame that hits any bubble; null until then.
        /// </summary>
        private float? firstBubblePosition = null;
        /// <summary>
        /// Position at the end of the previous LateUpdate, used to tell that the fireball has
        /// stopped.
        /// </summary>
        private Vector3? previousPosition;

#endregion

#region Properties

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
#endregion

#region Methods

        /// <summary>
        /// Does not call base.Activate; the activate event is raised later, in LateUpdate, when the
        /// fireball finishes.
        /// </summary>
        public override void Activate()
        {
            isActivated = true;
            
            if (swooshSfx)
            {
                AudioManager.instance.PlaySoundEffect(swooshSfx);
            }
        }

        private void LateUpdate()
        {
            if (!isActivated || isDone)
            {
                return;
            }

            bool needToBlast = false;

            if (firstBubblePosition != null)
            {
                // Example: a first bubble at y 2.0, rowLength 6 and row spacing 0.5 give a ceiling
                // at 2.0 + 5 × 0.5 = 4.5. Past it, the fireball is snapped back to 4.5.
                if (gameObject.transform.position.y  >= firstBubblePosition.Value + ( rowLength - 1) * board.verticalDistanceBetweenBubbles)
                {
                    Vector3 position = gameObject.transform.position;
                    position.y = firstBubblePosition.Value + (rowLength-1) * board.verticalDistanceBetweenBubbles;
                    gameObject.transform.position = position;

                    needToBlast = true;
                }
            }

            if (previousPosition != null)
            {
                // No movement since the last frame also ends the flight. Hit detection below still
                // runs in the frame the fireball finishes.
                if ((gameObject.transform.position - previousPosition.Value).magnitude <= float.Epsilon)
                {
                    needToBlast = true;
                }
            }

            if (needToBlast)
            {
                isDone = true;
                SchedulePop(0, false);
                RaiseActivateEvent();
            }



            // Hit detection
            int layerMask = (1 << 8);
            // The search radius is half the board's cell radius. The ceiling is taken only once,
            // from the first frame that hits a bubble.
            Collider2D[] hits = Physics2D.OverlapCircleAll(gameObject.transform.position, board.cellRadius * 0.5f, layerMask);
            if (hits != null)
            {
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
                    if (bubble != null)
                    {
                        if (!bubble.isDropped && !bubble.isPopped && !bubble.isScheduledToPop)
                        {
                            if (firstBubblePosition != null)
                            {
                                // Bubbles above the ceiling are left untouched.
                                if (bubble.gameObject.transform.position.y > firstBubblePosition.Value + (rowLength-1) * board.verticalDistanceBetweenBubbles)
                                {
                                    continue;
                                }
                            }

                            bubble.SchedulePop(0, false);
                        }
                    }
                }
            }
        
            previousPosition = gameObject.transform.position;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();


            // Reset after base.OnSpawn, so each spawn starts inactive, with no ceiling and no
            // previous position.
            m_isDone = false;
            isActivated = false;
            firstBubblePosition = null;
            previousPosition = null;


            SetArt(artPrefab, artPlacement);
        }
    }

#endregion
}
