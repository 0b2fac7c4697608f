/*
 * Setting score also rewrites the text mesh. Play moves the object straight up by m_rise over
 * m_duration seconds in a coroutine, then raises AnimationEndEvent with itself. OnDespawn clears
 * every subscriber, so a pooled instance that is used again does not call old handlers.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // Points earned, shown where they were earned: the text rises for a moment, then the spawner pools it.
    public class ScoreTextEffect : MonoBehaviour, IScoreTextEffect, IPoolable
    {
        [SerializeField]
        private TextMesh m_text;
        [SerializeField]
        private float m_duration = 1f;
        [SerializeField]
        private float m_rise = 1f;

        private int m_score;

        public event Action<IScoreTextEffect> AnimationEndEvent;

        public GameObject prefab { get; set; }

        public int score
        {
            get { return m_score; }
            set
            {
                m_score = value;
                m_text.text = value.ToString();
            }
        }

        public void Play()
        {
            StartCoroutine(Rise());
        }

        private IEnumerator Rise()
        {
            Vector3 start = transform.localPosition;
            // With a duration of zero or less the loop never runs and the event fires inside Play;
            // with rise 1 and duration 1 the text is 0.5 up after half a second.
            for (float timer = 0f; timer < m_duration; timer += Time.deltaTime)
            {
                transform.localPosition = start + Vector3.up * (m_rise * timer / m_duration);
                yield return null;
            }
            if (AnimationEndEvent != null)
            {
                AnimationEndEvent(this);
            }
        }

        public void OnSpawn()
        {
        }

        public void OnDespawn()
        {
            AnimationEndEvent = null;
        }
    }
}
