/*
 * Setting isOn shows or hides the popup: it cancels any running transition and sets the Animator
 * bool. The start events then fire at once, and the end events fire after the wait in a coroutine.
 * Each virtual On hook runs just before its event, so subclasses react ahead of listeners such as
 * PopupManager. The end of an outro deactivates the object, and Start deactivates a popup that was
 * never turned on.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // Shows and hides through its Animator's "isOn" bool; the intro and outro each last transitionTime (unscaled).
    public class AnimatorPopup : MonoBehaviour, IPopup
    {
        [SerializeField]
        private float m_transitionTime = 0.3f;

        private Animator m_animator;
        private bool m_isOn;
        private Coroutine m_transition;

        public event Action<IPopup> IntroStartEvent;
        public event Action<IPopup> IntroEndEvent;
        public event Action<IPopup> OutroStartEvent;
        public event Action<IPopup> OutroEndEvent;

        /// <summary>
        /// The Animator is looked up lazily, so a popup with no Animator still shows and hides,
        /// only without setting the bool.
        /// </summary>
        public Animator animator
        {
            get
            {
                if (m_animator == null)
                {
                    m_animator = GetComponent<Animator>();
                }
                return m_animator;
            }
        }

        /// <summary>
        /// Each flag is true only between BeginTransition and EndTransition of its own direction.
        /// </summary>
        public bool isTransitioningIn { get; private set; }
        public bool isTransitioningOut { get; private set; }

        public bool isOn
        {
            get
            {
                return m_isOn;
            }
            set
            {
                // Setting the current value again returns early, so no transition restarts and no
                // events fire twice.
                if (m_isOn == value)
                {
                    return;
                }
                m_isOn = value;
                if (m_transition != null)
                {
                    // Stopping the running coroutine drops its end events, so an intro cut short
                    // by a close never raises IntroEndEvent.
                    StopCoroutine(m_transition);
                    m_transition = null;
                }
                if (value)
                {
                    // The object is activated before the check below, so an opening popup whose
                    // parents are active always runs its intro as a coroutine.
                    gameObject.SetActive(true);
                    transform.localScale = Vector3.one;
                }
                if (animator != null)
                {
                    animator.SetBool("isOn", value);
                }
                if (gameObject.activeInHierarchy)
                {
                    m_transition = StartCoroutine(Transition(value));
                }
                else
                {
                    // An inactive object can't run coroutines, so the start and end events fire
                    // back to back with no wait.
                    BeginTransition(value);
                    EndTransition(value);
                }
            }
        }

        // Popups that nobody opened stay hidden.
        protected virtual void Start()
        {
            if (!m_isOn)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void DispatchForcedCloseEvent()
        {
        }

        protected virtual void OnIntroStart()
        {
        }

        protected virtual void OnIntroEnd()
        {
        }

        protected virtual void OnOutroStart()
        {
        }

        protected virtual void OnOutroEnd()
        {
        }

        private IEnumerator Transition(bool on)
        {
            BeginTransition(on);
            yield return new WaitForSecondsRealtime(m_transitionTime);
            // Cleared before EndTransition, so a handler that sets isOn there doesn't stop this
            // coroutine while it is finishing.
            m_transition = null;
            EndTransition(on);
        }

        private void BeginTransition(bool on)
        {
            isTransitioningIn = on;
            isTransitioningOut = !on;
            if (on)
            {
                OnIntroStart();
                if (IntroStartEvent != null) IntroStartEvent(this);
            }
            else
            {
                OnOutroStart();
                if (OutroStartEvent != null) OutroStartEvent(this);
            }
        }

        private void EndTransition(bool on)
        {
            isTransitioningIn = false;
            isTransitioningOut = false;
            if (on)
            {
                OnIntroEnd();
                if (IntroEndEvent != null) IntroEndEvent(this);
            }
            else
            {
                OnOutroEnd();
                if (OutroEndEvent != null) OutroEndEvent(this);
                // An OutroEndEvent handler may have set isOn to true again; in that case the
                // object stays active.
                if (!m_isOn)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
