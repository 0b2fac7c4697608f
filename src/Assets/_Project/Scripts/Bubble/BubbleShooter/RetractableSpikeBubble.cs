/*
 * Layered colored bubble that turns its spikes on or off at each turn end. While on, it holds a
 * lock on itself and pops any plain ColoredBubble that touches it. The on state is copied to the
 * art's "On" animator flag, also when the art is replaced.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class RetractableSpikeBubble : ColoredBubble, IHandleTurnEnd, IHandleBubbleTouchAfterActivation
	{
		public override bool isLayer
	    {
		    get { return true; }
	    }

	    public bool isOn
	    {
		    get { return m_isOn; }
		    set
		    {
				// The lock is taken or released only on a real change, so repeated sets with the
				// same value keep the lock count balanced.
				if (!m_isOn && value)
				{
					AddLock();
				}
				else if (m_isOn && !value)
			    {
				    RemoveLock();
			    }

				m_isOn = value;
				if (bubbleArt)
				{
					Animator anim = bubbleArt.GetComponent<Animator>();
					if (anim)
					{
						anim.SetBool("On", m_isOn);
					}
				}
			}
	    }
		private bool m_isOn = false;

	    public virtual void OnTurnEnd()
	    {
		    if (isDropped || isScheduledToPop || isPopped) return;
			isOn = !isOn;
		}

		public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
		{
			if (!isOn) return;
			if (bubble.isPopped || bubble.isScheduledToPop) return;
			// Exact type match: subclasses of ColoredBubble, this class included, are not popped.
			if (!ReferenceEquals(bubble.GetType(), typeof(ColoredBubble))) return;
			if (!isOn && !isPoppable) return;
			bubble.Pop();
		}

		protected override Dictionary<string, string> KeyAndPropertyNameMapping()
		{
			Dictionary<string, string> propertyDictionary = base.KeyAndPropertyNameMapping();
			propertyDictionary.Add("isOn", PropertyHelper<RetractableSpikeBubble>.GetProperty(x => x.isOn).Name);
			return propertyDictionary;
		}

	    protected override void SetArt(GameObject artPrefab, Transform artPlacement)
	    {
		    base.SetArt(artPrefab, artPlacement);
			if (bubbleArt)
			{
				Animator anim = bubbleArt.GetComponent<Animator>();
				if (anim)
				{
					anim.SetBool("On", m_isOn);
				}
			}
	    }
    }
}
