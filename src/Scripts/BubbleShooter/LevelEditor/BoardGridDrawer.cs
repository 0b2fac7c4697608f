/*
 * Places a marker prefab over every valid board grid position, plus an emoji chunk marker chosen
 * from a repeating layout, and keeps them all in one list so they can be destroyed together. Init
 * subscribes to board size changes and turns visibility on; each redraw clears and rebuilds every
 * marker, and hiding clears them. Markers are parented to this object, which follows the board's
 * bubble container each frame so they stay aligned with it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
    /// <summary>
    /// A simple class to draw circles on the board at key positions
    /// this is only shown in the editor at design time
    /// </summary>
    public class BoardGridDrawer : MonoBehaviour
    {
        #region Public Variables
        public Board board;
        public GameObject circle1Prefab;
        public GameObject circle2Prefab;
        #endregion Public Variables

        #region Private Variables
        /// <summary>
        /// Holds every marker created, grid circles and emoji markers alike, so Clear can destroy
        /// them; it is null until Init, so Init must come before Redraw, Clear or setting
        /// isVisible.
        /// </summary>
        List<GameObject> circles;

        /// <summary>
        /// Number of rows after which the emoji layouts repeat; rows are matched modulo this, so
        /// with 8, row 10 matches layout row 2.
        /// </summary>
        [SerializeField]
        private int m_gridLayoutModSize = 8;

        /// <summary>
        /// emoji chunk markers
        /// </summary>
        [SerializeField]
        private GameObject[] m_emojiChunkMarkers;

        /// <summary>
        /// emoji chunk layouts
        /// </summary>
        [SerializeField]
        private EmojiBoardGridLayout[] m_emojiChunkLayout;
        #endregion Private Variables

        #region Public Properties
        /// <summary>
        /// Is visible
        /// </summary>
        private bool m_isVisible = false;

        /// <summary>
        /// property for isVisible
        /// </summary>
        /// <value></value>
        public bool isVisible
        {
            get
            {
                return m_isVisible;
            }
            // Acts only on a change: false to true rebuilds the markers, true to false destroys
            // them, and setting the same value does nothing.
            set
            {
                bool originalValue = m_isVisible;
                m_isVisible = value;
                if (originalValue != m_isVisible)
                {
                    if (m_isVisible)
                    {
                        Redraw();
                    }
                    else
                    {
                        Clear();
                    }
                }
            }
        }
        #endregion Public Variables

        #region Methods
        /// <summary>
        /// Part of Unity's lifecycle; deactivates delegates
        /// </summary>
        private void OnDestroy()
        {
            if (board)
            {
                board.BoardSizeChanged -= OnBoardSizeChanged;
            }
        }

        /// <summary>
        /// Initializes components
        /// </summary>
        public void Init()
        {
            board.BoardSizeChanged += OnBoardSizeChanged;
            // The list is created before isVisible is set, because the setter can call Redraw,
            // which clears the list first.
            circles = new List<GameObject>();
            isVisible = true;
            // Also covers the case where isVisible was already true and the setter skipped its
            // redraw.
            Redraw();
        }

        /// <summary>
        /// Part of Unity's lifecycle; updates positions to correspond with the board for each frame
        /// </summary>
        private void LateUpdate()
        {
            // LateUpdate runs after every Update, so this picks up any move the container made
            // this frame and carries the child markers with it.
            transform.position = board.bubbleContainer.transform.position;
        }

        /// <summary>
        /// Redraws the circles on the board
        /// </summary>
        public void Redraw()
        {
            if (!isVisible)
            {
                return;
            }
            Clear();
            for (int col = 0; col < board.colCount; col++)
            {
                for (int row = 0; row < board.rowCount; row++)
                {
                    if (board.IsValidGridPosition(col, row))
                    {
                        GameObject go;
                        if (row % 2 == 0)
                        {
                            go = GameObject.Instantiate(circle1Prefab) as GameObject;
                        }
                        else
                        {
                            go = GameObject.Instantiate(circle2Prefab) as GameObject;
                        }
                        Vector2 v = board.GetPositionOnBoard(col, row);
                        go.transform.parent = transform;
                        // The board-local offset is added to the container's position; an offset
                        // of (0.5, 1) with the container at (0, 3) puts the marker at (0.5, 4).
                        go.transform.position = v + (Vector2)board.bubbleContainer.transform.position;
                        circles.Add(go);

                        AddEmojiCircle(col, row);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the emoji circle.
        /// </summary>
        /// <param name="col">Col.</param>
        /// <param name="row">Row.</param>
        private void AddEmojiCircle(int col, int row)
        {
            // The arrays must be the same non-empty length, since a match index found in the
            // layouts picks a marker; otherwise an error is logged for each valid cell.
            if (m_emojiChunkMarkers.Length == m_emojiChunkLayout.Length && m_emojiChunkMarkers.Length > 0 && m_emojiChunkLayout.Length > 0)
            {
                int foundIndex = -1;
                for (int i = 0; i < m_emojiChunkLayout.Length; i++)
                {
                    if (m_emojiChunkLayout[i].positions.Length > 0)
                    {
                        for (int i2 = 0; i2 < m_emojiChunkLayout[i].positions.Length; i2++)
                        {
                            // Columns match directly while rows wrap by m_gridLayoutModSize, so
                            // with 8 both row 1 and row 9 match a layout entry at row 1.
                            if (m_emojiChunkLayout[i].positions[i2].col == col && m_emojiChunkLayout[i].positions[i2].row == (row % m_gridLayoutModSize))
                            {
                                foundIndex = i;
                                // Pushes the inner index past the end to stop scanning; the outer
                                // loop does the same below, so the first layout listing the
                                // position wins.
                                i2 = m_emojiChunkLayout[i].positions.Length + 1;
                            }
                        }
                    }
                    else
                    {
                        // Logged for each empty layout on every cell checked, so one empty layout
                        // is reported once per cell on each redraw.
                        Debug.LogWarning("layout array does not have valid data - index = " + i);
                    }

                    if (foundIndex >= 0)
                    {
                        i = m_emojiChunkLayout.Length + 1;
                    }
                }

                if (foundIndex >= 0)
                {
                    GameObject go;
                    go = GameObject.Instantiate(m_emojiChunkMarkers[foundIndex]) as GameObject;
                    Vector2 v = board.GetPositionOnBoard(col, row);
                    go.transform.parent = transform;
                    go.transform.position = v + (Vector2)board.bubbleContainer.transform.position;
                    circles.Add(go);
                }
                else
                {
                    // A valid cell not listed in any layout gets no emoji marker, only this
                    // warning.
                    Debug.LogWarning("Position not found in layout array - (" + col + ", " + row + ")");
                }
            }
            else
            {
                Debug.LogError("Emoji chunk markers cannot be draw, because arrays are not equal.  Or arrays are emoty.");
            }
        }

        /// <summary>
        /// Clears any active circles
        /// </summary>
        public void Clear()
        {
            // Destroy removes the objects at the end of the frame, and the list is emptied at once
            // so the next Redraw starts with no references.
            foreach (GameObject circle in circles)
            {
                Destroy(circle);
            }
            circles.Clear();
        }
        #endregion Methods

        #region Private Methods
        /// <summary>
        /// A method that is linked to board size change events
        /// Informs this code to update accordingly
        /// </summary>
        /// <param name="col">new number of cols</param>
        /// <param name="row">new number of rows</param>
        private void OnBoardSizeChanged(int col, int row)
        {
            // The size arguments are not needed; Redraw reads colCount and rowCount from the board
            // and does nothing while hidden.
            Redraw();
        }
        #endregion Private Methods

        #region Struct Definitions
        [System.Serializable]
        public struct EmojiBoardGridLayout
        {
            /// <summary>
            /// Grid positions covered by one chunk; row is relative to the repeating block of
            /// m_gridLayoutModSize rows.
            /// </summary>
            public EmojiGrid[] positions;
        }

        [System.Serializable]
        public struct EmojiGrid
        {
            public int col;
            public int row;
        }
        #endregion
    }
}
