/*
 * Stores a hex position as axial q and r, so adding two positions and measuring distance are plain
 * integer math. The constructor and col convert to and from the board's column and row. The
 * direction constants are axial offsets, and neighbours come from adding them to a position.
 */
using System;

namespace QuameVio.BubbleShooter
{
    // Axial hex coordinates (q along the row, r = row). Odd rows sit half a cell to the right of even rows,
    // as Board.GetPositionOnBoard lays them out, so col = q + (r - (r & 1)) / 2.
    public struct VectorHex
    {
        /// <summary>
        /// Worked example: from col 2, row 0 (q 2), DownLeft gives col 1 and DownRight gives col 2.
        /// From col 2, row 1 (q 2), they give cols 2 and 3, matching the right shift of odd rows.
        /// </summary>
        public static readonly VectorHex Left = Axial(-1, 0);
        public static readonly VectorHex Right = Axial(1, 0);
        public static readonly VectorHex UpLeft = Axial(0, -1);
        public static readonly VectorHex UpRight = Axial(1, -1);
        public static readonly VectorHex DownLeft = Axial(-1, 1);
        public static readonly VectorHex DownRight = Axial(0, 1);

        static readonly VectorHex[] s_directions = { UpLeft, UpRight, Right, DownRight, DownLeft, Left };

        int m_q;
        int m_r;

        public VectorHex(int col, int row)
        {
            m_r = row;
            // row - (row & 1) is always even, so the division is exact even for negative rows.
            // Example: col 3, row 3 gives q = 3 - 2/2 = 2, and col reads back 2 + 1 = 3.
            m_q = col - (row - (row & 1)) / 2;
        }

        public int col { get { return m_q + (m_r - (m_r & 1)) / 2; } }

        public int row { get { return m_r; } }

        public static VectorHex FromColumnRowCoordinates(int col, int row)
        {
            return new VectorHex(col, row);
        }

        public int Distance(VectorHex other)
        {
            int dq = m_q - other.m_q;
            int dr = m_r - other.m_r;
            // Half the sum of |dq|, |dr| and |dq + dr|. Example: from q 0, r 0 to q 2, r -1 gives
            // (2 + 1 + 1) / 2 = 2 steps.
            return (Math.Abs(dq) + Math.Abs(dr) + Math.Abs(dq + dr)) / 2;
        }

        // Same order as Board.GetNeighborIndices: up-left, up-right, right, down-right, down-left, left.
        public void GetNeighborsNonAlloc(VectorHex[] output)
        {
            // output must hold at least six entries; they are written in s_directions order.
            for (int i = 0; i < s_directions.Length; i++)
            {
                output[i] = this + s_directions[i];
            }
        }

        public static void GetNeighborsNonAlloc(VectorHex position, VectorHex[] output)
        {
            position.GetNeighborsNonAlloc(output);
        }

        public static VectorHex operator +(VectorHex a, VectorHex b)
        {
            return Axial(a.m_q + b.m_q, a.m_r + b.m_r);
        }

        public static bool operator ==(VectorHex a, VectorHex b)
        {
            return a.m_q == b.m_q && a.m_r == b.m_r;
        }

        public static bool operator !=(VectorHex a, VectorHex b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Sets q and r directly, skipping the column conversion that the public constructor does.
        /// </summary>
        static VectorHex Axial(int q, int r)
        {
            VectorHex result = new VectorHex();
            result.m_q = q;
            result.m_r = r;
            return result;
        }
    }
}
