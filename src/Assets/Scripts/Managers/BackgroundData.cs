/*
 * One background's sprite, music clip and frenzy clip, filled in by BackgroundManager.
 */
using System;
using UnityEngine;

namespace QuameVio.Emoji
{
    [Serializable]
    public class BackgroundData
    {
        public Sprite image;
        public AudioClip music;
        public AudioClip frenzy;
    }
}
