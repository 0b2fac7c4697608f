// Stand-in for Unity's UnityEngine.Gradient and GradientColorKey (headless engine, see DESIGN.md).
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white }, new GradientColorKey { color = Color.white } };
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
    }
}
