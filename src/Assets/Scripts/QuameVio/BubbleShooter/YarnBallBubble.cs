/*
 * A touch before activation sets the ball off only while it is poppable; Activate then walks from
 * the ball's cell one hex step at a time in its direction. Every bubble on each cell it crosses
 * gets a pop scheduled, each cell later than the one before. The ball's own pop is then scheduled
 * before base.Activate runs. The direction is read and written through the "direction" key of the
 * property mapping.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // A ball of yarn: when a bubble lands next to it, it rolls off in its direction and pops the line of bubbles it crosses.
    public class YarnBallBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
    {
        [SerializeField]
        private float m_intervalDelay = 0.1f;

        /// <summary>
        /// Makes the roll run once per spawn: repeat touches or activations return early, and
        /// OnSpawn clears it so a reused bubble can roll again.
        /// </summary>
        private bool m_hasRolled;

        public HexDirection direction { get; set; }

        public override void OnSpawn()
        {
            m_hasRolled = false;
            base.OnSpawn();
        }

        public void OnBubbleTouchBeforeActivation(IBubble bubble)
        {
            if (isPoppable)
            {
                Activate();
            }
        }

        public override void Activate()
        {
            if (m_hasRolled)
            {
                return;
            }
            m_hasRolled = true;

            VectorHex step = Step(direction);
            VectorHex position = Position + step;
            // The first cell crossed pops after m_intervalDelay and each further cell one interval
            // later: with 0.1 s, the third cell pops at 0.3 s.
            float delay = m_intervalDelay;
            // The walk stops at the first position that is off the grid or at row rowCount or
            // beyond.
            while (board.IsValidGridPosition(position) && position.row < board.rowCount)
            {
                foreach (IBubble cell in board.GetCells(position.col, position.row))
                {
                    cell.SchedulePop(delay);
                }
                position += step;
                delay += m_intervalDelay;
            }
            SchedulePop(0f);
            base.Activate();
        }

        protected override Dictionary<string, string> KeyAndPropertyNameMapping()
        {
            Dictionary<string, string> mapping = base.KeyAndPropertyNameMapping();
            // Dictionary.Add throws if the base mapping already holds a "direction" key.
            mapping.Add("direction", PropertyHelper<YarnBallBubble>.GetProperty(x => x.direction).Name);
            return mapping;
        }

        private static VectorHex Step(HexDirection direction)
        {
            switch (direction)
            {
                case HexDirection.topLeft: return VectorHex.UpLeft;
                case HexDirection.topRight: return VectorHex.UpRight;
                case HexDirection.right: return VectorHex.Right;
                case HexDirection.bottomRight: return VectorHex.DownRight;
                case HexDirection.bottomLeft: return VectorHex.DownLeft;
                // Any direction that no case matches steps left.
                default: return VectorHex.Left;
            }
        }
    }
}
