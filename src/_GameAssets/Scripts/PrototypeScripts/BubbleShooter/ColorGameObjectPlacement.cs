/*
 * Serializable pairing of a bubble color mask with a GameObject, set in the Inspector.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Basics
{
    [Serializable]
    public class ColorGameObjectPlacement
    {
        public BubbleColorMask color;
        public GameObject gameObject;
    }
}
