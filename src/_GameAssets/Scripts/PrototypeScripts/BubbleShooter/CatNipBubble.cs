/*
 * A power-up bubble that, when touched or activated, pops every poppable bubble on the hex rings
 * around it up to its radius. Outer rings pop later. Activate walks each ring and groups the
 * bubbles it finds by ring number. It schedules each group with a delay that grows by 0.1 seconds
 * per ring, then schedules itself. The radius also picks one of three art prefabs. The pop
 * animation pauses the art's own particle emission while the pop effect plays.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace QuameVio.BubbleShooter
{
    public class CatNipBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
#region Fields
        /// <summary>
        /// Activate covers rings 1 to radius - 1, so a radius of 3 reaches two rings.
        /// </summary>
        [SerializeField] private int m_radius;

        [SerializeField] private GameObject artPrefab1;
        [SerializeField] private GameObject artPrefab2;
        [SerializeField] private GameObject artPrefab3;

        [SerializeField] private bool m_activateBefore;
        #endregion

#region Accessors
        public int radius
        {
            get
            {
                return m_radius;
            }

            set
            {
                m_radius = value;

                // Setting the radius also swaps the art, because the art prefab is chosen from it.
                SetArt();
            }
        }
        #endregion

#region IBubble Overrides

        public override void Activate()
        {
            Dictionary<int, HashSet<IBubble>> radiusDictionary = new Dictionary<int, HashSet<IBubble>>();
            for (int i = 0; i < radius; i++)
            {
                radiusDictionary.Add(i, new HashSet<IBubble>());
            }
            
            HexDirection[] orders = new HexDirection[] { HexDirection.topLeft, HexDirection.left, HexDirection.bottomLeft, HexDirection.bottomRight, HexDirection.right, HexDirection.topRight };
            // Ring i starts i steps to the right of the center, then takes i steps in each of the
            // six directions, visiting the 6·i cells of that ring. For example, ring 2 starts two
            // cells to the right and visits 12 cells.
            for (int i = 1; i < radius; i++)
            {
                GridPosition neighborIndex = Board.GetNeighborIndex(col, row, HexDirection.right, i);
                GridPosition current = neighborIndex;
                foreach (HexDirection direction in orders)
                {
                    for (int j = 0; j < i; j++)
                    {
                        current = Board.GetNeighborIndex(current, direction, 1);
                        // Only the entry at index 0 of each cell is used. Empty cells and bubbles
                        // already scheduled, popped, dropped or not poppable are skipped.
                        IBubble bubble = board.GetCell(current.col, current.row, 0);
                        if (bubble == null || bubble.isScheduledToPop || bubble.isPopped || bubble.isDropped || !bubble.isPoppable)
                        {
                            continue;
                        }
                        
                        radiusDictionary[i].Add(bubble);
                    }
                }
            }

            float nextInterval = 0.25f;
            foreach (KeyValuePair<int, HashSet<IBubble>> levelBubbles in radiusDictionary)
            {
                int level = levelBubbles.Key;
                HashSet<IBubble> bubbles = levelBubbles.Value;

                foreach (IBubble bubble in bubbles)
                {
                    // The delay is 0.25 plus 0.1 per ring, so ring 1 pops after 0.35 s and ring 3
                    // after 0.55 s.
                    bubble.SchedulePop(nextInterval + level * 0.1f, false);
                }
            }
            
            // To prevent cleanup
            SchedulePop(0, false);
            base.Activate();
        }

        #endregion

#region IHandleBubbleTouchBeforeActivation Methods

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (!isPoppable)
            {
                return;
            }
            Activate();
        }
        #endregion

#region BaseBubble Overrides

        protected override IEnumerator PopAnimationSequence()
        {
            if (popEffectPrefab == null)
            {
                yield break;
            }

            GameObject popEffect = PoolManager.GetInstance(popEffectPrefab);
            popEffect.transform.parent = gameObject.transform;
            popEffect.transform.localPosition = Vector3.zero;
            popEffect.transform.localScale = Vector3.one;
            popEffect.transform.localRotation = Quaternion.identity;

            if (row != -1 && col != -1 && !isDropped)
            {
                popEffect.transform.parent = board.bubbleContainer;
            }

            ParticleSystem particleSystem = popEffect.GetComponentInChildren<ParticleSystem>();
            particleSystem.Play(true);

            collider2d.enabled = false;

            ParticleSystem[] particles = bubbleArt.GetComponentsInChildren<ParticleSystem>();

            // Stops new emission from the art's particle systems while the pop effect plays.
            // Emission is turned back on only after the effect has finished.
            foreach (ParticleSystem particle in particles)
            {
                particle.enableEmission = false;
            }

            // Waits at least 0.7 seconds, even if the effect ends sooner, then keeps waiting until
            // it stops playing.
            yield return new WaitForSeconds(0.7f);

            while (particleSystem.isPlaying)
            {
                yield return null;
            }

            foreach (ParticleSystem particle in particles)
            {
                particle.enableEmission = true;
            }

            PoolManager.PoolObject(popEffect);
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetArt();
        }
        #endregion


        #region Util
        private void SetArt()
        {
            // Only radii 2, 3 and 4 have art; any other radius leaves the current art unchanged.
            if (radius == 2)
            {
                SetArt(artPrefab1, artPlacement);
            }
            else if (radius == 3)
            {
                SetArt(artPrefab2, artPlacement);
            }
            else if (radius == 4)
            {
                SetArt(artPrefab3, artPlacement);
            }
        }

        #endregion
    }

}
