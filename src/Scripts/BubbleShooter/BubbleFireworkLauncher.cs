/*
 * Runs the end-of-level firework. After clearing the queue, it generates bubbles, throws each one
 * upward with random sideways force and spin, pops each after a random delay, and waits until
 * every launched bubble has finished popping. Init must supply the Board and BubbleQueue before
 * StartBubbleFireworks is called. isPlaying drives an animator bool, and events report the start,
 * each launch, each finished pop and the end.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BubbleFireworkLauncher : MonoBehaviour
    {
        public float verticalForce = 800;
        public float minHorizontalForce = -150;
        public float maxHorizontalForce = 150;
        public float minTorque;
        public float maxTorque;
        public float minPopDelay = 4f;
        public float maxPopDelay = 4f;

        [SerializeField]
        Animator vfxAnimator;

        [SerializeField]
        string vfxOnParameter;

        [SerializeField]
        AudioClip[] bubbleFireSfxs;

        private bool m_isPlaying;

        public float m_fireworkMaxLaunchDuration = 1.5f; //This is the time it takes to launch all the bubbles, it may be less depending upon how many bubbles a fire need to be launch.
        public float m_maxSingleBubbleDuration = 0.1f;//This is the longest time any individual fireworks will take.

        /// <summary>
        /// Launch and pop counters; the sequence ends once they are equal after launching stops.
        /// </summary>
        private int launchedBubbleCount;
        private int poppedBubbleCount;

        public BubbleQueue bubbleQueue { get; private set; }
        public Board board { get; private set; }
        public int bubbleCount { get; private set; }

        /// <summary>
        /// Setting this also writes the value to the animator parameter named vfxOnParameter, when
        /// an animator is assigned.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                return m_isPlaying;
            }
            private set
            {
                m_isPlaying = value;

                if (vfxAnimator)
                {
                    vfxAnimator.SetBool(vfxOnParameter, m_isPlaying);
                }
            }
        }

        public event Action BubbleFireworkStartEvent;
        public event Action BubbleFireworkEndEvent;

        public event Action<IBubble> BubbleLaunchedEvent;
        public event Action<IBubble> BubblePopEndedEvent;


        //init
        public void Init(Board board, BubbleQueue bubbleQueue) {
            // Must run before StartBubbleFireworks, because the sequence reads board and
            // bubbleQueue.
            this.board = board;
            this.bubbleQueue = bubbleQueue;
        }

        public void StartBubbleFireworks(int bubbleCount) {

            //Clear the bubble queue before the fireworks so that the preview doesn't show in the current level.
            bubbleQueue.ClearQueue();

            Debug.LogWarning("**** KESTREL **** - Hack to remove Fireworks.");
            bubbleCount = 0;
            this.bubbleCount = bubbleCount;
            StartCoroutine(BubbleFireworksSequence());
        }

        IEnumerator BubbleFireworksSequence() {
            // Hack to make the gravity faster on the fireworks.
            Physics.gravity += new Vector3(0, -4.3f, 0);

            isPlaying = true;

            if (BubbleFireworkStartEvent != null)
                BubbleFireworkStartEvent();

            launchedBubbleCount = 0;
            poppedBubbleCount = 0;

            // Launches are spread over m_fireworkMaxLaunchDuration but are never more than
            // m_maxSingleBubbleDuration apart. For example, 30 bubbles give 1.5 / 30 = 0.05 s,
            // while 10 bubbles give 0.15 s, which is clamped to 0.1 s. A count of zero makes the
            // float division infinite, and the clamp caps that as well.
            float interval = m_fireworkMaxLaunchDuration / bubbleCount;

            if (interval > m_maxSingleBubbleDuration)
                interval = m_maxSingleBubbleDuration;


            while (bubbleCount > 0) {

                if (bubbleFireSfxs.Length > 0)
                {
                    AudioManager.instance.PlaySoundEffect(bubbleFireSfxs[UnityEngine.Random.Range(0, bubbleFireSfxs.Length)]);
                }

                IBubble bubble;
                // A null bubble still uses up one count but is never launched, so it adds nothing
                // to the pop wait.
                bubbleQueue.GenerateNewBubble(board.levelBubbleColors, out bubble);

                bubbleCount--;

                if (bubble != null) {
                    bubble.gameObject.layer = 10;

                    //Set position
                    bubble.gameObject.transform.position = bubbleQueue.bubbleFireworkSpawnPoint.position;
                    bubble.gameObject.transform.localScale = Vector3.one;

                    //Setup rigidbody
                    Rigidbody2D rigidbody = bubble.gameObject.AddComponent<Rigidbody2D>();
                    // The added Rigidbody2D makes the bubble a free physics body; SchedulePop
                    // removes it before popping.
                    rigidbody.isKinematic = false;

                    //Apply Force
                    rigidbody.AddForce(Vector2.up * verticalForce + Vector2.right * UnityEngine.Random.Range(minHorizontalForce, maxHorizontalForce));

                    //Apply Torque
                    float torque = UnityEngine.Random.Range(minTorque, maxTorque);
                    rigidbody.AddTorque(torque);

                    //Schedule Pop From Firework
                    float popDelay = UnityEngine.Random.Range(minPopDelay, maxPopDelay);
                    // Each pop runs on its own coroutine, so pops overlap with later launches.
                    StartCoroutine(SchedulePop(bubble, popDelay));

                    launchedBubbleCount++;

                    if (BubbleLaunchedEvent != null)
                        BubbleLaunchedEvent(bubble);

                }

                yield return StartCoroutine(Timer(interval));
            }

            // Waits frame by frame until every launched bubble has raised PopEndEvent.
            while (launchedBubbleCount != poppedBubbleCount) {
                yield return null;
            }

            isPlaying = false;

            if (BubbleFireworkEndEvent != null)
                BubbleFireworkEndEvent();

            // Reset Gravity - redo the hack
            Physics.gravity += new Vector3(0, 4.3f, 0);
        }

        IEnumerator Timer(float delay) {
            float elapsedTime = 0f;
            // Accumulates frame time, so the wait lasts at least delay and ends on a frame
            // boundary.
            while (elapsedTime < delay) {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Waits delay seconds, then pops the bubble. OnBubblePopped is hooked to PopEndEvent
        /// before Pop, so the end of the pop is counted.
        /// </summary>
        protected virtual IEnumerator SchedulePop(IBubble bubble, float delay) {

            yield return StartCoroutine(Timer(delay));

            //Bind to PopEndEvent
            bubble.PopEndEvent += OnBubblePopped;

            //Remove Rigidbody
            Rigidbody2D rigidbody = bubble.gameObject.GetComponent<Rigidbody2D>();
            // Destroys the Rigidbody2D added at launch so physics stops moving the bubble while it
            // pops.
            Destroy(rigidbody);

            bubble.Pop();
        }

        protected void OnBubblePopped(IBubble bubble) {
            //Unbind from PopEndEvent
            bubble.PopEndEvent -= OnBubblePopped;
            // Unhooking keeps a later PopEndEvent from the same bubble from being counted again;
            // this count is what releases the wait loop in the sequence.
            poppedBubbleCount++;

            if (BubblePopEndedEvent != null)
                BubblePopEndedEvent(bubble);
        }
    }
}
