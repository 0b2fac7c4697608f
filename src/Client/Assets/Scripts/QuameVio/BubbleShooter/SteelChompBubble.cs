/*
 * A colored layer bubble that switches on and off at each turn end. Switching on adds a lock,
 * switching off removes it, and the art's Animator "On" flag follows the state.
 * KeyAndPropertyNameMapping exposes isOn under the key "isOn". Normalize, Randomize and SetArt
 * re-sync the animator after the base call.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using System.Collections.Generic;

using UnityEngine;
using QuameVio.Emoji;

namespace QuameVio.BubbleShooter
{
	public class SteelChompBubble : ColoredBubble, IOnOffToggle, IHandleTurnStart, IHandleTurnEnd, IHandleBubbleTouchAfterActivation
	{
		/// <summary>
		/// When set, SetArt tints every sprite in the art by the bubble's color.
		/// </summary>
		public bool m_tempPendingArt;

		private bool m_isOn;
		
		private bool m_pachinkoBubble = true;

		public override bool isLayer {
			get {
				return true;
			}
		}

		public bool isOn
		{
			get { return m_isOn; }
			set 
			{
				// Does it trigger a lock/unlock?
				if (!m_isOn && value)
				{
					AddLock();
				}
				else if (m_isOn && !value)
				{
					RemoveLock(false);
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

		public override void OnSpawn()
		{
			base.OnSpawn();
			
			// Hard set the lock state whether turning on or off.
			bool wasOn = m_isOn;
			// The flip and flip back always cross a transition. If wasOn is true, this runs
			// RemoveLock then AddLock; if false, AddLock then RemoveLock. Either way, lock and
			// animator end up matching the state.
			isOn = !wasOn;
			isOn = wasOn;
		}
		
		public virtual void OnTurnStart()
		{
			// Reassigns the same value, so no lock changes; only the animator flag is re-applied.
			isOn = m_isOn;
		}
		
		public virtual void OnTurnEnd()
		{
			// Popped, pending or dropped bubbles keep their state.
			if (isDropped || isScheduledToPop || isPopped)
			{
				return;
			}
			
			isOn = !isOn;
		}
		
		public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
		{
			if (!isOn)
			{
				return;
			}
			
			if (bubble.isPopped || bubble.isScheduledToPop)
			{
				return;
			}

			if (!ReferenceEquals(bubble.GetType(), typeof(Emoji.PacColoredBubble)))
			{
				return;
			}
			
			if (!isOn && !isPoppable)
			{
				return;
			}
		}
		
		protected override Dictionary<string, string> KeyAndPropertyNameMapping()
		{
			Dictionary<string, string> map = base.KeyAndPropertyNameMapping();
			// The property name comes from the expression, so renaming isOn keeps this entry in
			// step.
			map.Add("isOn", PropertyHelper<SteelChompBubble>.GetProperty(x => x.isOn).Name);
			
			return map;
		}
		
		protected override void SetArt (GameObject artPrefab, Transform artPlacement)
		{
			base.SetArt (artPrefab, artPlacement);
			
			if (bubbleArt)
			{
				Animator anim = bubbleArt.GetComponent<Animator>();
				if (anim)
				{
					anim.SetBool("On", m_isOn);	
				}

				// Give the art the pacman skin effect.
				SpriteRenderer[] renderers = bubbleArt.GetComponentsInChildren<SpriteRenderer>(true);
				
				// The tint applies only when m_tempPendingArt is set; masks not listed leave
				// white.
				if (renderers != null && renderers.Length > 0 && m_tempPendingArt)
				{
					Color color = Color.white;
					switch (bubbleColorMask)
					{
					case BubbleColorMask.blue:
						color = new Color(0f, 0.83f, 1f);
						break;
						
					case BubbleColorMask.red:
						color = Color.red;
						break;
						
					case BubbleColorMask.green:
						color = Color.green;
						break;
						
					case BubbleColorMask.pink:
						color = Color.magenta;
						break;
						
					case BubbleColorMask.purple:
						color = new Color(1f, 0.55f, 0.8f);
						break;
						
					case BubbleColorMask.yellow:
						color = new Color(1f, 0.6f, 0f);
						break;
					}
					
					foreach(SpriteRenderer sr in renderers)
					{
						sr.color = color;
					}
				}
			}
		}

		public override void Normalize ()
		{
			base.Normalize ();
			// Reassigning the same value re-applies the animator flag after the base call.
			isOn = isOn;
		}
		
		public override void Randomize ()
		{
			base.Randomize ();
			isOn = isOn;
		}
		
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
