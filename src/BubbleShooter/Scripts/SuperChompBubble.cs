/*
 * Implements a chomp super that, on activation, pops the bubbles around it in hexagonal rings,
 * each ring later than the one inside it. Activate collects the bubbles of each ring into a
 * dictionary keyed by ring index. It schedules their super pops with a delay that grows per ring,
 * then schedules its own pop. Pop and the touch handler both route through Activate, and
 * m_hasActivated keeps the ring blast to one run per spawn. The ring count comes from the
 * character super level in OnSpawn, and the same radius picks one of three pop effects used by
 * PopAnimationSequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.Emoji;
using QuameVio.ServerService;

namespace QuameVio.BubbleShooter
{
    public class SuperChompBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        /// <summary>
        /// Delay before the first ring pops, and the extra delay added for each further ring.
        /// </summary>
        [SerializeField] private float m_startDelay = 0.25f;
        [SerializeField] private float m_intervalDelay = 0.25f;

        [SerializeField]
        private GameObject artPrefab = null;

        [SerializeField]
        private GameObject m_superArtPrefab = null;

        [SerializeField] private GameObject m_popEffectLevel1 = null;
        [SerializeField] private GameObject m_popEffectLevel2 = null;
        [SerializeField] private GameObject m_popEffectLevel3 = null;

        private bool m_hasActivated = false;

        private int m_radius;
        /// <summary>
        /// Setting the radius refreshes the art immediately.
        /// </summary>
        public int radius
        {
            get
            {
                return m_radius;
            }
            set
            {
                m_radius = value;
                SetArt();
            }
        }

        private bool m_isMagicBubbleTriggered = false;

        public override void Activate()
        {

            // The pop effect is chosen from the current radius on every call, even before the
            // repeat guard returns.
            SetPopEffect();

            if (m_hasActivated)
                return;

            m_hasActivated = true;
            // Zero scale hides the art while the rings pop, without deactivating the art object.
            bubbleArt.transform.localScale = new Vector3(0, 0, 0);

            // One set per ring index; using sets drops duplicate bubbles within a ring.
            Dictionary<int, HashSet<IBubble>> neighborPatern = new Dictionary<int, HashSet<IBubble>>();

            for (int i = 0; i < radius; i++)
            {
                neighborPatern.Add(i, new HashSet<IBubble>());
            }

            // Starting from the cell i steps to the right and walking these six directions in
            // order, i steps each, traces the whole ring at distance i. Example: for i = 1 this
            // visits the six direct neighbors; for i = 2 it visits twelve cells.
            HexDirection[] arrayOfDirrections = new HexDirection[6] { HexDirection.topLeft, HexDirection.left, HexDirection.bottomLeft, HexDirection.bottomRight, HexDirection.right, HexDirection.topRight };

            for (int i = 1; i < radius; i++)
            {
                if (i == 0)
                {
                    neighborPatern[i].Add(this);
                }
                else
                {
                    GridPosition baseGrid = Board.GetNeighborIndex(col, row, HexDirection.right, i);
                    GridPosition currGrid = baseGrid;
                    foreach (HexDirection direction in arrayOfDirrections)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            currGrid = Board.GetNeighborIndex(currGrid, direction, 1);

                            // Off-board cells are skipped.
                            if (currGrid == null)
                            {
                                continue;
                            }

                            // The column limit is colCount when this bubble's own row is even and
                            // one fewer when it is odd.
                            int collumnCount = row % 2 == 0 ? board.colCount : board.colCount - 1;

                            if (currGrid.col > collumnCount)
                                continue;

                            // Every non-null bubble stacked in the cell joins the ring's set.
                            List<IBubble> currentRowBubbles = board.GetCells(currGrid.col, currGrid.row);
                            if (currentRowBubbles != null && currentRowBubbles.Count > 0)
                            {
                                foreach (IBubble currBubble in currentRowBubbles)
                                {
                                    if (currBubble == null)
                                        continue;

                                    neighborPatern[i].Add(currBubble);
                                }
                            }
                        }
                    }
                }
            }
            foreach (var neighbour in neighborPatern)
            {
                int index = neighbour.Key;
                HashSet<IBubble> bubblesForPop = neighbour.Value;

                if (bubblesForPop.Count > 0)
                {
                    foreach (var bubble in bubblesForPop)
                    {
                        // Wildcard bubbles get BlockAnchorHack set before their pop is scheduled.
                        MultiHitWildcardBubble wildcardBubble = bubble as MultiHitWildcardBubble;
                        if (wildcardBubble != null)
                            wildcardBubble.BlockAnchorHack = true;

                        // The delay grows linearly with ring index. Example: with the default 0.25
                        // delays, ring 1 pops at 0.5 s and ring 2 at 0.75 s. The magic trigger
                        // flag is passed to every scheduled pop.
                        bubble.SchedulePopBySuper(m_intervalDelay * index + m_startDelay, false, -1, IsMagicBubbleTriggered);
                    }
                }
            }

            // This bubble is scheduled to pop with no delay while the rings are still waiting on
            // theirs.
            SchedulePop(0f);
            base.Activate();
        }

        public bool IsMagicBubbleTriggered
        {
            get { return m_isMagicBubbleTriggered; }
            set { m_isMagicBubbleTriggered = value; }
        }

        public void PopWithoutActivating()
        {
            m_hasActivated = true;
            Pop();
        }

        public override void Pop()
        {
            SetPopEffect();
            // Popping a bubble that hasn't activated yet still runs the ring blast first.
            if (!m_hasActivated)
            {
                Activate();
            }
            base.Pop();
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            // Non-poppable bubbles ignore touches. Because Activate sets m_hasActivated, the Pop
            // that follows does not run the blast a second time.
            if (isPoppable == false)
            {
                return;
            }
            Activate();
            Pop();
        }

        public void SwapArtForSuperActivation()
        {
            SetArt(m_superArtPrefab, artPlacement);
        }

        protected override IEnumerator PopAnimationSequence()
        {
            // Without a pop effect the sequence ends at once and leaves the collider and art as
            // they are.
            if (popEffectPrefab == null)
            {
                yield break;
            }

            GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;
            // While the bubble is on the board, the effect is moved under the board's bubble
            // container instead of staying under this bubble.
            if (row != -1 && col != -1 && !isDropped)//is on board?
            {
                popEffect.transform.parent = board.bubbleContainer;
            }

            ParticleSystem particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);

            // The collider and art are turned off so the popped bubble no longer interacts or
            // shows while the effect plays.
            collider2d.enabled = false;
            if (bubbleArt != null)
            {
                bubbleArt.SetActive(false);
            }

            // Emission on the art's particles stays off during the effect and is switched back on
            // afterwards, so reused art emits again.
            ParticleSystem[] particles = bubbleArt.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in particles)
            {
                system.SetEmissionEnabled(false);
            }

            // Waits at least 0.7 s, then until the effect's particle system finishes, before
            // returning the effect to the pool.
            yield return new WaitForSeconds(0.7f);

            while (particleSystem.isPlaying)
            {
                yield return null;
            }

            foreach (ParticleSystem system in particles)
            {
                system.SetEmissionEnabled(true);
            }

            PoolManager.PoolObject(popEffect);
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            // The ring count equals the character super level; the radius setter already applies
            // the art.
            radius = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterSuperLevel();
            m_hasActivated = false;
            SetArt();
        }

        public override void OnDespawn()
        {
            // Cleared so a respawned bubble doesn't pass a leftover magic trigger flag to its ring
            // pops.
            IsMagicBubbleTriggered = false;
            base.OnDespawn();
        }

        private void SetArt()
        {
            SetArt(artPrefab, artPlacement);
        }

        private void SetPopEffect()
        {
            // Example: a radius of 3 or less uses the level 1 effect, 4 uses level 2, and 5 or
            // more uses level 3.
            if (radius <= 3)
            {
                popEffectPrefab = m_popEffectLevel1;
            }
            else if (radius == 4)
            {
                popEffectPrefab = m_popEffectLevel2;
            }
            else
            {
                popEffectPrefab = m_popEffectLevel3;
            }
        }
    }
}
