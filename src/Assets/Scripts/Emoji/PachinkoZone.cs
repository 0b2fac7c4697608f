/*
 * Marks a board zone where falling bubbles are scored: any bubble entering, staying in or leaving
 * its trigger is told not to pop instantly, is scored through PachinkoGhost.RemoveBubbleInfo with
 * this zone's points, and gets a pooled effect spawned at the zone.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
    public class PachinkoZone : MonoBehaviour, IPachinko
    {
        [SerializeField]
        private int m_zoneID;
        [SerializeField]
        private int m_points;
        [SerializeField]
        private Transform effectSpawnLocation;
        [SerializeField]
        private Transform m_pointsOffset;
        [SerializeField]
        private GameObject m_effectToSpawn;
        [SerializeField]
        private AudioClip m_bubbleFallOffBoardSfx;

        public int pachinkoID
        {
            get
            {
                return m_zoneID;
            }
        }

        public int Points
        {
            get { return m_points; }
        }

        public Transform scoreOffset
        {
            get
            {
                // Falls back to the zone's own transform when no points anchor is set.
                return (m_pointsOffset != null) ? m_pointsOffset : this.transform;
            }
        }

        /// <summary>
        /// All three trigger callbacks do the same work; repeat calls for one bubble score nothing
        /// further while its entry is marked -1, but each call still spawns the effect.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D other)
        {
            var bubbleScript = other.GetComponent<BubbleShooter.BaseBubble>();
            SendKillBubbleSignal(bubbleScript);
        }

        public void OnTriggerStay2D(Collider2D other)
        {
            var bubbleScript = other.GetComponent<BubbleShooter.BaseBubble>();
            SendKillBubbleSignal(bubbleScript);
        }

        public void OnTriggerExit2D( Collider2D other)
        {
            var bubbleScript = other.GetComponent<BubbleShooter.BaseBubble>();
            SendKillBubbleSignal(bubbleScript);
        }

        private void SendKillBubbleSignal(BubbleShooter.BaseBubble baseBubble)
        {
            if (baseBubble != null)
            {
                baseBubble.PopAfterDropConditionOverride = false; //will the bubble instantly pop or will wait for ground?
                PachinkoGhost.RemoveBubbleInfo(baseBubble.id, this);
                //Spawn Effect
                if (m_effectToSpawn != null && effectSpawnLocation != null)
                {
                    // The effect comes from the pool and is parented to the spawn point with its
                    // local transform reset.
                    GameObject go = BubbleShooter.PoolManager.GetInstance(m_effectToSpawn);
                    go.transform.ParentToAndReset(effectSpawnLocation);
                }
            }
        }
    }
}
