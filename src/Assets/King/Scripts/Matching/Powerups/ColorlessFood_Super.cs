/*
 * Colorless bubble (mask none) that pops when a bubble touching it after activation sits in one of
 * its six grid neighbours. It pops instead of dropping. On pop it asks listeners for a fly-to
 * target and waits until the target's z leaves the -1000 sentinel, then spawns a pooled fly-to
 * effect. The first read of PopAfterDropConditionOverride also moves its art onto the pachinko
 * sorting layer.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class ColorlessFoodBubble : BaseBubble, IHandleBubbleTouchAfterActivation
    {
        [SerializeField]
        private GameObject artPrefab;

        /// <summary>
        /// Set after the first read of PopAfterDropConditionOverride; nothing shown resets it, so
        /// the layer change runs once per instance.
        /// </summary>
        private bool sortingLevelSet;

        [SerializeField]
        private GameObject m_flyToEffectPrefab;

        private Action m_flyToCallback;

        /// <summary>
        /// Value returned by PopAfterDropConditionOverride; starts true.
        /// </summary>
        private bool m_pachinkoBubble = true;

        [SerializeField]
        private string sortingLayerForPachinko = "BubbleQueueBack";

        /// <summary>
        /// The wait in PopAnimationSequence treats a z of exactly -1000 as "no target yet".
        /// </summary>
        private Vector3 m_flyToPosition = new Vector3(-1000f, -1000f, -1000f);

        /// <summary>
        /// Six-slot buffer filled by GetNeighborIndices; the same array is reused on every touch
        /// rather than allocated each time.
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

        public event Action<ColorlessFoodBubble> RequestFlyToPosition;

        public override void OnSpawn()
        {
            this.SetArt(this.artPrefab, this.artPlacement);
            this.bubbleColorMask = BubbleColorMask.none;
            base.OnSpawn();
        }

        public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
        {
            if (!this.isPoppable)
                return;

            // A hit needs the touching bubble's column and row to equal one of the six neighbour
            // cells; a bubble on any other cell leaves neighborHit false and nothing happens.
            var neighborHit = false;
			this.board.GetNeighborIndices(this.col, this.row, this.neighborIndices);
			foreach (GridPosition neighbor in this.neighborIndices)
			{
				if (bubble.col == neighbor.col && bubble.row == neighbor.row)
				{
					neighborHit = true;
				}
			}

			if (neighborHit)
			{
				this.Pop();
				bubble.SchedulePop(0.1f, false);
			}
        }

        public override bool PopAfterDropConditionOverride
		{
			get
			{
				// On the first read it looks for a SortingLayer component first and, only if there
				// is none, a SetSortingLayer, assigning sortingLayerForPachinko to whichever it
				// finds. The flag is set even when neither exists, so later reads never retry.
				if(!this.sortingLevelSet)
				{
					SortingLayer tempSortingLayer = base.GetComponentInChildren<SortingLayer>();
					SetSortingLayer tempSetSortingLayer = base.GetComponentInChildren<SetSortingLayer>();
					if(tempSortingLayer != null)
					{
						tempSortingLayer.sortingLayerName = this.sortingLayerForPachinko;
					}
					else if(tempSetSortingLayer != null)
					{
						tempSetSortingLayer.sortingLayer = this.sortingLayerForPachinko;
					}
					this.sortingLevelSet = true;
				}
				return this.m_pachinkoBubble;
			}
			set
			{
				this.m_pachinkoBubble = value;
			}
        }

        public Vector3 FlyToPosition
        {
            get
            {
                return this.m_flyToPosition;
            }
            set
            {
                this.m_flyToPosition = value;
            }
        }

        public Action FlyToCallback
        {
            get
            {
                return this.m_flyToCallback;
            }
            set
            {
                this.m_flyToCallback = value;
            }
        }

        /// <summary>
        /// Drop is routed to Pop, so this bubble runs the fly-to pop sequence instead of falling.
        /// </summary>
        public override void Drop()
        {
            this.Pop();
        } 

        protected override IEnumerator PopAnimationSequence()
        {
            // Resets to the sentinel so the wait below can only be satisfied by a position
            // assigned during this pop.
            this.FlyToPosition = new Vector3(-1000f, -1000f, -1000f);

            if (this.RequestFlyToPosition != null)
            {
                this.RequestFlyToPosition(this);
            }

            // Decrements before each frame and breaks once it reaches zero, so the wait lasts at
            // most 100 frames. If no listener changed z, the effect flies toward the sentinel
            // position. A target whose z is exactly -1000 cannot be told apart from no target.
            int crashGuard = 100;
            do
            {
                crashGuard--;
                yield return new WaitForEndOfFrame();

                if (crashGuard <= 0)
                {
                    break;
                }
            } while (this.FlyToPosition.z == -1000f);

            // Effect
            GameObject newEffect = PoolManager.GetInstance(this.m_flyToEffectPrefab);
            // The effect comes from the pool, starts at the bubble's position and receives the
            // target and the current callback.
            newEffect.transform.position = this.transform.position;
            PacFriendFlyToEffect effectAsPacFriend = newEffect.GetComponentInChildren<PacFriendFlyToEffect>();
            effectAsPacFriend.Init(this.FlyToPosition, this.FlyToCallback);
            yield return base.PopAnimationSequence();
            yield break;
        }
    }
}
