/*
 * Keeps the player's upcoming bubbles in an ordered list whose front bubble is the one to fire,
 * shows the first few in slot transforms, and moves the front bubble back when the player presses
 * Space or clicks or taps the queue's collider. Init must run first because it creates the list.
 * SetBubbleWeights and, optionally, SetStartingBubbles configure colors, and GenerateNextBubble
 * then tops up the list with pooled bubbles. GetNextColor first plays a scripted opening sequence,
 * then avoids a third identical color in a row and favours colors that have been skipped seven or
 * more times, with weighted random picks otherwise. Bubble objects come from PoolManager and go
 * back to it, and events tell listeners about additions, replacements and swaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using System.Linq;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Expects a BoxCollider2D on the same GameObject, which Update uses to detect taps on the
    /// queue.
    /// </summary>
    public class BubbleQueue : MonoBehaviour
    {
        /// <summary>
        /// Supplies the prefab for each bubble type requested in GetBubble.
        /// </summary>
        public BubbleDatabase bubbleDatabase;

        public Transform bubbleFireworkSpawnPoint;

        /// <summary>
        /// Init sets this board, and GetBubble hands it to every bubble it creates. Its colors
        /// drive generation.
        /// </summary>
        public Board board { get; set; }

        /// <summary>
        /// True only while NextBubbleSequence or AddSuperSequence runs. Both clear it before their
        /// first yield, and StartCoroutine runs a coroutine up to its first yield at once, so the
        /// flag is already false again when the starting call returns.
        /// </summary>
        public bool isAnimating { get; private set; }

        [SerializeField]
        private int m_bubbleCount;

        /// <summary>
        /// Raised for each bubble that InsertBubbleInQueue or GenerateNextBubble adds, after it is
        /// in the list.
        /// </summary>
        public event System.Action<IBubble> BubbleAddedEvent;
        public event System.Action<int> BubbleCountChangeEvent;
        /// <summary>
        /// Raised after SwapSequence has reordered and repositioned the queue, one frame after Swap
        /// accepted the swap.
        /// </summary>
        public event System.Action BubbleSwapEvent;
        /// <summary>
        /// Raised by ReplaceBubbleInQueue with the new bubble, after the old one has gone back to
        /// the pool.
        /// </summary>
        public event System.Action<IBubble> BubbleReplacedEvent;

        /// <summary>
        /// Bubble type id that GenerateNewBubble requests for colored bubbles.
        /// </summary>
        public int normalBubbleType = 1;

        /// <summary>
        /// When true, GenerateNextBubble refills the queue without the bubble count check.
        /// </summary>
        public bool isBubbleInfinite { get; set; }

        public AudioClip swapSfx;

        /// <summary>
        /// Likelihood of certain colors being generated. We don't have to use percentages, the weights can be any convenient number
        /// </summary>
        private Dictionary<BubbleColorMask, float> bubbleWeights;
        /// <summary>
        /// Index 0 is the bubble to fire. The first m_bubbleSlots.Length entries are shown, and
        /// Reposition keeps the rest inactive.
        /// </summary>
        private List<IBubble> bubbleQueue;
        /// <summary>
        /// Swap refuses when swappingLocked is true or swappingEnabled is false. Init resets both
        /// so swapping is allowed.
        /// </summary>
        public bool swappingLocked { get; set; }
        public bool swappingEnabled { get; set; }

        /// <summary>
        /// Scripted opening colors, read by GetNextColor at index bubblesGenerated.
        /// </summary>
        private BubbleColorMask[] startingBubbles;

        private Collider2D collider2d;

        /// <summary>
        /// The last two colors returned by GetNextColor, null until that many exist. They are used
        /// to block a third repeat.
        /// </summary>
        private BubbleColorMask? previousColorGenerated;
        private BubbleColorMask? previousPreviousColorGenerated;

        /// <summary>
        /// For each color, counts the GetNextColor calls in a row that had the color in the pool
        /// but did not pick it. The property creates the dictionary on first use.
        /// </summary>
        private Dictionary<BubbleColorMask, int> m_bubbleTracker;
        private Dictionary<BubbleColorMask, int> bubbleTracker
        {
            get
            {
                if(m_bubbleTracker == null)
                {
                    m_bubbleTracker = new Dictionary<BubbleColorMask, int>();
                }
                return m_bubbleTracker;
            }
        }

        /// <summary>
        /// Display anchors for the visible queue positions, front first. The serialized array
        /// defaults to four entries.
        /// </summary>
        [SerializeField]
        private Transform[] m_bubbleSlots = new Transform[4];

        [SerializeField]
        private Transform bubbleQueueRootTransform;

        /// <summary>
        /// Returns a copy, so callers cannot reorder the queue through it.
        /// </summary>
        public IBubble[] bubbles
        {
            get
            {
                return bubbleQueue.ToArray();
            }
        }
        public int bubbleCount
        {
            get
            {
                return 99;
            }
            set
            {
                int oldValue = m_bubbleCount;
                m_bubbleCount = value;
                m_bubbleCount = 99;
                if (oldValue != m_bubbleCount && BubbleCountChangeEvent != null)
                {
                    BubbleCountChangeEvent(m_bubbleCount);
                }
            }
        }
        public int bubblesGenerated { get; private set; }

        /// <summary>
        /// Returns null instead of throwing when the queue is empty.
        /// </summary>
        public IBubble activeBubble
        {
            get
            {
                if (bubbleQueue.Count == 0)
                    return null;
                else
                    return bubbleQueue[0];
            }
        }

        /// <summary>
        /// Must run before any member that touches bubbleQueue, including Update's swap handling,
        /// because the list is only created here. It also resets bubblesGenerated to 0, which
        /// restarts the scripted opening sequence.
        /// </summary>
        public void Init(Board board)
        {
            this.board = board;
            this.bubbleQueue = new List<IBubble>();
            // Update's raycasts compare their hits against this collider to find taps on the
            // queue.
            collider2d = GetComponent<BoxCollider2D>();

            bubblesGenerated = 0;
            swappingLocked = false;
            swappingEnabled = true;

            if(bubbleQueueRootTransform == null)
            {
                bubbleQueueRootTransform = this.transform;
            }
        }

        /// <summary>
        /// Space swaps at once. Pointer input swaps only when a press starts and ends over the
        /// queue's collider. The press records a hit, each held or moved frame tests again and
        /// clears the flag once the pointer leaves, and the release calls Swap if the pointer is
        /// still over the collider.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyUp(KeyCode.Space))
            {
                Swap();
                return;
            }
            // Raycasting needs a main camera. Without one, only the Space key can swap.
            if (!Camera.main) return;

            if (Input.mousePresent)
            {
                // The press frame must be checked first, because GetMouseButton is also true on
                // that frame. On the release frame GetMouseButton is false, so the button-up
                // branch is reached.
                if (Input.GetMouseButtonDown(0))
                {
                    didTouchSwapColliderOnTouchStart = false;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                    foreach (RaycastHit2D h in hits)
                    {
                        if (h.collider == collider2d)
                        {
                            didTouchSwapColliderOnTouchStart = true;
                            break;
                        }
                    }
                }
                else if (didTouchSwapColliderOnTouchStart && Input.GetMouseButton(0))
                {
                    didTouchSwapColliderOnTouchStart = false;
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                    foreach (RaycastHit2D h in hits)
                    {
                        if (h.collider == collider2d)
                        {
                            didTouchSwapColliderOnTouchStart = true;
                            break;
                        }
                    }
                }
                else if (didTouchSwapColliderOnTouchStart && Input.GetMouseButtonUp(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                    foreach (RaycastHit2D h in hits)
                    {
                        if (h.collider == collider2d)
                        {
                            Swap();
                            didTouchSwapColliderOnTouchStart = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Touches are checked in order, and the method returns after the first touch whose
                // ray hits the collider, so later touches that frame are ignored.
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    if (touch.phase == TouchPhase.Began)
                    {
                        didTouchSwapColliderOnTouchStart = false;
                        Ray ray = Camera.main.ScreenPointToRay(touch.position);
                        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                        foreach (RaycastHit2D h in hits)
                        {
                            if (h.collider == collider2d)
                            {
                                didTouchSwapColliderOnTouchStart = true;
                                return;
                            }
                        }
                    }
                    else if (didTouchSwapColliderOnTouchStart && touch.phase == TouchPhase.Moved)
                    {
                        // A stationary touch leaves the flag unchanged. Only movement tests again
                        // whether the finger is still over the queue.
                        didTouchSwapColliderOnTouchStart = false;
                        Ray ray = Camera.main.ScreenPointToRay(touch.position);
                        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                        foreach (RaycastHit2D h in hits)
                        {
                            if (h.collider == collider2d)
                            {
                                didTouchSwapColliderOnTouchStart = true;
                                return;
                            }
                        }
                    }
                    else if (didTouchSwapColliderOnTouchStart && touch.phase == TouchPhase.Ended)
                    {
                        Ray ray = Camera.main.ScreenPointToRay(touch.position);
                        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction);
                        foreach (RaycastHit2D h in hits)
                        {
                            if (h.collider == collider2d)
                            {
                                Swap();
                                didTouchSwapColliderOnTouchStart = false;
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region Bubble Queue Generation

        /// <summary>
        /// Stores the array as given. The next color is read from it at index bubblesGenerated.
        /// </summary>
        public void SetStartingBubbles(BubbleColorMask[] colors)
        {
            startingBubbles = colors;
        }

        /// <summary>
        /// Copies the list into an array, so later changes to the list do not affect the sequence.
        /// </summary>
        public void SetStartingBubbles(List<BubbleColorMask> colors)
        {
            SetStartingBubbles(colors.ToArray());
        }

        /// <summary>
        /// Replaces any earlier weights. Dictionary.Add throws if a color appears twice in the
        /// array. GetRandomColor can never choose a color that has no weight here.
        /// </summary>
        public void SetBubbleWeights(ColorWeightPair[] colorWeightPairs)
        {
            //initialize weight list
            bubbleWeights = new Dictionary<BubbleColorMask, float>();
            foreach (ColorWeightPair pair in colorWeightPairs)
            {
                bubbleWeights.Add(pair.color, pair.weight);
            }
        }

        /// <summary>
        /// Puts the first slots-count bubbles on their slots with default local transforms, active
        /// and fully opaque. Any further bubbles are hidden, with opacity also reset to 1. With
        /// four slots and six bubbles, entries 0 to 3 are shown and 4 to 5 are hidden.
        /// </summary>
        public void Reposition()
        {
            for (int i = 0; i < bubbleQueue.Count && i < m_bubbleSlots.Length; i++)
            {
                IBubble bubble = bubbleQueue[i];
                bubble.gameObject.transform.parent = m_bubbleSlots[i];
                bubble.gameObject.transform.localPosition = Vector3.zero;
                bubble.gameObject.transform.localRotation = Quaternion.identity;
                bubble.gameObject.transform.localScale = Vector3.one;
                bubble.gameObject.SetActive(true);

                SpriteRenderer sprite = bubble.gameObject.GetComponentInChildren<SpriteRenderer>();
                if (sprite != null)
                {
                    var tmp = sprite.color;
                    tmp.a = 1.0f;
                    sprite.color = tmp;
                }
            }

            for (int i = m_bubbleSlots.Length; i < bubbleQueue.Count; i++)
            {
                IBubble bubble = bubbleQueue[i];
                bubble.gameObject.SetActive(false);
                SpriteRenderer sprite = bubble.gameObject.GetComponentInChildren<SpriteRenderer>();
                if (sprite != null)
                {
                    var tmp = sprite.color;
                    tmp.a = 1.0f;
                    sprite.color = tmp;
                }
            }
        }
        /// <summary>
        /// Removes the bubble from the queue and returns it to its object pool.
        /// </summary>
        public void RemoveBubble(IBubble bubble)
        {
            // A bubble that is not in the queue is left alone and is not pooled.
            if (bubbleQueue.Contains(bubble))
            {
                bubbleQueue.Remove(bubble);
                PoolManager.PoolObject(bubble.gameObject);
            }
        }
        /// <summary>
        /// Recolors each colored bubble in the queue whose color matches none of the board's
        /// colors. The new color comes from GetNextColor, so the color history, the skip counters
        /// and bubblesGenerated all advance as they would for a new bubble.
        /// </summary>
        public void ReplaceInvalidBubblesOnQueue()
        {
            BubbleColorMask[] colorsOnBoard = board.GetBubbleColorsOnBoard();

            for (int i = 0; i < bubbleQueue.Count; i++)
            {
                IBubble bubble = bubbleQueue[i];

                //If no color, that's fine since it's not a normal bubble
                if (!bubble.bubbleColorMask.HasColor())
                {
                    continue;
                }
                bool foundColor = false;
                foreach (BubbleColorMask colorOnBoard in colorsOnBoard)
                {
                    if (bubble.bubbleColorMask.IsColor(colorOnBoard))
                    {
                        foundColor = true;
                        break;
                    }
                }
                if (!foundColor)
                {
                    bubbleQueue[i].bubbleColorMask = GetNextColor(colorsOnBoard);
                    // Recolored bubbles move to the BubbleQueueMiddle sorting layer, the same one
                    // ReplaceActiveBubble uses.
                    Renderer[] renderers = bubbleQueue[i].gameObject.GetComponentsInChildren<Renderer>();
                    for (int k = 0; k < renderers.Length; k++)
                    {
                        renderers[k].sortingLayerName = "BubbleQueueMiddle";
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the front bubble, so the queue must not be empty.
        /// </summary>
        public void ReplaceActiveBubble(IBubble bubble)
        {
            ReplaceBubbleInQueue(bubble, 0);
        }

        /// <summary>
        /// Returns the new bubble so the caller can set its color. The replaced front bubble is
        /// pooled.
        /// </summary>
        public IBubble ReplaceActiveBubble(int bubbleType)
        {
            IBubble bubble = GetBubble(bubbleType);
            Renderer[] renderers = bubble.gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].sortingLayerName = "BubbleQueueMiddle";
            }

            ReplaceBubbleInQueue(bubble, 0);
            return bubble;
        }

        /// <summary>
        /// The new bubble takes the old one's parent, local transform and layer so it appears in
        /// the same spot, then the old bubble goes back to the pool. An index outside the list
        /// throws at the first indexer access, before anything changes.
        /// </summary>
        public void ReplaceBubbleInQueue(IBubble bubble, int index)
        {
            bubble.gameObject.transform.SetParent(bubbleQueue[index].gameObject.transform.parent);
            bubble.gameObject.transform.localPosition = bubbleQueue[index].gameObject.transform.localPosition;
            bubble.gameObject.transform.localRotation = bubbleQueue[index].gameObject.transform.localRotation;
            bubble.gameObject.transform.localScale = bubbleQueue[index].gameObject.transform.localScale;
            bubble.gameObject.layer = bubbleQueue[index].gameObject.layer;
            PoolManager.PoolObject(bubbleQueue[index].gameObject);
            bubbleQueue[index] = bubble;

            if(BubbleReplacedEvent != null)
            {
                BubbleReplacedEvent(bubble);
            }
        }

        /// <summary>
        /// Does not touch transforms or visibility. Call Reposition afterwards to place the bubble.
        /// </summary>
        public void InsertBubbleInQueue(IBubble bubble, int where = 0)
        {
            bubbleQueue.Insert(where, bubble);
            if (BubbleAddedEvent != null)
            {
                BubbleAddedEvent(bubble);
            }
        }

        /// <summary>
        /// Takes a pooled bubble of the given type, gives it the layer GenerateNewBubble also uses,
        /// and inserts it. The caller sets its color.
        /// </summary>
        public IBubble InsertBubbleInQueue(int bubbleType, int where = 0)
        {
            IBubble bubble = GetBubble(bubbleType);
            bubble.gameObject.layer = 9;
            InsertBubbleInQueue(bubble, where);
            return bubble;
        }

        /// <summary>
        /// Generates the next bubbles for the queue. Returns if there are additional bubbles in queue
        /// </summary>
        public bool GenerateNextBubble(bool playNextBubbleSequence)
        {
            bool generateNewBubbles = false;
            if ((bubbleCount - bubbleQueue.Count > 0) || isBubbleInfinite)
            {

                IBubble bubble = null;

                // Colors currently on the board. When there are none, generation falls back to the
                // level's configured colors.
                BubbleColorMask[] board = this.board.GetBubbleColorsOnBoard();

                bool success = false;

                //get the current bubble before all the other manipulations
                if (bubbleQueue.Count > 1)
                {
                    bubble = bubbleQueue[0];
                    bubble.gameObject.SetActive(true);
                }

                //generate bubbles
                while (bubbleQueue.Count <= m_bubbleSlots.Length)
                {
                    // The loop fills the list until it holds one more bubble than there are slots
                    // (five with four slots). It stops early if the color pool is empty.
                    if (board.Length == 0)
                    {
                        success = GenerateNewBubble(this.board.levelBubbleColors, out bubble);
                    }
                    else
                    {
                        success = GenerateNewBubble(board, out bubble);
                    }
                    if (success)
                    {
                        bubbleQueue.Add(bubble);
                        if (BubbleAddedEvent != null)
                        {
                            BubbleAddedEvent(bubble);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                    
                if (bubble != null)
                {
                    bubble.gameObject.transform.parent = m_bubbleSlots[0];
                    bubble.gameObject.transform.localPosition = Vector3.zero;
                    bubble.gameObject.transform.localScale = Vector3.one;
                    bubble.gameObject.transform.localRotation = Quaternion.identity;
                }

                // True only if the last generation attempt succeeded. It stays false when the
                // queue was already full and nothing was attempted.
                generateNewBubbles = success;
            }

            // Activates every bubble that sits in a visible position, including ones that already
            // existed.
            for (int i = 0; i < m_bubbleSlots.Length; i++)
            {
                if (bubbleQueue.Count - 1 >= i)
                {
                    bubbleQueue[i].gameObject.SetActive(true);
                }
            }
            
            if (playNextBubbleSequence)
            {
                PlayNextBubbleSequence();
            }
            return generateNewBubbles;
        }
        #endregion

        /// <summary>
        /// Returns false and starts nothing while a sequence is marked as animating.
        /// </summary>
        public bool PlayNextBubbleSequence()
        {
            if (isAnimating == false)
            {
                StartCoroutine(NextBubbleSequence());
                return true;
            }
                
            return false;
        }

        public void AddSuper()
        {
            StartCoroutine(AddSuperSequence());
        }

        public void RemoveSuper()
        {
            Destroy(bubbleQueue[bubbleQueue.Count - 1].gameObject);
            bubbleQueue.RemoveAt(bubbleQueue.Count - 1);
        }

        private IEnumerator AddSuperSequence()
        {
            isAnimating = true;
            for (int i = 0; i < m_bubbleSlots.Length; i++)
            {
                if (bubbleQueue.Count > i && bubbleQueue[i] != null)
                {
                    bubbleQueue[i].gameObject.transform.parent = m_bubbleSlots[i];
                    bubbleQueue[i].gameObject.transform.localPosition = Vector3.zero;
                    bubbleQueue[i].gameObject.transform.localScale = Vector3.one;
                }
            }

            isAnimating = false;
            yield return null;
        }

        /// <summary>
        /// Parents each bubble to its slot and stacks any overflow on the last slot. Reposition
        /// then hides the overflow and resets every visible bubble.
        /// </summary>
        private IEnumerator NextBubbleSequence()
        {
            isAnimating = true;

            for (int i = 0; i < bubbleQueue.Count; i++)
            {
                if (m_bubbleSlots.Length > i && bubbleQueue[i] != null)
                {
                    bubbleQueue[i].gameObject.transform.parent = m_bubbleSlots[i];
                    bubbleQueue[i].gameObject.transform.localPosition = Vector3.zero;
                    bubbleQueue[i].gameObject.transform.localScale = Vector3.one;
                }
                else if(bubbleQueue[i] != null)
                {
                    bubbleQueue[i].gameObject.transform.parent = m_bubbleSlots[m_bubbleSlots.Length - 1];
                    bubbleQueue[i].gameObject.transform.localPosition = Vector3.zero;
                    bubbleQueue[i].gameObject.transform.localScale = Vector3.one;
                }
            }

            isAnimating = false;
            Reposition();
            
            yield return null;
        }

        /// <summary>
        /// Returns false with a null bubble when the pool is empty. Otherwise it picks a color with
        /// GetNextColor, which advances the generation history, and takes a bubble of
        /// normalBubbleType from the pool.
        /// </summary>
        public bool GenerateNewBubble(BubbleColorMask[] colorPool, out IBubble bubble)
        {
            if (colorPool.Length == 0)//no colors possible
            {
                bubble = null;
                return false;
            }

            BubbleColorMask bubbleColor = GetNextColor(colorPool);

            IBubble createdBubble = GetBubble(normalBubbleType);
            createdBubble.bubbleColorMask = bubbleColor;
            createdBubble.gameObject.layer = 9;
            bubble = createdBubble;

            return true;
        }

        /// <summary>
        /// Preference order is: the scripted color at index bubblesGenerated, if it is in the pool
        /// and not none; then a weighted pick among overdue colors, which resets that color's
        /// counter; then a weighted pick among all remaining colors. A result of none falls back to
        /// the level's colors.
        /// </summary>
        private BubbleColorMask GetNextColor(BubbleColorMask[] colorPool)
        {
            BubbleColorMask bubbleColor;
            HashSet<BubbleColorMask> board = new HashSet<BubbleColorMask>(colorPool);

            //no repeating colors if possible
            if (startingBubbles != null && startingBubbles.Length > bubblesGenerated && board.Contains(startingBubbles[bubblesGenerated]) && startingBubbles[bubblesGenerated] != BubbleColorMask.none)
            {
                //if this exists and is on the board
                bubbleColor = startingBubbles[bubblesGenerated];
            }
            else
            {
                // If the last two picks were the same color, that color is left out of this pick
                // so it cannot appear three times running, unless it is the only color in the
                // pool. Example: with a pool of red, green and blue after red, red, only green and
                // blue remain.
                if (colorPool.Length > 1)
                {
                    foreach (BubbleColorMask checkingBubbleColor in colorPool)
                    {
                        // Both history entries are needed. Without them nothing is left out.
                        if (previousPreviousColorGenerated == null || previousColorGenerated == null)
                        {
                            break;
                        }
                        else if (checkingBubbleColor == previousColorGenerated && checkingBubbleColor == previousPreviousColorGenerated)
                        {
                            board.Remove(checkingBubbleColor);
                            break;
                        }
                    }
                }
                // A color is overdue when its counter is at least 7. A color with no counter yet
                // has never been skipped and is not overdue.
                List<BubbleColorMask> availableBubbles = new List<BubbleColorMask>();
                foreach (BubbleColorMask key in board)
                {
                    if (bubbleTracker.ContainsKey(key))
                    {
                        if(bubbleTracker[key] >= 7)
                        {
                            availableBubbles.Add(key);
                        }
                    }
                }
                if(availableBubbles.Count > 0)
                {
                    bubbleColor = GetRandomColor(availableBubbles.ToArray());
                    bubbleTracker[bubbleColor] = 0;
                }
                else
                {
                    //choice between not repeating either of the last 2 OR generating any bubble if not possible
                    bubbleColor = GetRandomColor(new List<BubbleColorMask>(board).ToArray());
                }
            }
            // Happens when GetRandomColor finds no weighted color among the candidates, for
            // example when none of them has a weight. The level's colors are used instead.
            if (bubbleColor == BubbleColorMask.none)
            {
                bubbleColor = GetRandomColor(this.board.levelBubbleColors);
            }
            // Every pool color except the chosen one gets one more skip. A color picked through
            // the overdue branch was reset to 0 above. Example: with a pool of red, green and blue
            // and green picked, red and blue go up by one and green is unchanged.
            foreach (BubbleColorMask key in colorPool)
            {
                if(key == bubbleColor)
                {
                    continue;
                }
                if (!bubbleTracker.ContainsKey(key))
                {
                    bubbleTracker.Add(key, 0);
                }
                bubbleTracker[key]++;
            }
            // The history shifts only after the pick, so the next call sees this color as the most
            // recent one.
            previousPreviousColorGenerated = previousColorGenerated;
            previousColorGenerated = bubbleColor;
            bubblesGenerated += 1;
            return bubbleColor;
        }

        /// <summary>
        /// Returns none when no color in the pool has a weight. Dictionary order decides which
        /// color owns which range. Example: red 1 and green 3 give a sum of 4. A draw of 2.5 is not
        /// under 1, drops to 1.5, and is under 3, so green is chosen.
        /// </summary>
        private BubbleColorMask GetRandomColor(BubbleColorMask[] colorPool)
        {
            HashSet<BubbleColorMask> board = new HashSet<BubbleColorMask>(colorPool);

            //come up with a color weighted generation
            BubbleColorMask bubbleColor = BubbleColorMask.none;

            //first, create weighted color list based on board colors and configured weight values
            List<ColorWeight> weightedColorPool = new List<ColorWeight>();
            foreach (KeyValuePair<BubbleColorMask, float> kvp in bubbleWeights)
            {
                BubbleColorMask color = kvp.Key;
                float weight = kvp.Value;
                //add bubble colorso n board to weight pool
                if (board.Contains(color))
                {
                    weightedColorPool.Add(new ColorWeight(color, weight));
                }
            }

            //calculate sum of weights
            float sumOfWeights = 0;
            for (int i = 0; i < weightedColorPool.Count; i++)
            {
                sumOfWeights += weightedColorPool[i].weight;
            }

            float ppick = UnityEngine.Random.Range(0, sumOfWeights);//Go to a random number between 0 and the sum of weights you've calculated.

            //Now you must determine which outcome was picked. Do this by subtracting the weights from the random number until you reach or pass zero.
            for (int i = 0; i < weightedColorPool.Count; i++)
            {
                if (ppick < weightedColorPool[i].weight)
                {
                    bubbleColor = weightedColorPool[i].color;
                    break;
                }

                ppick -= weightedColorPool[i].weight;
            }

            return bubbleColor;
        }

        /// <summary>
        /// Refuses when the pointer is over a UI element, when swapping is locked or disabled, when
        /// the queue has fewer than two bubbles, or during an animation. The sound plays at once,
        /// but the reorder waits one frame in SwapSequence.
        /// </summary>
        private bool Swap()
        {
            var touched = EventSystem.current.IsPointerOverGameObject();
            if (swappingLocked || !swappingEnabled || touched)
                return false;

            if (bubbleQueue.Count <= 1)
                return false;

            if (isAnimating == false)
            {
                if (swapSfx)
                {

                    AudioManager.instance.PlaySoundEffect(swapSfx);
                }

                StartCoroutine(SwapSequence());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the front bubble back to index 3, or to the end of a shorter queue, and shifts the
        /// bubbles in between forward. The insert comes before the removal, which is why index 4 is
        /// used. Example: A,B,C,D,E becomes B,C,D,A,E, and A,B,C becomes B,C,A.
        /// </summary>
        public IEnumerator SwapSequence()
        {
            yield return null;
            IBubble bubble = bubbleQueue[0];
            bubbleQueue.Insert(Mathf.Min(4, bubbleQueue.Count), bubble);
            bubbleQueue.RemoveAt(0);
            Reposition();

            if(BubbleSwapEvent != null)
            {
                BubbleSwapEvent();
            }
        }

        /// <summary>
        /// Removes the front bubble without pooling it, so the caller now owns its GameObject.
        /// Throws if the queue is empty.
        /// </summary>
        public IBubble Dequeue()
        {
            IBubble bubble = bubbleQueue[0];
            bubbleQueue.RemoveAt(0);
            --bubbleCount;

            return bubble;
        }

        /// <summary>
        /// Returns every queued bubble to the pool, then empties the list.
        /// </summary>
        public void ClearQueue()
        {
            foreach (IBubble bubble in bubbleQueue)
                PoolManager.PoolObject(bubble.gameObject);

            bubbleQueue.Clear();
        }

        /// <summary>
        /// True when the current press or touch began over the queue's collider and has stayed over
        /// it.
        /// </summary>
        private bool didTouchSwapColliderOnTouchStart;

        /// <summary>
        /// Gets the prefab for the type from the database and an instance from the pool, then sets
        /// the board and the type. Color and layer are left to the caller.
        /// </summary>
        private IBubble GetBubble(int bubbleType)
        {
            GameObject normalBubblePrefab = bubbleDatabase.GetBubblePrefab(bubbleType);
            GameObject instance = PoolManager.GetInstance(normalBubblePrefab);
            IBubble bubble = instance.GetComponent<IBubble>();
            bubble.board = board;
            bubble.bubbleType = bubbleType;

            return bubble;
        }

        #region Cheats
        public void ForceSwap()
        {
        }
        #endregion
    }
}
