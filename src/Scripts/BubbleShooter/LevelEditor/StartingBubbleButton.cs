/*
 * A clickable picker for one starting bubble color. Left click steps forward and right click steps
 * backward through the colors that are keys of the icons dictionary, wrapping at both ends.
 * Setting activeColorMask to a new value raises ColorChangedEvent, swaps the visible icon, updates
 * the label and moves activeIndex to that color's position. Awake must run before any click,
 * because it builds the color list and selects blue.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class StartingBubbleButton : BaseBehavior, IPointerClickHandler
    {
        public event Action<BubbleColorMask> ColorChangedEvent;

        private BubbleColorMask m_activeColorMask;
        public BubbleColorMask activeColorMask 
        { 
            get
            {
                return m_activeColorMask;
            }
            set
            {
                BubbleColorMask prevActiveColorMask = m_activeColorMask;
                m_activeColorMask = value;

                // Every side effect below runs only when the color actually changes; assigning the
                // current color does nothing.
                if (prevActiveColorMask != m_activeColorMask)
                {
                    if (ColorChangedEvent != null)
                    {
                        ColorChangedEvent(m_activeColorMask);
                    }

                    if (activeIcon != null)
                    {
                        activeIcon.SetActive(false);
                    }

                    // The new color must be a key of icons, or the dictionary indexer throws
                    // KeyNotFoundException.
                    activeIcon = icons[activeColorMask];
                    activeIcon.SetActive(true);

                    // none is labelled "RANDOM"; any other color shows its enum name in upper
                    // case, e.g. blue becomes "BLUE".
                    colorName.text = m_activeColorMask == BubbleColorMask.none ? "RANDOM" :  m_activeColorMask.ToString().ToUpper();

                    // The search keeps activeIndex in step when the color is set from outside, so
                    // the next click steps from the shown color. Keys are unique, so at most one
                    // entry matches.
                    int index = 0;
                    foreach (BubbleColorMask color in colors)
                    {
                        if (color == m_activeColorMask)
                        {
                            activeIndex = index;
                        }
                    
                        ++index;
                    }
                }
            }
        }

        public Dictionary<BubbleColorMask, GameObject> icons;

        public Text colorName;

        private GameObject activeIcon;

        List<BubbleColorMask> colors;
        int activeIndex;

        protected override void Awake()
        {
            base.Awake();

            //INIT COLORS
            colors = new List<BubbleColorMask>();

            // The colors list follows the dictionary's enumeration order, and that order sets the
            // sequence clicks cycle through.
            foreach (BubbleColorMask value in icons.Keys)
            {
                colors.Add(value);
            }

            // This assigns through the property rather than the field, so the icon, label and
            // index are initialised. It also means icons must contain blue.
            activeColorMask = BubbleColorMask.blue;
        }

        void OnLeftClick(PointerEventData eventData)
        {
            // Wraps forward: with 4 colors and activeIndex 3, a left click goes to index 0.
            ++activeIndex;
            if (activeIndex >= colors.Count)
            {
                activeIndex = 0;
            }
            activeColorMask = colors[activeIndex];
        }

        void OnRightClick(PointerEventData eventData)
        {
            // Wraps backward: with 4 colors and activeIndex 0, a right click goes to index 3.
            --activeIndex;
            if (activeIndex < 0)
            {
                activeIndex = colors.Count - 1;
            }
            activeColorMask = colors[activeIndex];
        }

        /// <summary>
        /// Implements the IPointerClickHandler interface for detecting left and right clicks.
        /// </summary>
        /// <param name="eventData"></param>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnLeftClick(eventData);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClick(eventData);
            }
        }
    }
}
