/*
 * Sorts the board's bubbles that implement IHandleOnOffScreen into on-screen and off-screen sets
 * by world y, calling HandleOnScreenExit or HandleOnScreenEnter when a bubble crosses an edge. The
 * board's add and remove events keep the sets in step: new bubbles start in the on-screen set, and
 * removed ones leave both. Checks run in LateUpdate only after some code sets the static moving
 * flag, and each setting of the flag buys a single pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class BoardOnScreenDetector : MonoBehaviour
    {
        public Board board;

        private HashSet<IHandleOnOffScreen> bubblesOnScreen
        {
            get
            {
                if (m_bubblesOnScreen == null)
                    m_bubblesOnScreen = new HashSet<IHandleOnOffScreen>();

                return m_bubblesOnScreen;
            }
        }

        private HashSet<IHandleOnOffScreen> bubblesOffScreen
        {
            get
            {
                if (m_bubblesOffScreen == null)
                    m_bubblesOffScreen = new HashSet<IHandleOnOffScreen>();

                return m_bubblesOffScreen;
            }
        }

        HashSet<IHandleOnOffScreen> m_bubblesOnScreen;
        HashSet<IHandleOnOffScreen> m_bubblesOffScreen;

        private float? m_topOfScreen;
        private float? m_bottomOfScreen;

        /// <summary>
        /// Static, so a single flag is shared by every detector; LateUpdate clears it after a pass.
        /// </summary>
        public static bool moving = true;

        void Awake()
        {
            board.BubbleAddedEvent += OnBubbleAdded;
            board.BubbleRemovedEvent += OnBubbleRemoved;
        }

        void OnBubbleRemoved(IBubble bubble)
        {
            IHandleOnOffScreen handler = bubble as IHandleOnOffScreen;

            if (handler == null)
                return;

            // A removed bubble that was off screen gets HandleOnScreenEnter first, so it leaves in
            // its on-screen state.
            if (bubblesOffScreen.Contains(handler))
            {
                handler.HandleOnScreenEnter();
                bubblesOffScreen.Remove(handler);
            }

            if (bubblesOnScreen.Contains(handler))
                bubblesOnScreen.Remove(handler);
        }

        void OnBubbleAdded(IBubble bubble)
        {
            IHandleOnOffScreen handler = bubble as IHandleOnOffScreen;

            if (handler == null)
                return;

            // Added bubbles count as on screen until the next pass checks them.
            bubblesOnScreen.Add(handler);
        }

        void OnDestroy()
        {
            board.BubbleAddedEvent -= OnBubbleAdded;
            board.BubbleRemovedEvent -= OnBubbleRemoved;
        }

        void LateUpdate()
        {
            if (moving)
            {
                moving = false;
                // Moves are collected first and applied after both loops, because changing a
                // HashSet while enumerating it throws.
                List<IHandleOnOffScreen> bubblesToMoveOffScreen = new List<IHandleOnOffScreen>();
                foreach (IHandleOnOffScreen handler in bubblesOnScreen)
                {
                    if (!IsOnScreen(handler))
                    {
                        handler.HandleOnScreenExit();
                        bubblesToMoveOffScreen.Add(handler);
                    }
                }

                List<IHandleOnOffScreen> bubblesToMoveOnScreen = new List<IHandleOnOffScreen>();
                foreach (IHandleOnOffScreen handler in bubblesOffScreen)
                {
                    if (IsOnScreen(handler))
                    {
                        handler.HandleOnScreenEnter();
                        bubblesToMoveOnScreen.Add(handler);
                    }
                }

                // A bubble changes sets at most once per pass.
                foreach (IHandleOnOffScreen handler in bubblesToMoveOffScreen)
                {
                    bubblesOffScreen.Add(handler);
                    bubblesOnScreen.Remove(handler);
                }
                foreach (IHandleOnOffScreen handler in bubblesToMoveOnScreen)
                {
                    bubblesOnScreen.Add(handler);
                    bubblesOffScreen.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Computed from the main camera on first read and then cached, so later camera moves do
        /// not change it.
        /// </summary>
        private float topOfScreen
        {
            get
            {
                if (m_topOfScreen == null)
                {
                    m_topOfScreen = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height).y;
                }

                return m_topOfScreen.Value;
            }
        }

        private float bottomOfScreen
        {
            get
            {
                if (m_bottomOfScreen == null)
                {
                    m_bottomOfScreen = Camera.main.ScreenToWorldPoint(Vector3.zero * (float)Screen.height).y;
                }

                return m_bottomOfScreen.Value;
            }
        }

        private bool IsOnScreen(IHandleOnOffScreen handler)
        {
            IBubble bubble = handler as IBubble;
            // The bounds are strict, so a bubble exactly on the top or bottom edge counts as off
            // screen. Handlers are cast back to IBubble to read their position.
            return bubble.gameObject.transform.position.y < topOfScreen && bubble.gameObject.transform.position.y > bottomOfScreen;
        }
    }
}
