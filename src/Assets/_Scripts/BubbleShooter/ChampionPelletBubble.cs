/*
 * A power pellet bubble. When touched before activation while still poppable, it hits each ghost
 * in neighbouring layer-3 cells with HitByPowerPellet, then schedules its own pop a tenth of a
 * second later.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class ChampModePowerPellet : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        [SerializeField]
        private GameObject artPrefab;

        /// <summary>
        /// Six reusable slots that GetNeighborIndices fills in place on each activation, so no new
        /// array is built per call.
        /// </summary>
        private GridPosition[] neighborIndices = new GridPosition[] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };

        public override void OnSpawn()
        {
            base.OnSpawn();

            SetArt(artPrefab, artPlacement);
        }

        public void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            Debug.Log("OnBubbleTouchBeforeActivation()");
            //Scheduled to pop
            if (!isPoppable)
            {
                return;
            }

            Activate();
        }

        public override void Activate()
        {
            board.GetNeighborIndices(new GridPosition(col, row), neighborIndices);

            //Affect ALL ghost neightbors 
            foreach (GridPosition index in neighborIndices)
            {
                // Only layer 3 is checked, and only bubbles that are ChampionshipModeGhost are
                // hit.
                IBubble bubble = board.GetCell(index.col, index.row, 3);
                if (bubble != null)
                {
                    ChampionshipModeGhost ghost = bubble as ChampionshipModeGhost;

                    if (ghost != null)
                    {
                        ghost.HitByPowerPellet();
                    }
                }
                
            }

            SchedulePop(0.1f, false);

            base.Activate();
        }
    }
}
