/*
 * Shows one popup at a time: it opens the head of the queue only when no popup is active or
 * closing. OpenPopup puts a popup at the front of the queue and QueuePopup at the back. ClosePopup
 * starts the outro, and the popup's OutroEndEvent then opens the next one. The manager listens to
 * each end event only while it waits on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // One popup shows at a time; the others wait in a queue until it has closed.
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
        /// Index 0 opens next. The guards keep each popup in the queue at most once, and never the
        /// active one.
        /// </summary>
        private readonly List<IPopup> m_queue = new List<IPopup>();
        /// <summary>
        /// Set from ClosePopup until that popup's OutroEndEvent; while it is set, OpenNext opens
        /// nothing.
        /// </summary>
        private IPopup m_closingPopup;

        public event Action<IPopup> PopupIntroStartEvent;
        public event Action<IPopup> PopupOutroStartEvent;
        public event Action<IPopup> PopupOutroEndEvent;

        public IPopup activePopup { get; private set; }
        public bool isTransitioningIn { get; private set; }

        public bool isTransitioningOut
        {
            get { return m_closingPopup != null; }
        }

        public bool isTransitioning
        {
            get { return isTransitioningIn || isTransitioningOut; }
        }

        public int GetQueuedPopupCount
        {
            get { return m_queue.Count; }
        }

        // Opens now when idle, else next in line.
        public void OpenPopup(IPopup popup)
        {
            // A popup that is already waiting keeps its place; OpenPopup doesn't move it to the
            // front.
            if (popup == null || popup == activePopup || m_queue.Contains(popup))
            {
                return;
            }
            // Goes ahead of every queued popup but doesn't replace one that is already open.
            m_queue.Insert(0, popup);
            OpenNext();
        }

        public void QueuePopup(IPopup popup)
        {
            if (popup == null || popup == activePopup || m_queue.Contains(popup))
            {
                return;
            }
            m_queue.Add(popup);
            OpenNext();
        }

        public void ClosePopup(IPopup popup)
        {
            // Closing a waiting popup only drops it from the queue; a popup that is neither queued
            // nor active is ignored.
            if (m_queue.Remove(popup) || popup == null || popup != activePopup)
            {
                return;
            }
            // Removes the intro handler in case the intro is still running, since it now won't
            // finish.
            popup.IntroEndEvent -= OnIntroEnded;
            activePopup = null;
            isTransitioningIn = false;
            m_closingPopup = popup;
            popup.OutroEndEvent += OnOutroEnded;
            if (PopupOutroStartEvent != null) PopupOutroStartEvent(popup);
            // The handler and m_closingPopup are set first because an AnimatorPopup on an inactive
            // object ends its outro inside this call. That opens the next popup before ClosePopup
            // returns.
            popup.isOn = false;
        }

        public void BackPressed()
        {
            // A back press during any transition is dropped, not queued.
            if (activePopup != null && !isTransitioning)
            {
                activePopup.DispatchForcedCloseEvent();
            }
        }

        public void Reset()
        {
            // Forgets every popup without closing it; each keeps whatever isOn it had.
            m_queue.Clear();
            if (activePopup != null) activePopup.IntroEndEvent -= OnIntroEnded;
            if (m_closingPopup != null) m_closingPopup.OutroEndEvent -= OnOutroEnded;
            activePopup = null;
            m_closingPopup = null;
            isTransitioningIn = false;
        }

        private void OpenNext()
        {
            if (activePopup != null || m_closingPopup != null || m_queue.Count == 0)
            {
                return;
            }
            IPopup popup = m_queue[0];
            m_queue.RemoveAt(0);
            activePopup = popup;
            isTransitioningIn = true;
            popup.IntroEndEvent += OnIntroEnded;
            if (PopupIntroStartEvent != null) PopupIntroStartEvent(popup);
            popup.isOn = true;
        }

        private void OnIntroEnded(IPopup popup)
        {
            popup.IntroEndEvent -= OnIntroEnded;
            isTransitioningIn = false;
        }

        private void OnOutroEnded(IPopup popup)
        {
            popup.OutroEndEvent -= OnOutroEnded;
            m_closingPopup = null;
            if (PopupOutroEndEvent != null) PopupOutroEndEvent(popup);
            OpenNext();
        }
    }
}
