/*
 * Extends AudioManager with an audio database set in the inspector; PacInstance returns the shared
 * instance as this type, or null when it is another kind of AudioManager.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
    public class PacAudioManager : AudioManager
    {
        [SerializeField]
        private AudioDatabase m_audioDB;

        public static PacAudioManager PacInstance
        {
            get { return instance as PacAudioManager; }
        }

        public AudioDatabase AudioDB
        {
            get { return m_audioDB; }
        }
    }
}
