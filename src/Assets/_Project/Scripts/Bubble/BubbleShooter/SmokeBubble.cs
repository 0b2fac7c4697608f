/*
 * Bubble that pops when touched while poppable. Its smoke radius cycles at each turn end through 0
 * to stateCount − 1, and each set pushes the value to the art's Animator. Dropping it plays the
 * pop animation before the drop-end event is sent.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class SmokeBubble : BaseBubble, IHandleTurnStart, IHandleTurnEnd, IHandleBubbleTouchBeforeActivation
	{
		[SerializeField]
		private GameObject artPrefab;

		[SerializeField]
		private int stateCount = 3;

		[SerializeField]
		private string radiusParameter = "Radius";

		[SerializeField]
		private string resetParameter = "Reset";

		public int state
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
				if (smokeAnimator != null)
				{
					smokeAnimator.SetInteger(radiusParameter, m_state);
				}
			}
		}
		private int m_state = 0;

	    protected override Dictionary<string, string> KeyAndPropertyNameMapping()
	    {
		    Dictionary<string, string> propertyDictionary = base.KeyAndPropertyNameMapping();
		    propertyDictionary.Add("state", PropertyHelper<SmokeBubble>.GetProperty(x => x.state).Name);
		    return propertyDictionary;
	    }

	    protected override IEnumerator DropSequenceRoutine()
	    {
		    yield return StartCoroutine(PopAnimationSequence());
		    DispatchDropEndEvent();
		}
		private Animator smokeAnimator;

		public override void OnSpawn()
		{
			SetArt(artPrefab, artPlacement);

			// The animator is looked up after SetArt, so the one found belongs to the art just
			// set.
			smokeAnimator = bubbleArt.GetComponentInChildren<Animator>();
			smokeAnimator.SetTrigger(resetParameter);
			Debug.Log("reset");

			base.OnSpawn();
		}

		public void OnTurnEnd()
		{
			// With the default stateCount of 3, the radius runs 0, 1, 2, 0.
			state = (state + 1)%stateCount;
		}

		public void OnTurnStart()
		{
			// Reassigning sends the current value to the animator again.
			state = state;
		}

		public virtual void OnBubbleTouchBeforeActivation(IBubble bubble)
		{
			if (!isPoppable) return;
			Pop();
		}
	}
}
