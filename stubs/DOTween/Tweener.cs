// Stand-in for DOTween's DG.Tweening.Tweener (tweens run by the frame loop, see DESIGN.md).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Tweener, this one has no Kill, loops, pause or OnUpdate; it ends only by
    /// completing or when its target is destroyed.
    /// </summary>
    public class Tweener
    {
        readonly UnityEngine.Object m_target;
        readonly Func<Vector3> m_getter;
        readonly Action<Vector3> m_setter;
        readonly Vector3 m_to;
        readonly float m_duration;
        Vector3 m_from;
        bool m_started;
        float m_elapsed;
        float m_delay;
        Ease m_ease = Ease.OutQuad;
        TweenCallback m_onComplete;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration)
        {
            m_target = target;
            m_getter = getter;
            m_setter = setter;
            m_to = to;
            m_duration = duration;
            TweenRunner.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            m_ease = ease;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            m_delay = delay;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            m_onComplete = action;
            return this;
        }

        // Advances by dt; true when the tween is over (completed, or its target destroyed).
        internal bool Step(float dt)
        {
            if (m_target == null)
            {
                return true;
            }
            m_elapsed += dt;
            if (m_elapsed < m_delay)
            {
                return false;
            }
            if (!m_started)
            {
                m_started = true;
                m_from = m_getter();
            }
            float t = m_duration <= 0f ? 1f : Math.Min((m_elapsed - m_delay) / m_duration, 1f);
            m_setter(m_from + (m_to - m_from) * Evaluate(m_ease, t));
            if (t < 1f)
            {
                return false;
            }
            if (m_onComplete != null)
            {
                m_onComplete();
            }
            return true;
        }

        /// <summary>
        /// Covers only OutQuad, InBack and OutBounce of DOTween's many eases, with the same curves
        /// (InBack with overshoot 1.70158).
        /// </summary>
        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InBack:
                    return t * t * (2.70158f * t - 1.70158f);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return -t * (t - 2f);
            }
        }
    }
}
