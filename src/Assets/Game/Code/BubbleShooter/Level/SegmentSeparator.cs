/*
 * Draws horizontal separator markers across the board at the first occupied row and then every
 * SegmentSize rows, with an optional ghost-house marker beside each line. Every spawned object is
 * parented to this component and tracked in m_Instances so Clear can destroy it, and Redraw always
 * clears first so repeated calls never stack copies. Init must run once board is assigned: it
 * subscribes to the board's size-change event, which triggers a redraw, and applies the current
 * visibility after a five-frame wait. Setting isVisible or SegmentSize, or changing hasGhostHouse,
 * redraws or clears, and LateUpdate keeps this object on the bubble container so the markers
 * follow it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class SegmentSeparator : MonoBehaviour
    {
        public Board board;

        [SerializeField]
        GameObject m_linePrefab;
        [SerializeField]
        GameObject m_ghostHousePrefab;

        bool m_hasGhostHouse = false;

		/// <summary>
		/// Offsets added to each line's local position after it is placed at column 0 of its row;
		/// the ghost-house pair does the same for the extra marker.
		/// </summary>
		const float Y_OFFSET = -0.45f;
		const float X_OFFSET = 5.18f;
		const float Y_OFFSET_GHOST_HOUSE = -.92f;
		const float X_OFFSET_GHOST_HOUSE = 4.5f;

        bool m_isVisible = false;

        /// <summary>
        /// Every line and ghost-house object currently spawned; Clear destroys them all and empties
        /// the list.
        /// </summary>
        List<GameObject> m_Instances = new List<GameObject>();

        /// <summary>
        /// Row spacing between lines, read and written through SegmentSize; with 10, a line falls
        /// on every tenth row.
        /// </summary>
        int m_segmentSize = 10;

        public bool isVisible
        {
            get
            {
                return m_isVisible;
            }
            set
            {
                // The backing field is set before Redraw runs because Redraw reads isVisible and
                // returns early when it is false.
                m_isVisible = value;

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

        public bool hasGhostHouse
        {
            get
            {
                return m_hasGhostHouse;
            }
            set
            {
                bool prevVal = m_hasGhostHouse;

                m_hasGhostHouse = value;

                // Only a real change re-applies the current visibility, which redraws with or
                // without ghost houses when visible and just clears when hidden.
                if (prevVal != m_hasGhostHouse)
                {
                    isVisible = isVisible;
                }
            }
        }
        
        void OnDestroy()
        {
            if (board)
            {
                board.BoardSizeChanged -= OnBoardSizeChanged;
            }
        }

        public void Init()
        {
            board.BoardSizeChanged += OnBoardSizeChanged;
            m_Instances.Clear();

            StartCoroutine(WaitThenDisplay());
        }
        
        private IEnumerator WaitThenDisplay()
        {
            // The first draw is deferred until five frame ends have passed, so it happens several
            // frames after Init rather than inside it.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Assigning the property to itself runs its setter, which draws or clears for the
            // current value.
            isVisible = isVisible;
        }



        void LateUpdate()
        {
			// Copies the container's world position every frame so markers placed relative to it
			// stay aligned when it moves.
			transform.position = board.bubbleContainer.transform.position;
        }
        
        public void Redraw()
        {
            Clear();

            if (!isVisible) return;

            int bubblesOnLine = 0;

            // Trace with firstOccupiedRow 0, lastOccupiedRow 25 and SegmentSize 10: row 0 draws at
            // row -1, the counter reaches 10 at row 9 and again at row 19, so lines land at -1, 9
            // and 19; lastOccupiedRow itself is not visited. A SegmentSize of 0 or 1 draws on
            // every row.
            for (int row = board.firstOccupiedRow; row < board.lastOccupiedRow; row++)
            {
                bubblesOnLine++;

                int drawingRow = row;
                bool needsToDraw = false;
                if (bubblesOnLine >= SegmentSize)
                {
                    bubblesOnLine = 0;

                    needsToDraw = true;
                }

                if (row == board.firstOccupiedRow)
                {
                    needsToDraw = true;
                    // The first row's line is drawn at the row before the topmost occupied one
                    // rather than on it.
                    --drawingRow;
                }

                if (needsToDraw)
                {
					GameObject obj = GameObject.Instantiate(m_linePrefab) as GameObject;
					
					Vector2 position = board.GetPositionOnBoard(0, drawingRow);
					
					obj.transform.parent = this.transform;
                            // The world position is set first, then the offset is added in local
                            // space under this transform.
                            obj.transform.position = (position + (Vector2)board.bubbleContainer.transform.position);

					obj.transform.localPosition += new Vector3(X_OFFSET, Y_OFFSET, 0);
					
					m_Instances.Add(obj);

                    if(hasGhostHouse)
                    {
						GameObject ghostObj = GameObject.Instantiate(m_ghostHousePrefab) as GameObject;
						
						position = board.GetPositionOnBoard(0, drawingRow);
						
						ghostObj.transform.parent = this.transform;
                            ghostObj.transform.position = (position + (Vector2)board.bubbleContainer.transform.position);

						ghostObj.transform.localPosition += new Vector3(X_OFFSET_GHOST_HOUSE, Y_OFFSET_GHOST_HOUSE, 0);
						
						m_Instances.Add(ghostObj);
						
					}
                }
            }
        }

        public void Clear()
        {
            if (m_Instances.Count > 0)
            {
                foreach (var line in m_Instances)
                {
                    Destroy(line);
                }
            }
            m_Instances.Clear();
        }

        public int SegmentSize
        {
            get
            {
                return m_segmentSize;
            }
            set
            {
                m_segmentSize = value;

                // Every assignment redraws, even when the value is unchanged.
                Redraw();
            }
        }

        /// <summary>
        /// Both size arguments are ignored; any size change triggers a full redraw.
        /// </summary>
        void OnBoardSizeChanged(int col, int row)
        {
            Redraw();
        }
    }
}
