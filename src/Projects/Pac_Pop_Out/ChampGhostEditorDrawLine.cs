/*
 * While visible, draws a marker every SegmentSize rows of the board and rebuilds them all whenever
 * visibility, segment size or the board's size changes. Init must run after board is set: it
 * subscribes to BoardSizeChanged and draws. It removes the handler first, so calling it again does
 * not add a second handler. OnDestroy unsubscribes. LateUpdate moves this object onto the bubble
 * container every frame, so the lines, placed in local space, follow the container.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
    // Level editor overlay for championship levels: a line under the bottom row of every segment,
    // where the ghosts steal from the queue.
    public class ChampGhostEditorDrawLine : MonoBehaviour
    {
        public Board board;
        public PacPopLevelData levelData;

        [SerializeField]
        private GameObject m_linePrefab;

        private readonly List<GameObject> m_lines = new List<GameObject>();
        private bool m_isVisible;
        /// <summary>
        /// Rows per segment; zero or less draws nothing.
        /// </summary>
        private int m_segmentSize = 10;

        public bool isVisible
        {
            get { return m_isVisible; }
            set
            {
                m_isVisible = value;
                Redraw();
            }
        }

        public int SegmentSize
        {
            get { return m_segmentSize; }
            set
            {
                m_segmentSize = value;
                Redraw();
            }
        }

        public void Init()
        {
            board.BoardSizeChanged -= OnBoardSizeChanged;
            board.BoardSizeChanged += OnBoardSizeChanged;
            Redraw();
        }

        private void OnDestroy()
        {
            if (board)
            {
                board.BoardSizeChanged -= OnBoardSizeChanged;
            }
        }

        private void LateUpdate()
        {
            if (board)
            {
                transform.position = board.bubbleContainer.position;
            }
        }

        private void OnBoardSizeChanged(int colCount, int rowCount)
        {
            Redraw();
        }

        private void Redraw()
        {
            foreach (GameObject line in m_lines)
            {
                Destroy(line);
            }
            m_lines.Clear();
            // Old lines are always destroyed first, so hiding, a missing board or a size of zero
            // leaves no lines.
            if (!m_isVisible || board == null || m_segmentSize <= 0)
            {
                return;
            }
            // With segment size 10 and 25 rows, lines go under rows 9 and 19; row 29 is past the
            // board, so the loop stops.
            for (int row = m_segmentSize - 1; row < board.rowCount; row += m_segmentSize)
            {
                Vector2 left = board.GetPositionOnBoard(0, row);
                Vector2 right = board.GetPositionOnBoard(board.colCount - 1, row);
                GameObject line = Instantiate(m_linePrefab, transform);
                // Centered between the first and last column of that row, half a row spacing below
                // it.
                line.transform.localPosition = new Vector3((left.x + right.x) * 0.5f, left.y - board.verticalDistanceBetweenBubbles * 0.5f, 0f);
                m_lines.Add(line);
            }
        }
    }
}
