/*
 * Play only sets a trigger and a flag, and Update consumes the flag once, so several Play calls
 * within one frame raise StartEvent only once.
 */
using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // Sets the animator's trigger and reports the start on the next frame, once listeners are attached.
    public class AnimatorOneShotAnimation : MonoBehaviour, IOneShotAnimation
    {
        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private string m_trigger = "Play";

        private bool m_started;

        public event Action<IOneShotAnimation> StartEvent;

        public void Play()
        {
            if (m_animator != null)
            {
                m_animator.SetTrigger(m_trigger);
            }
            // Set even without an animator, so StartEvent still fires.
            m_started = true;
        }

        private void Update()
        {
            if (m_started)
            {
                // Cleared before raising, so a handler that calls Play schedules a fresh start for
                // the next frame.
                m_started = false;
                if (StartEvent != null)
                {
                    StartEvent(this);
                }
            }
        }
    }
}
