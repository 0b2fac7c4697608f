/*
 * A mirror takes the color of bubbles shot into it. When a bubble lands in the mirror's own cell,
 * that bubble's color is stored in the static mirrorHitColor shared by every mirror, and that
 * mirror removes itself from the board half a second later. At turn end, each mirror still on the
 * board and poppable recolors to the stored color, which updates the Animator's Color parameter
 * and may play a morph sound. Because the color is static, spawning any mirror clears it for all
 * of them. A mirror also pops at once when a pop in its own cell is reported.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class MirrorBubble : BaseBubble,
                                IHandleTurnEnd,
                                IHandleTurnStart,
                                IHandleBubbleTouchBeforeActivation,
                                IHandleBubbleTouchAfterActivation,
                                IHandleBubbleLanded,
                                IHandleBubblePop
    {
        [SerializeField]
        private GameObject artPrefab;

        [SerializeField]
        private AudioClip morphSfx;

        /// <summary>
        /// Static, so all mirrors share one sound instance id; a new morph sound starts only when
        /// none is recorded or the recorded one has finished.
        /// </summary>
        private static int? morphSfxId;

        /// <summary>
        /// Set once a bubble lands in this mirror's cell; from then on OnTurnStart leaves the
        /// GameObject layer at 8.
        /// </summary>
        private bool bubbleLandedInside = false;

        /// <summary>
        /// Backing value for PopAfterDropConditionOverride, starting true.
        /// </summary>
        private bool m_pachinkoBubble = true;

        /// <summary>
        /// Color of the most recent bubble to land in any mirror; null until one lands, and reset
        /// by every OnSpawn.
        /// </summary>
        private static BubbleColorMask? mirrorHitColor;

        public MirrorBubble()
            : base()
        {
        }
        public override BubbleColorMask bubbleColorMask
        {
            get
            {
                return base.bubbleColorMask;
            }
            // The base mask is written first, then mapped to the Animator's Color integer: red 1,
            // yellow 2, green 3, purple 4, blue 5, pink 6, anything else 0. Nothing visual happens
            // while bubbleArt is missing.
            set
            {
                BubbleColorMask oldColor = base.bubbleColorMask;
                base.bubbleColorMask = value;
                if (bubbleArt)
                {
                    Animator animator = bubbleArt.GetComponent<Animator>();
                    int colorValue = 0;
                    if (base.bubbleColorMask == BubbleColorMask.red)
                    {
                        colorValue = 1;
                    }
                    else if (base.bubbleColorMask == BubbleColorMask.yellow)
                    {
                        colorValue = 2;
                    }
                    else if (base.bubbleColorMask == BubbleColorMask.green)
                    {
                        colorValue = 3;
                    }
                    else if (base.bubbleColorMask == BubbleColorMask.purple)
                    {
                        colorValue = 4;
                    }
                    else if (base.bubbleColorMask == BubbleColorMask.blue)
                    {
                        colorValue = 5;
                    }
                    else if (base.bubbleColorMask == BubbleColorMask.pink)
                    {
                        colorValue = 6;
                    }
                    animator.SetInteger("Color", colorValue);

                    //audio for morphing
                    if (base.bubbleColorMask != oldColor &&
                        morphSfx != null)
                    {
                        // Example: when five mirrors change color in one turn end, the first
                        // starts the sound, and the other four find its id still playing and stay
                        // silent.
                        if (morphSfxId != null)
                        {
                            
                            if (!AudioManager.instance.IsSoundEffectPlaying((int)morphSfxId))
                            {
                                morphSfxId = AudioManager.instance.PlaySoundEffect(morphSfx);
                            }                            
                        }
                        else
                        {
                            morphSfxId = AudioManager.instance.PlaySoundEffect(morphSfx);
                        }
                        
                    }                    
                }                
            }
        }
        
        public override void OnSpawn()
        {
            SetArt(artPrefab, this.artPlacement);
            // Board layer 1 is stored here; RemoveMaybe later removes the mirror from that layer
            // of its cell.
            this.layer = 1;

            mirrorHitColor = null;
            base.OnSpawn();
        }

        /// <summary>
        /// Until a bubble has landed inside, the GameObject goes back to Unity layer 13 at each
        /// turn start; OnBubbleLanded switches it to 8.
        /// </summary>
        public void OnTurnStart()
        {
            if (!bubbleLandedInside)
            {
                this.gameObject.layer = 13;
            }
        }

        /// <summary>
        /// Mirrors that are dropped, popping, popped or unpoppable keep their color. The others
        /// take mirrorHitColor, and the setter runs only when the color actually differs.
        /// </summary>
        public virtual void OnTurnEnd()
        {
            if (this.isDropped ||
                this.isScheduledToPop ||
                this.isPopped ||
                !this.isPoppable)
            {
                return;
            }

            if (mirrorHitColor != null)
            {
                if (this.bubbleColorMask != mirrorHitColor.Value)
                {
                    this.bubbleColorMask = mirrorHitColor.Value;
                }
            }
        }

        public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
        }

        public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
        {
        }

        /// <summary>
        /// Only a bubble landing in this mirror's own cell counts; its color becomes the shared
        /// mirrorHitColor before the removal coroutine starts.
        /// </summary>
        public virtual void OnBubbleLanded(IBubble bubble)
        {
            if (bubble.col == this.col &&
                bubble.row == this.row)
            {
                this.gameObject.layer = 8;
                mirrorHitColor = bubble.bubbleColorMask;
                bubbleLandedInside = true;
                StartCoroutine(RemoveMaybe());
            }
        }

        /// <summary>
        /// After 0.5 seconds the mirror is taken off the board and returned to the pool rather than
        /// popped. This is skipped if it was popped, dropped or scheduled to pop in the meantime.
        /// </summary>
        IEnumerator<WaitForSeconds> RemoveMaybe()
        {
            yield return new WaitForSeconds(0.5f);
            if (this.isPopped ||
                this.isDropped ||
                this.isScheduledToPop)
            {
                yield break;
            }
            board.RemoveCell(this.col,
                             this.row,
                             this.layer);
            PoolManager.PoolObject(this.gameObject);
        }

        /// <summary>
        /// Equals skips the mirror's own pop; a pop in the same cell schedules this one with no
        /// delay.
        /// </summary>
        public virtual void OnBubblePopped(IBubble bubble)
        {
            if (this.Equals(bubble))
            {
                return;
            }

            if (bubble.col == this.col &&
                bubble.row == this.row &&
                this.isPoppable)
            {
                SchedulePop(0.0f, true);
            }
        }

        public virtual void OnBubblePopEnded(IBubble bubble)
        {
        }

        /// <summary>
        /// Reapplies the shared mirrorHitColor through the setter, with its animation and sound;
        /// does nothing while it is null.
        /// </summary>
        public void RestoreColorAfterSuper()
        {
            if (mirrorHitColor != null)
            {
                bubbleColorMask = mirrorHitColor.Value;
            }
        }

        /// <summary>
        /// Breadth-first search like the one in MatchCloudBubble, except each neighbor cell is read
        /// from layer 0 and falls back to layer 1 when layer 0 is empty. The hop count grows by one
        /// per step from the start at 0.
        /// </summary>
        private List<BubbleDistance> GetConnectedBubblesWithSameColor(IBubble firstBubble)
        {
            var retval = new List<BubbleDistance>();
            var checked_ = new HashSet<IBubble>();
            var candidates = new List<BubbleDistance>();
            var candidates2 = new List<IBubble>();

            if (firstBubble.bubbleColorMask.HasColor() == false)
            {
                return retval;
            }

            if (firstBubble.isPoppable == false)
            {
                return retval;
            }

            candidates.Add(new BubbleDistance(firstBubble, 0));
            candidates2.Add(firstBubble);

            var t_neighborIndices = new GridPosition[]
            {
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition(),
                new GridPosition()
            };


            while (candidates.Count > 0)
            {
                var bubble = candidates[0];
                retval.Add(bubble);
                checked_.Add(bubble.bubble);
                candidates.RemoveAt(0);
                candidates2.RemoveAt(0);

                board.GetNeighborIndices(bubble.bubble.col,
                                         bubble.bubble.row,
                                         t_neighborIndices);
                foreach (var index in t_neighborIndices)
                {
                    if (!board.IsValidGridPosition(index))
                    {
                        continue;
                    }
                    IBubble cell = board.GetCell(index.col,
                                                 index.row,
                                                 0);
                    if (cell == null)
                    {
                        cell = board.GetCell(index.col,
                                             index.row,
                                             1);
                        if (cell == null)
                        {
                            continue;
                        }
                    }

                    if (!cell.isPoppable)
                    {
                        continue;
                    }

                    if (checked_.Contains(cell) ||
                        candidates2.Contains(cell))
                    {
                        continue;
                    }

                    if (cell.isScheduledToPop)
                    {
                        continue;
                    }

                    if (!BubbleColorMaskExtensions.IsColor(cell.bubbleColorMask,
                                                           bubble.bubble.bubbleColorMask))
                    {
                        continue;
                    }
                    candidates.Add(new BubbleDistance(cell, bubble.distance + 1));
                    candidates2.Add(cell);
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns m_pachinkoBubble, which stays true unless a caller sets it.
        /// </summary>
        public override bool PopAfterDropConditionOverride
        {
            get
            {
                return m_pachinkoBubble;
            }
            set
            {
                m_pachinkoBubble = value;
            }
        }
    }
}
