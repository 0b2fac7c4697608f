/*
 * A Board whose three ghost houses and ceiling line art are scene objects assigned in the
 * inspector. Each of them is shown or hidden through a bool property that reads activeSelf and
 * calls SetActive on its object. The ghost kill line's Animator is handed out as it is for callers
 * to drive.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
    // The board with the Pac-Man art: ghost houses, ceiling line and the ghost kill line.
    public class PacBoard : Board
    {
        [SerializeField]
        private GameObject m_ghostHouse;
        [SerializeField]
        private GameObject m_ghostHouse2;
        [SerializeField]
        private GameObject m_ghostHouse3;
        [SerializeField]
        private GameObject m_ceilingLineArt;
        [SerializeField]
        private Animator m_ghostKillLineAnimator;

        public Animator GhostKillLineAnimator
        {
            get { return m_ghostKillLineAnimator; }
        }

        /// <summary>
        /// Reads activeSelf rather than activeInHierarchy, so this returns true even while a parent
        /// object is inactive.
        /// </summary>
        public bool GhostHouseVisible
        {
            get { return m_ghostHouse.activeSelf; }
            set { m_ghostHouse.SetActive(value); }
        }

        public bool GhostHouseVisible2
        {
            get { return m_ghostHouse2.activeSelf; }
            set { m_ghostHouse2.SetActive(value); }
        }

        public bool GhostHouseVisible3
        {
            get { return m_ghostHouse3.activeSelf; }
            set { m_ghostHouse3.SetActive(value); }
        }

        public bool CeilingLineArtVisible
        {
            get { return m_ceilingLineArt.activeSelf; }
            set { m_ceilingLineArt.SetActive(value); }
        }
    }
}
