/*
 * Colored bubble that takes a neighbour's color when that neighbour pops or drops, and spreads
 * that color through connected CopyBubbles with growing delays. ChainMe walks neighbours
 * recursively through coroutines and records each unrevealed member in one shared HashSet. Each
 * member's ScheduleShift counts its delay down, applies the color, plays the shift effect and the
 * shared reveal sound, and activates once every member is done. The board is locked while a shift
 * is pending and unlocked when it ends, and on pop, drop, despawn or a super pop.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace QuameVio.Emoji
{
	public class CopyBubble : ColoredBubble, IPowerUp, IHandleBubblePop, IHandleTurnStart
	{
		[SerializeField]
		private GameObject m_artPrefab;

		[SerializeField]
		private GameObject m_shiftEffectPrefab;

		[SerializeField]
		private SequencialAudioSet m_revealSFX;

		/// <summary>
		/// Shared by the chain: the origin creates it and ChainMe copies the reference from the
		/// set, so every reveal plays through the same SequencialAudio instance.
		/// </summary>
		[System.NonSerialized]
		public SequencialAudio currentRevealSFX;

		/// <summary>
		/// Color to apply when the delay runs out; none means there is nothing to copy, and the
		/// shift clears state instead.
		/// </summary>
		public BubbleColorMask potentialMask;

		/// <summary>
		/// Set true by ChainMe as soon as a shift is scheduled, not only when the color is applied.
		/// </summary>
		private bool isRevealed = false;
		/// <summary>
		/// Set by PopBySuper; a pending ScheduleShift then skips the color change.
		/// </summary>
		private bool isBurst = false;
		private bool muffle = false;

		private GameObject shiftEffectInstance;

		/// <summary>
		/// Static, so these one-time warning flags are shared by every CopyBubble.
		/// </summary>
		private static bool AnnouncedMissingSfxAlready = false; // to avoid spamming
		private static bool AnnounceMissingShiftVfxAlready = false; // to avoid spamming

		[SerializeField]
		private float m_shiftDelay = (float)0.1;
		private VectorHex[] neighborIndices = new VectorHex[]{
			new VectorHex(),
			new VectorHex(),
			new VectorHex(),
			new VectorHex(),
			new VectorHex(),
			new VectorHex()
		};

		/// <summary>
		/// -1 means not yet in a chain; ChainMe uses it to accept a bubble's first visit or a
		/// shorter route.
		/// </summary>
		private float myDelay = -1f;

		/// <summary>
		/// Clears all chain state before base spawn logic, so a respawned bubble starts unrevealed
		/// with no pending color.
		/// </summary>
		public override void OnSpawn()
		{
			this.potentialMask = BubbleColorMask.none;
			this.isRevealed = false;
			this.isBurst = false;
			this.myDelay = -1f;
			this.muffle = false;
			this.SetArt(this.m_artPrefab, this.artPlacement);
			base.OnSpawn();
		}

		public override void OnDespawn()
		{
			this.UnlockBoard();
			 base.OnDespawn();
		}

		public override void PopBySuper(int whichSuper, bool isMagicBubbleTrigger)
		{
			this.isBurst = true;
			this.myDelay = (float)0.1;
			this.UnlockBoard();
			base.PopBySuper(whichSuper, isMagicBubbleTrigger);
		}

		/// <summary>
		/// Reacts only to other bubbles, only while poppable, and only when the popped bubble's
		/// position is one of its six neighbours.
		/// </summary>
		public void OnBubblePopped(IBubble bubble)
		{
			if (this == bubble)
				return;
			if (!this.isPoppable)
				return;
			
			this.Position.GetNeighborsNonAlloc(this.neighborIndices);
			for (int i = 0; i < neighborIndices.Length; i++)
			{
				if (this.neighborIndices[i] == bubble.Position)
				{
					this.OnAdjacentBubblePopped(bubble);
					return;
				}
			}
		}

		/// <summary>
		/// A dropped neighbour takes the same path as a popped one.
		/// </summary>
		public void OnBubbleDropped(IBubble bubble)
		{
            if (this == bubble)
                return;
			if (!this.isPoppable)
				return;

			this.Position.GetNeighborsNonAlloc(this.neighborIndices);
			for (int i = 0; i < neighborIndices.Length; i++)
			{
				if (this.neighborIndices[i] == bubble.Position)
				{
					this.OnAdjacentBubblePopped(bubble);
					return;
				}
			}
		}

		public void OnBubblePopEnded(IBubble bubble)
        {
            // Pending color and reveal state are cleared here only when muffle is set.
            if (this.muffle)
			{
				this.muffle = false;
				this.potentialMask = BubbleColorMask.none;
				this.isRevealed = false;
			}
		}

        public void OnTurnStart()
		{
		}

	    public override void Pop()
        {
			this.UnlockBoard();
			base.Pop();
        }

        public override void Drop()
        {
			this.UnlockBoard();
			base.Drop();
        }

        public IEnumerator ChainMe(HashSet<CopyBubble> chained, BubbleColorMask mask, float delay = 0f)
        {
	        // Enters on the first visit (myDelay < 0) or when this route is strictly shorter, so
	        // each bubble keeps its smallest delay from the origin. For example, a bubble reached
	        // first at 0.21 and then at 0.11 updates to 0.11 and propagates again. A bubble
	        // reached again with an equal or longer delay stops there, which ends the recursion.
	        if (myDelay < 0 || myDelay > delay)
            {
                // Copies the sound from whichever element the enumerator yields first. The set is
                // never empty, because OnAdjacentBubblePopped adds the origin before the first
                // call and the recursion passes the same set on.
                HashSet<CopyBubble>.Enumerator enumerator = chained.GetEnumerator();
                enumerator.MoveNext();
                CopyBubble old = enumerator.Current;
                this.currentRevealSFX = old.currentRevealSFX;


                // Only bubbles not yet revealed join the set that ActivateIfLastShiftInChain
                // inspects.
                if (!isRevealed)
                {
	                chained.Add(this);
                }

                this.potentialMask = mask;
                this.myDelay = delay;

	            Position.GetNeighborsNonAlloc(neighborIndices);
                for (int i = 0; i < neighborIndices.Length; i++)
                {
	                // Empty cells and non-CopyBubble neighbours cast to null and are skipped.
	                CopyBubble copyBubble = board.GetCell(neighborIndices[i].col, neighborIndices[i].row) as CopyBubble;

                    if (copyBubble != null)
                    {
                        StartCoroutine(copyBubble.ChainMe(chained, mask, delay + m_shiftDelay));
                    }
                }
            }

	        // Only the first call locks the board and starts ScheduleShift. Later, shorter routes
	        // only lower myDelay, which the running coroutine reads again on every frame.
	        if (!this.isRevealed)
		    {
			    isRevealed = true;
                LockBoard();
			    this.StartCoroutine(ScheduleShift(chained));
		    }

            yield return null;
        }
        
	    protected IEnumerator ScheduleShift(HashSet<CopyBubble> chained)
	    {
            // Counts myDelay down by frame time; a delay of 0.11 lasts about seven frames at 60
            // fps.
            while (myDelay > 0)
            {
                myDelay -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

		    // A burst bubble skips the color change; in every path the board is unlocked one frame
		    // after the countdown.
		    if (!isBurst)
		    {
			    if ((potentialMask != BubbleColorMask.none) && !muffle)
				{
					this.bubbleColorMask = potentialMask;
					this.isRevealed = true;

					PlayShiftEffect();
				    
					if (this.currentRevealSFX != null)
				    {
						currentRevealSFX.Play();
					}
					else if (!AnnouncedMissingSfxAlready)
					{
						LogIt.Warn(this,"Missing copy sound effect.");
						AnnouncedMissingSfxAlready = true;
					}
					
						yield return null;

						ActivateIfLastShiftInChain(chained);
				}
				else
				{
					this.muffle = false;
					this.potentialMask = BubbleColorMask.none;
					this.isRevealed = false;
				}
		    }

            yield return null;
            UnlockBoard();
	    }

        /// <summary>
        /// Returns as soon as any member still has delay left or is unrevealed. The member whose
        /// countdown finishes last is the one that calls Activate.
        /// </summary>
        private void ActivateIfLastShiftInChain(HashSet<CopyBubble> chained)
        {
	        foreach (CopyBubble item in chained)
		    {
			    if (item.myDelay > 0 || !item.isRevealed)
			    {
				    return;
			    }
		        
		    }
	        Activate();
	        LogIt.Warn(this, "Last CopyBubble at "+Position+"! There should be " + chained.Count + " CopyBubbles in this chain. Activating.");
        }

		

		/// <summary>
		/// Returns any previous effect to the pool first, so a bubble holds at most one. The new
		/// instance is parented to the bubble at zero local offset, unit scale and no rotation. A
		/// missing prefab warns once and shows nothing.
		/// </summary>
		private void PlayShiftEffect()
		{
			if (this.shiftEffectInstance != null)
			{
				PoolManager.PoolObject(this.shiftEffectInstance);
				this.shiftEffectInstance = null;
			}
			if (this.m_shiftEffectPrefab == null)
			{
				if (!AnnounceMissingShiftVfxAlready)
				{
					LogIt.Warn(this,"Missing m_shiftEffectPrefab. There is no effect when copying another bubble's color.");
					AnnounceMissingShiftVfxAlready = true;
				}
				return;
			}
			this.shiftEffectInstance = PoolManager.GetInstance(this.m_shiftEffectPrefab);
			if (this.shiftEffectInstance == null || this.shiftEffectInstance.transform == null)
			{
				LogIt.Error(this,"error getting shift effect pool instance.");
				return;
			}
			this.shiftEffectInstance.transform.parent = base.gameObject.transform;
			this.shiftEffectInstance.transform.localPosition = Vector3.zero;
			this.shiftEffectInstance.transform.localScale = Vector3.one;
			this.shiftEffectInstance.transform.localRotation = Quaternion.identity;
			
		}

		/// <summary>
		/// Starts a new chain seeded with this bubble and a fresh SequencialAudio built from
		/// m_revealSFX. The color copied is the pending potentialMask when the neighbour is a
		/// CopyBubble, otherwise its bubbleColorMask, with a first delay of 0.01. Non-BaseBubble
		/// neighbours start no chain.
		/// </summary>
		protected void OnAdjacentBubblePopped(IBubble bubble)
		{
			if (!this.isRevealed)
			{
				var baseBubble = bubble as BaseBubble;
				if(baseBubble != null)
				{
					CopyBubble otherCopyBubble = bubble as CopyBubble;

					HashSet<CopyBubble> chained = new HashSet<CopyBubble>();

					if (!this.isRevealed)
					{
						chained.Add(this);
						currentRevealSFX = new SequencialAudio(this.m_revealSFX.set);
					}

					if (otherCopyBubble != null)
					{
						StartCoroutine(ChainMe(chained, otherCopyBubble.potentialMask, 0.01f));
					}
					else
					{
						StartCoroutine(ChainMe(chained, baseBubble.bubbleColorMask, 0.01f));
					}
				}
			}

			// A RainbowBubble neighbour also schedules this bubble's pop after m_shiftDelay,
			// whether or not a chain started.
			if(bubble is RainbowBubble)
			{
				this.SchedulePop(this.m_shiftDelay, true);
			}
		}
	}
}
