/*
 * Serializable pairing of a bubble colour mask with a GameObject.
 */
using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    [Serializable]
    public class ColorGameObjectPair
    {
        public BubbleColorMask color;
        public GameObject gameObject;
    }
}
