using UnityEngine;

namespace QuameVio
{
    // Plays the clips of a set one after another, one per Play(), staying on the last clip.
    public class SequencialAudio
    {
        private AudioClip[] m_clips;
        private int m_next;

        public SequencialAudio(AudioClip[] clips)
        {
            m_clips = clips;
        }

        public void Play()
        {
            if (m_clips == null || m_clips.Length == 0)
            {
                return;
            }
            AudioClip clip = m_clips[Mathf.Min(m_next, m_clips.Length - 1)];
            m_next++;
            if (clip != null)
            {
                AudioManager.instance.PlaySoundEffect(clip);
            }
        }
    }
}
