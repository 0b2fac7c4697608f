/*
 * Bubble whose floating state is set from outside through SetFloating rather than taken from the
 * base class, with its art applied on spawn.
 */
namespace QuameVio.BubbleShooter
{
    using UnityEngine;


    public class SuperPowerPellet : BaseBubble
    {
        public const int LAYER_OFFSET = 777;

        private bool m_isFloating;

        public GameObject artPrefab;

        public override bool isFloating
        {
            get
            {
                return m_isFloating;
            }
        }

        /// <summary>
        /// Stores the flag that isFloating returns.
        /// </summary>
        public void SetFloating(bool b)
        {
            m_isFloating = b;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            SetArt(artPrefab, artPlacement);
        }
    }
}
