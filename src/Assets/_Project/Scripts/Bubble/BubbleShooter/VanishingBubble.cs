/*
 * Colored bubble that switches at each turn end between layer 0 (on) and layer 1 (off), moving its
 * board entry to the new layer. Its collider is enabled at turn start only when it is on. A bubble
 * landing in its cell removes it from the board and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class VanishingBubble : ColoredBubble, IHandleTurnStart, IHandleTurnEnd, IHandleBubbleLanded
	{
		public override bool isLayer
	    {
		    get { return true; }
	    }

	    public override int layer
	    {
		    get
		    {
			    return base.layer;
		    }
		    protected set
		    {
				int previousLayer = base.layer;
				base.layer = value;
			    // The entry moves only if the board holds this bubble on the old layer, so setting
			    // the layer before the bubble is placed changes no cells.
			    if (previousLayer != base.layer && board != null && board.GetCell(col, row, previousLayer) == this)
			    {
				    board.RemoveCell(col, row, previousLayer);
					board.SetCell(col, row, this, base.layer);
			    }
			}
	    }

		public bool isOn
		{
			get
			{
				return m_isOn;
			}
			set
			{
				m_isOn = value;
				layer = m_isOn ? onLayer : offLayer;
				if (bubbleArt)
				{
					Animator anim = bubbleArt.GetComponent<Animator>();
					if (anim)
					{
						anim.SetBool("IsOn", m_isOn);
					}
				}
			}
		}
		private bool m_isOn = false;

		public const int onLayer = 0;
		public const int offLayer = 1;

		public virtual void OnTurnEnd()
		{
		    if (isDropped || isScheduledToPop || isPopped) return;
			isOn = !isOn;
		}

		public virtual void OnTurnStart()
		{
			// While off, its collider stays disabled for the whole turn.
			collider2d.enabled = isOn;
		}

		public virtual void OnBubbleLanded(IBubble bubble)
		{
			if (bubble.col == col && bubble.row == row)
			{
				board.RemoveCell(col, row, layer);
				PoolManager.PoolObject(this);
			}
		}

	    protected override Dictionary<string, string> KeyAndPropertyNameMapping()
	    {
		    Dictionary<string, string> propertyDictionary = base.KeyAndPropertyNameMapping();
		    propertyDictionary.Add("isOn", PropertyHelper<VanishingBubble>.GetProperty(x => x.isOn).Name);
		    propertyDictionary.Add("layer", PropertyHelper<VanishingBubble>.GetProperty(x => x.layer).Name);
		    return propertyDictionary;
	    }

	    protected override void SetArt(GameObject artPrefab, Transform artPlacement)
	    {
		    // Applies the current on flag again so new art matches the bubble's state.
		    base.SetArt(artPrefab, artPlacement);
			if (bubbleArt)
			{
				Animator anim = bubbleArt.GetComponent<Animator>();
				if (anim)
				{
					anim.SetBool("IsOn", m_isOn);
				}
			}
	    }
    }
}
