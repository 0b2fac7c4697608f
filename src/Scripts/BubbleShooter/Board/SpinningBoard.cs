/*
 * Makes the board wrap horizontally: positions and point lookups apply a spin offset and then take
 * x modulo the board width, and neighbour columns wrap modulo colCount. Every row may use every
 * column. Setting spinOffsetX to a new value repositions all bubbles, and once Init has run,
 * holding A or D shifts the offset by 3 units per second.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A Board that wraps around horizontally and also auto-spins.
    /// </summary>
    public class SpinningBoard : Board
    {
        private float m_spinOffsetX = 0f;
        public float spinOffsetX
        {
            get
            {
                return m_spinOffsetX;
            }
            set
            {
                float oldOffset = m_spinOffsetX;
                m_spinOffsetX = value;
                // Repositioning runs only when the value really changes.
                if (oldOffset != m_spinOffsetX)
                {
                    RepositionBubbles();
                }
            }
        }
        /// <summary>
        /// Wrap width, set on first use to the right edge of the last even-row cell, r * 2 *
        /// colCount; 11 columns with r = 0.5 give 11. It is kept for the object's lifetime.
        /// </summary>
        float? cachedMaxX;

        bool inited = false;

        public override void Init()
        {
            base.Init();
            inited = true;
        }

        public override bool IsValidGridPosition(int col, int row)
        {
            if (col < 0 || row < 0 || col >= colCount)
            {
                return false;
            }

            // Wrap around allows alternate rows to be full.
            return true;
        }

        public override Vector2 GetPositionOnBoard(int col, int row)
        {
            if(!cachedMaxX.HasValue || cachedMaxX.HasValue)
            {
                cachedMaxX = cachedMaxX ?? (base.GetPositionOnBoard(colCount - 1, 0).x + cellRadius);
            }

            Vector2 position = base.GetPositionOnBoard(col, row);
            // C# % keeps the sign of the dividend, so a negative remainder gets one width added.
            // With width 11, x = -0.5 becomes 10.5, and x = 10.5 with offset 1 becomes 0.5.
            position.x = (position.x + spinOffsetX) % cachedMaxX.Value;
            if (position.x < 0)
            {
                position.x += cachedMaxX.Value;
            }
            return position;
        }

        public override GridPosition GetIndexFromLocalPoint(Vector2 localPosition)
        {
            if (!cachedMaxX.HasValue || cachedMaxX.HasValue)
            {
                cachedMaxX = cachedMaxX ?? (base.GetPositionOnBoard(colCount - 1, 0).x + cellRadius);
            }

            // Undoes the spin and wraps the point before the base lookup runs on unspun
            // coordinates.
            localPosition.x = (localPosition.x - spinOffsetX) % cachedMaxX.Value;
            if (localPosition.x < 0)
            {
                localPosition.x += cachedMaxX.Value;
            }

            return base.GetIndexFromLocalPoint(localPosition);
        }

        public override void GetNeighborIndices(int col, int row, GridPosition[] output)
        {
            base.GetNeighborIndices(col, row, output);
            // GridPosition is a class, so changing the loop variable's col updates the caller's
            // array; col -1 on 11 columns becomes 10.
            foreach(var gridPosition in output)
            {
                gridPosition.col = gridPosition.col % colCount;
                if (gridPosition.col < 0)
                {
                    gridPosition.col += colCount;
                }
            }
        }

        void Update()
        {
            // Input is ignored until Init has run.
            if (!inited)
            {
                return;
            }
            if (Input.GetKey(KeyCode.A))
            {
                spinOffsetX = spinOffsetX - Time.deltaTime * 3;
            }
            if (Input.GetKey(KeyCode.D))
            {
                spinOffsetX = spinOffsetX + Time.deltaTime * 3;
            }
        }
    }
}
