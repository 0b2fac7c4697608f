/*
 * Maps bubble color masks to line gradients for the LineRenderer this component sits beside;
 * AimLineLinear.SetColorMask reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using QuameVio.BubbleShooter;

public class LineRenderGradientMatcher : MonoBehaviour
{
    [SerializeField]
    ColorUnityGradientPair[] m_gradients;

    private Dictionary<BubbleColorMask, ColorUnityGradientPair> m_gradientPairsDict;
    /// <summary>
    /// Built on first read from m_gradients. A repeated mask throws from Dictionary.Add, and later
    /// edits to m_gradients are not picked up.
    /// </summary>
    public Dictionary<BubbleColorMask, ColorUnityGradientPair> gradientPairsDict
    {
        get
        {
            if (m_gradientPairsDict == null)
            {
                m_gradientPairsDict = new Dictionary<BubbleColorMask, ColorUnityGradientPair>();
                foreach (ColorUnityGradientPair pair in m_gradients)
                    m_gradientPairsDict.Add(pair.m_colorMask, pair);
            }

            return m_gradientPairsDict;
        }
    }


    [System.Serializable]
    public class ColorUnityGradientPair
    {
        [BitMask(typeof(BubbleColorMask))]
        public BubbleColorMask m_colorMask;
        public Gradient m_unityGradient;
    }
}
