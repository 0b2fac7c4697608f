/*
 * Covers the bubble on layer 0 of its own cell. At turn start it locks that bubble, forces it to
 * be an anchor while saving the old anchor flag, hides its art and listens for it to pop or be
 * scheduled to pop. The glitch sits on layer 1 and pops in four cases: a colored bubble touches it
 * after activation, a bubble of an accepted type pops in a neighboring cell, a super hits it, or
 * the covered bubble goes. Pop undoes everything GetBubbleReference set on the covered bubble
 * before the base pop runs.
 */
using System.Collections;
using UnityEngine;
using QuameVio.Emoji;

namespace QuameVio.BubbleShooter
{
    public class GlitchBubble : BaseBubble,
                                IHandleBubbleTouchAfterActivation,
                                IHandleTurnStart,
                                IHandleBubblePop,
                                IHandlePacSuperSpecialCase,
                                IHandleZOrderOnBoard
    {
        [SerializeField]
        private GameObject artPrefab;
        [SerializeField]
        private GameObject editorArtPrefab;
        /// <summary>
        /// Anchor flag the covered bubble had before GetBubbleReference forced it to true; Pop
        /// writes it back.
        /// </summary>
        private bool m_beforeAnchorValue;

        /// <summary>
        /// Six-slot buffer that board.GetNeighborIndices overwrites on each call, reused by every
        /// adjacency check on this bubble.
        /// </summary>
        private GridPosition[] neighborIndices = new GridPosition[]
        {
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition()
        };
        /// <summary>
        /// Count of accepted-type pops seen since the last turn start; here it is only incremented
        /// and logged.
        /// </summary>
        private int m_popCounter;
        /// <summary>
        /// Latches true once an accepted pop happens in a neighboring cell, so later pops in the
        /// same turn skip the neighbor lookup; cleared at turn start.
        /// </summary>
        private bool m_isAdjacent;
        private IBubble m_affectedBubble;

        public GlitchBubble()
            : base()
        {
        }

        /// <summary>
        /// Always 1, keeping the glitch on the layer above the layer-0 bubble it covers in the same
        /// cell.
        /// </summary>
        public override int layer
        {
            get { return 1; }
        }

        /// <summary>
        /// Chooses the editor or in-game art, and only outside the level editor starts the delayed
        /// particle effect; in both branches the art sprite ends up fully opaque.
        /// </summary>
        public override void OnSpawn()
        {
            base.OnSpawn();
            if (IsLevelEditor)
            {
                SetArt(editorArtPrefab, this.artPlacement);
            }
            else
            {
                SetArt(artPrefab, this.artPlacement);
                RandomizeGlitchParticle();
            }
            
            var bubbleArtSpriteRenderer = bubbleArt.GetComponentInChildren<SpriteRenderer>();
            if (bubbleArtSpriteRenderer != null)
            {
                var bubbleArtColor = bubbleArtSpriteRenderer.color;
                if (IsLevelEditor)
                {
                    bubbleArtColor.a = 1f;
                }
                else
                {
                    bubbleArtColor.a = 1f;
                }
                bubbleArtSpriteRenderer.color = bubbleArtColor;
            }
        }

        /// <summary>
        /// Stops the child particle system right after spawn and hands the restart to a coroutine,
        /// so each glitch starts its effect after its own random delay.
        /// </summary>
        private void RandomizeGlitchParticle()
        {
            var particleSystem = this.GetComponentInChildren<ParticleSystem>();
            particleSystem.Stop();
            StartCoroutine(StartParticleSystem());
        }

        IEnumerator StartParticleSystem()
        {
            // Waits a random 0.5 to 2 seconds; the particle system is looked up again after the
            // wait rather than kept from before.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
            var particleSystem = this.GetComponentInChildren<ParticleSystem>();
            // Integer Random.Range excludes its upper bound, so the seed falls in 0 to 999.
            particleSystem.randomSeed = (uint)UnityEngine.Random.Range(0, 1000);
            particleSystem.Play(true);
        }

        /// <summary>
        /// Captures the covered bubble first, which does nothing once one is held, then resets the
        /// per-turn adjacency state so only this turn's pops count.
        /// </summary>
        public void OnTurnStart()
        {
            GetBubbleReference();
            m_popCounter = 0;
            m_isAdjacent = false;
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of ColoredBubble or PacColoredBubble is
        /// ignored here even though IsValidBubbleType would accept it. The popped and scheduled
        /// checks keep the 0.1 second pop from being queued twice.
        /// </summary>
        public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
        {
            if (!object.ReferenceEquals(bubble.GetType(),
                                        typeof(PacColoredBubble)) &&
                !object.ReferenceEquals(bubble.GetType(),
                                        typeof(ColoredBubble)))
            {
                return;
            }
            if (!this.isPopped &&
                !this.isScheduledToPop)
            {
                SchedulePop(0.1f, false);
            }
        }

        public void OnBubblePopped(IBubble bubble)
        {
            QuameVioLogger.Log(this + " OnBubblePopped " + bubble.gameObject.name);

            if (bubble == this)
            {
                QuameVioLogger.Log("Skip popping ourselves.");
                return;
            }

            if (!this.isPoppable)
            {
                QuameVioLogger.Log("Skip popping unpoppable bubble.");
                return;
            }

            if (this.isPopped ||
                this.isScheduledToPop ||
                this.isDropped)
            {
                QuameVioLogger.Log("Skip popping bubble that has already been handled.");
                return;
            }

            // Each accepted pop bumps the counter, but the glitch pops only once an accepted
            // bubble has popped in one of its six neighbor cells this turn. Example: a
            // ColoredBubble popping two cells away leaves m_isAdjacent false and the glitch stays.
            var isValidBubbleType = this.IsValidBubbleType(bubble);
            if (isValidBubbleType)
            {
                m_popCounter++;

                if (!m_isAdjacent)
                {
                    board.GetNeighborIndices(this.col,
                                             this.row,
                                             this.neighborIndices);

                    for (int i = 0; i < neighborIndices.Length; i++)
                    {
                        var index = neighborIndices[i];
                        // The loop does not stop at the first match; the remaining slots are still
                        // compared but can only set the same flag.
                        if (bubble.col == index.col &&
                            bubble.row == index.row)
                        {
                            m_isAdjacent = true;
                        }
                    }
                }

                QuameVioLogger.Log(bubble.gameObject.name + " m_isAdjacent " + m_isAdjacent + " m_popCounter " + m_popCounter);
                if (m_isAdjacent)
                {
                    Pop();
                }
            }
        }

        public void OnBubblePopEnded(IBubble bubble)
        {
        }

        /// <summary>
        /// Hides only the art object during a super board change; SuperRestoreVisuals shows it
        /// again.
        /// </summary>
        public void SuperBoardChangeStart()
        {
            if (this.bubbleArt != null)
            {
                this.bubbleArt.gameObject.SetActive(false);
            }
        }

        public void SuperRestoreVisuals()
        {
            if (this.bubbleArt != null)
            {
                this.bubbleArt.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Both arguments are ignored: any super pops the glitch through the same Pop path, which
        /// also frees the covered bubble.
        /// </summary>
        public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
        {
            QuameVioLogger.Log(this + " OnBubblePopped " + base.gameObject.name);
            Pop();
        }

        /// <summary>
        /// Undoes GetBubbleReference before the base pop: the anchor flag is restored, the lock
        /// removed and the art made opaque, and only a ColoredBubbleBase is then activated.
        /// </summary>
        public override void Pop()
        {
            if (affectedBubble != null)
            {
                affectedBubble.isAnchor = m_beforeAnchorValue;
                affectedBubble.RemoveLock(false);
                this.SetAffectedBubbleAlpha(1);
                if (affectedBubble as ColoredBubbleBase != null)
                {
                    affectedBubble.Activate();
                }
            }
            base.Pop();
        }

        public void HandleZOrderingOnBoard()
        {
            var sortingOrder = this.bubbleArt.GetComponent<SortingOrder>();
            if (!sortingOrder)
            {
                sortingOrder = this.bubbleArt.AddComponent<SortingOrder>();
            }
            // Rows are weighted by colCount so later rows draw above earlier ones, and columns
            // order bubbles within a row. Example: colCount 10, col 3, row 2 gives 3 + 20 + 1 =
            // 24.
            sortingOrder.sortingOrder = col + (row * board.colCount) + 1;
        }

        /// <summary>
        /// Reads the active scene's name on every access; true only for a scene named LevelEditor.
        /// </summary>
        public bool IsLevelEditor
        {
            get
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "LevelEditor")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        private IBubble affectedBubble
        {
            get
            {
                return m_affectedBubble;
            }
            set
            {
                m_affectedBubble = value;
            }
        }

        /// <summary>
        /// Runs only while no bubble is held, so the lock and event subscriptions are added once.
        /// If layer 0 of the cell is empty, the glitch holds nothing and tries again at the next
        /// turn start.
        /// </summary>
        private void GetBubbleReference()
        {
            if (affectedBubble == null)
            {
                affectedBubble = board.GetCell(col, row, 0);
                if (affectedBubble != null)
                {
                    affectedBubble.AddLock();
                    m_beforeAnchorValue = affectedBubble.isAnchor;
                    affectedBubble.isAnchor = true;
                    // Both events go to the same handler, so the glitch pops as soon as the
                    // covered bubble is scheduled, not only when it finally pops.
                    affectedBubble.PopEvent += this.HandleAffectedBubblePopped;
                    affectedBubble.PopScheduledEvent += this.HandleAffectedBubblePopped;
                    this.SetAffectedBubbleAlpha(0);
                }
            }
        }

        /// <summary>
        /// Changes only the alpha of the first SpriteRenderer under the covered bubble's art and
        /// keeps its RGB; a missing bubble or missing art is only logged.
        /// </summary>
        private void SetAffectedBubbleAlpha(float alpha)
        {
            if (affectedBubble != null)
            {
                var go = affectedBubble.bubbleArt;
                if (go != null)
                {
                    var spriteRenderer = go.GetComponentInChildren<SpriteRenderer>();
                    if (spriteRenderer != null)
                    {
                        var color = spriteRenderer.color;
                        color.a = alpha;
                        spriteRenderer.color = color;
                    }
                }
                else
                {
                    QuameVioLogger.Log(affectedBubble + " has no bubble art!");
                }
            }
            else
            {
                QuameVioLogger.Log("affectedBubble is null!");
            }
        }

        /// <summary>
        /// The guard stops a second Pop when the covered bubble raises the scheduled event and then
        /// the pop event.
        /// </summary>
        private void HandleAffectedBubblePopped(IBubble bubble)
        {
            if (this.isPopped ||
                this.isScheduledToPop)
            {
                return;
            }
            this.Pop();
        }

        /// <summary>
        /// Uses is, so subclasses of these types also count as accepted pops.
        /// </summary>
        private bool IsValidBubbleType(IBubble bubble)
        {
            return  bubble is PacColoredBubble ||
                    bubble is ColoredBubble ||
                    bubble is MatchCloudBubble ||
                    bubble is PacGlassBubble ||
                    bubble is MorphBubble ||
                    bubble is PlusBubble ||
                    bubble is SmokeBubble ||
                    bubble is RainbowBubble ||
                    bubble is SuperPowerPellet ;
        }
    }
}
