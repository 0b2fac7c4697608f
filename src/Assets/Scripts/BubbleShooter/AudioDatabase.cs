/*
 * Looks up an audio clip by string key in a serialized dictionary, returning null when the key is
 * absent.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class AudioDatabase : BaseScriptableObject
    {
        [SerializeField]
        private Dictionary<string, AudioClip> m_keyedAudioDictionary;

        public AudioClip GetAudioClip(string audioKey)
        {
            if (m_keyedAudioDictionary.ContainsKey(audioKey))
            {
                return m_keyedAudioDictionary[audioKey];
            }
            return null;
        }
    }
}
