/*
 * Base aim line that holds the current path and color mask. Each Update pushes the speed, color
 * and path to the NormalAimLine dotted line. Callers set the path with SetWorldSpacePoints and
 * empty it with Clear. Subclasses read the protected points array and override the virtual
 * members.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class AimLine : MonoBehaviour
    {
        [SerializeField]
        public float normalAimLineSpeed = 3f;
        [SerializeField]
        private ColorUnityColorPair[] m_colorPairsArray;
        /// <summary>
        /// Built on first read from m_colorPairsArray; a repeated mask throws from Dictionary.Add.
        /// </summary>
        private Dictionary<BubbleColorMask, ColorUnityColorPair> colorPairsDict
        {
            get
            {
                if (m_colorPairsDict == null)
                {
                    m_colorPairsDict = new Dictionary<BubbleColorMask, ColorUnityColorPair>();
                    foreach (ColorUnityColorPair pair in m_colorPairsArray)
                        m_colorPairsDict.Add(pair.m_colorMask, pair);
                }

                return m_colorPairsDict;
            }
        }

        private Dictionary<BubbleColorMask, ColorUnityColorPair> m_colorPairsDict;

        public NormalAimLine normalAimLine;

        public virtual bool isNormal { get { return m_isNormal; } set { m_isNormal = value; } }
        private bool m_isNormal;

        protected Vector3[] points;

        protected BubbleColorMask currentBubbleColorMask;

        public virtual void SetColorMask(BubbleColorMask targetColor)
        {
            currentBubbleColorMask = targetColor;
        }

        protected virtual void Awake()
        {
            points = new Vector3[0];
        }

        protected virtual void Update()
        {
            // Nothing is pushed to the dotted line while no main camera exists.
            if (!Camera.main)
                return;

            normalAimLine.circleSpeed = normalAimLineSpeed;

            // Throws KeyNotFoundException when the current mask has no pair in m_colorPairsArray.
            ColorUnityColorPair pair = colorPairsDict[currentBubbleColorMask];
            normalAimLine.color = pair.m_unityColor;
            normalAimLine.points = points;
        }

        public virtual void SetWorldSpacePoints(Vector2[] points)
        {
            List<Vector3> worldPoints = new List<Vector3>();
            foreach (Vector2 point in points)
            {
                // The implicit Vector2-to-Vector3 conversion sets z to 0.
                Vector3 worldPoint = point;
                worldPoints.Add(worldPoint);
            }

            this.points = worldPoints.ToArray();
        }

        public virtual void Clear()
        {
            points = new Vector3[0];
        }
    }
}
