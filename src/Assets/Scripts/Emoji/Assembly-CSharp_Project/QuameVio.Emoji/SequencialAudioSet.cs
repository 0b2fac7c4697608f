/*
 * Holds a serializable array of audio clips, the same type the SequencialAudio constructor takes.
 */
using System;
using UnityEngine;

namespace QuameVio
{
    [Serializable]
    public class SequencialAudioSet
    {
        public AudioClip[] set;
    }
}
