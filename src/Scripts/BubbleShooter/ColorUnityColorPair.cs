/*
 * Serializable pairing of a bubble color mask with a Unity Color, editable in the Inspector.
 */
using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    [Serializable]
    public class ColorUnityColorPair
    {
        public BubbleColorMask m_colorMask;
        public Color m_unityColor;
    }
}
