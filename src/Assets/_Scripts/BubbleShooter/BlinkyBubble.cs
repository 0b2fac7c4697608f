/*
 * Overlays a bubble on layer 2 above the layer-0 bubble in the same board cell, which it fetches
 * lazily from the board and subscribes to for pop and drop events. Each turn start flips
 * hasShrunk. Its setter either disables that bubble's collider, fades it to half alpha, locks it
 * and sets the Scan animation, or undoes all of it. Popping or dropping either bubble takes the
 * other with it: the overlay's Pop and Drop restore and detach the bubble below once and then pop
 * it, while its events call back into this class. OnDespawn clears the reference and cleanup flag
 * for pooled reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BlinkyBubble : BaseBubble, IHandleBubbleLanded, IHandleTurnStart, IHandleZOrderOnBoard, IHandlePacSuperSpecialCase
    {
        [SerializeField]
        private TextMesh m_editorLabel;

        /// <summary>
        /// The layer-0 bubble sharing this cell. It stays null until GetBubbleReference or
        /// RefreshAffectedBubble finds one, and OnDespawn clears it.
        /// </summary>
        private IBubble m_affectedBubble;
        [SerializeField]
        private GameObject m_shrinkArt;
        private Animator m_shrinkAnimator;
        private bool m_hasShrunk;
        /// <summary>
        /// True while a TryAgainNextTurn coroutine is pending, so at most one retry waits at a
        /// time.
        /// </summary>
        private bool m_isRunning;
        /// <summary>
        /// Set once CleanUpAffectedBubble has restored and detached the bubble below, so later Pop
        /// or Drop calls skip that work; OnDespawn resets it.
        /// </summary>
        private bool m_isCleanedUp;

        public override int layer
        {
            get
            {
                return 2;
            }
        }

        public void EditorSetAffectedBubble(IBubble bubble)
        {
            affectedBubble = bubble;
        }

        /// <summary>
        /// Turns the editor label on if it is hidden and writes On or Off. The Off case also fades
        /// the bubble below to half alpha without touching its collider or lock.
        /// </summary>
        public void EditorShowLabel(bool IsOn)
        {
            if (!m_editorLabel.gameObject.activeSelf)
            {
                m_editorLabel.gameObject.SetActive(true);
            }

            if (IsOn)
            {
                m_editorLabel.text = "On";
            }
            else
            {
                m_editorLabel.text = "Off";
                ChangeAlphaOnBubble(affectedBubble, 0.5f);
            }
        }

        public bool EditorSetHasShrunk
        {
            get
            {
                return hasShrunk;
            }
            set
            {
                hasShrunk = value;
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

        public bool hasShrunk
        {
            get
            {
                return m_hasShrunk;
            }
            set
            {
                // The field is written before the lookup, so the getter reports the requested
                // value even while the bubble below is still missing and the change is deferred.
                m_hasShrunk = value;

                GetBubbleReference();

                // Example: starting from false, the first turn start sets true, which gives the
                // bubble below alpha 0.5, no collider and an added lock; the next turn start sets
                // false and reverses each step.
                if (affectedBubble != null)
                {
                    if (m_hasShrunk)
                    {
                        affectedBubble.collider2d.enabled = false;
                        ChangeAlphaOnBubble(affectedBubble, 0.5f);
                        affectedBubble.AddLock();
                        m_shrinkAnimator.SetBool("Scan", true);
                    }
                    else
                    {
                        affectedBubble.collider2d.enabled = true;
                        ChangeAlphaOnBubble(affectedBubble, 1);
                        affectedBubble.RemoveLock();
                        m_shrinkAnimator.SetBool("Scan", false);
                    }
                }
                else
                {
                    // With no bubble below yet, the change is retried at end of frame. Because the
                    // retry assigns this setter again, it keeps retrying each frame until the
                    // board returns a bubble.
                    StartCoroutine(TryAgainNextTurn(m_hasShrunk));
                }
            }
        }

        /// <summary>
        /// Ghost pac board turn start
        /// </summary>
        public void SuperBoardChangeStart()
        {
            if (bubbleArt != null)
            {
                bubbleArt.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ghost pac restore visuals
        /// </summary>
        public void SuperRestoreVisuals()
        {
            if (bubbleArt != null)
            {
                bubbleArt.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Waits only until the end of the current frame. If a retry is already pending, this call
        /// does nothing and its value is dropped, so the earlier pending value is the one applied.
        /// </summary>
        private IEnumerator TryAgainNextTurn(bool hasShrunkValue)
        {
            if (!m_isRunning)
            {
                m_isRunning = true;
                yield return new WaitForEndOfFrame();
                m_isRunning = false;
                hasShrunk = hasShrunkValue;
            }
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            SetArt(m_shrinkArt, artPlacement);
            // Read from bubbleArt right after SetArt; the hasShrunk setter drives its Scan flag.
            m_shrinkAnimator = bubbleArt.GetComponent<Animator>();

            m_editorLabel.gameObject.SetActive(false);
        }

        public override void OnDespawn()
        {
            // Handlers are detached so a pooled instance is not called when its old neighbour pops
            // later.
            if (affectedBubble != null)
            {
                affectedBubble.PopEvent -= OnAffectedBubblePopped;
                affectedBubble.DropEvent -= OnAffectedBubbleDropped;
            }
            affectedBubble = null;
            m_isCleanedUp = false;
            disableAnimatorOnHide = false;
            base.OnDespawn();
        }

        protected override Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            var keyAndPropertyMapping = base.KeyAndPropertyNameMapping();

            // The key comes from nameof and the value from the property chosen by the lambda, so
            // hasShrunk joins the base class's key-to-property mapping.
            keyAndPropertyMapping.Add(nameof(hasShrunk), PropertyHelper<BlinkyBubble>.GetProperty((Expression<Func<BlinkyBubble, bool>>)(x => x.hasShrunk)).Name);

            return keyAndPropertyMapping; 
        }

        public override void Drop()
        {
            // Cleanup runs before the bubble below is popped so its handlers are already detached;
            // if that pop raises PopEvent, it will not re-enter this overlay.
            CleanUpAffectedBubble();
            if (affectedBubble != null)
            {
                if (!affectedBubble.isPopped && !affectedBubble.isScheduledToPop && !affectedBubble.isDropped)
                {
                    affectedBubble.Pop();
                }
            }

            // Dropping the overlay pops it instead of calling base.Drop, and only if it is not
            // already popped, scheduled to pop or dropped.
            if (!isPopped && !isScheduledToPop && !isDropped)
            {
                Pop();
            }
        }

        public override void Pop()
        {
            CleanUpAffectedBubble();
            if (affectedBubble != null)
            {
                if (!affectedBubble.isPopped && !affectedBubble.isScheduledToPop && !affectedBubble.isDropped)
                {
                    // Unlike Drop, this path also requires the bubble below to be active before
                    // popping it. base.Pop runs regardless of these checks.
                    if (affectedBubble.gameObject.activeSelf)
                    {
                        affectedBubble.Pop();
                    }
                }
            }
            base.Pop();
        }

        /// <summary>
        /// Restores the collider, lock and full alpha on the bubble below and unsubscribes. The
        /// m_isCleanedUp flag makes this run at most once per spawn.
        /// </summary>
        private void CleanUpAffectedBubble()
        {
            if (affectedBubble != null && !m_isCleanedUp)
            {
                m_isCleanedUp = true;
                affectedBubble.collider2d.enabled = true;
                affectedBubble.RemoveLock();
                ChangeAlphaOnBubble(affectedBubble, 1f);
                affectedBubble.PopEvent -= OnAffectedBubblePopped;
                affectedBubble.DropEvent -= OnAffectedBubbleDropped;
            }
        }

        /// <summary>
        /// Raised by the bubble below, so its pop pops this overlay and its drop drops it.
        /// </summary>
        private void OnAffectedBubblePopped(IBubble bubble)
        {
            Pop();
        }

        private void OnAffectedBubbleDropped(IBubble bubble)
        {
            Drop();
        }

        private void ChangeAlphaOnBubble(IBubble bubble, float alpha)
        {
            if (bubble != null &&
                bubble.bubbleArt != null)
            {
                // Only the first SpriteRenderer under the art is faded. Color is a struct, so it
                // is copied, changed and assigned back.
                var spriteRenderer = bubble.bubbleArt.GetComponentInChildren<SpriteRenderer>();

                if (spriteRenderer != null)
                {
                    var color = spriteRenderer.color;
                    color.a = alpha;
                    spriteRenderer.color = color;
                }
            }
        }

        public virtual void OnBubbleLanded(IBubble thrownBubble)
        {
            //Attempt to see if we should pop the bubble behind us
            if (thrownBubble.col == col &&
                thrownBubble.row == row)
            {
                bool colorMaskChosen = false;

                BubbleColorMask chosenColorMask = BubbleColorMask.blue;

                // colorMaskChosen is always true from here, so the final check depends only on the
                // scheduled flag and the bubble below; the initial blue is always replaced.
                chosenColorMask = thrownBubble.bubbleColorMask;
                colorMaskChosen = true;

                bool affectedBubbleScheduledToBePopped = false;

                // When the thrown bubble is scheduled to pop, the bubble below is unlocked and
                // popped with it and keeps its colour.
                if (thrownBubble.isScheduledToPop)
                {
                    if (affectedBubble != null)
                    {
                        affectedBubble.RemoveLock();
                        affectedBubble.Pop();
                    }
                    affectedBubbleScheduledToBePopped = true;
                }

                thrownBubble.Pop();

                thrownBubble.Activate();

                // Otherwise the bubble below is put back into the board at its own cell and layer
                // and recoloured. For example, a red thrown bubble that is not scheduled to pop
                // leaves the bubble below red.
                if (colorMaskChosen &&
                    affectedBubbleScheduledToBePopped == false &&
                    affectedBubble != null)
                {
                    board.SetCell(affectedBubble.col, affectedBubble.row, affectedBubble, affectedBubble.layer);
                    affectedBubble.bubbleColorMask = chosenColorMask;
                }
            }
        }

        public void OnTurnStart()
        {
            GetBubbleReference();

            //Turn off collision as we are a "ghost" pac
            collider2d.enabled = false;

            // A missing or already popped bubble below leaves hasShrunk unchanged.
            if (affectedBubble != null && 
                !affectedBubble.isPopped)
            {
                hasShrunk = !hasShrunk;
            }
        }

        public void ForceCollisionOnForMagicBubble()
        {
            collider2d.enabled = true;
        }

        public void HandleZOrderingOnBoard()
        {

        }

        public void SetBubbleArtForColorBlindMode()
        {
            StartCoroutine(RefreshAffectedBubble());
        }

        /// <summary>
        /// Handlers are removed before the frame wait so the old bubble's events no longer reach
        /// this overlay. Afterwards the layer-0 bubble is fetched again and subscribed, picking up
        /// whatever bubble occupies the cell after the wait.
        /// </summary>
        private IEnumerator RefreshAffectedBubble()
        {
            if (affectedBubble != null)
            {
                affectedBubble.PopEvent -= OnAffectedBubblePopped;
                affectedBubble.DropEvent -= OnAffectedBubbleDropped;
            }
            
            yield return new WaitForEndOfFrame();

            affectedBubble = board.GetCell(col, row, 0);
            
            if (affectedBubble != null)
            {
                affectedBubble.PopEvent += OnAffectedBubblePopped;
                affectedBubble.DropEvent += OnAffectedBubbleDropped;
            }
        }

        /// <summary>
        /// Subscribes only when it newly finds a bubble, so repeated calls add no duplicate
        /// handlers while the reference is held.
        /// </summary>
        private void GetBubbleReference()
        {
            //fix for going through, losing, and going back into level again.
            if (affectedBubble == null)
            {
                affectedBubble = board.GetCell(col, row, 0);

                if (affectedBubble != null)
                {
                    affectedBubble.PopEvent += OnAffectedBubblePopped;
                    affectedBubble.DropEvent += OnAffectedBubbleDropped;
                }
            }
        }
    }
}
