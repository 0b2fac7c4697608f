/*
 * Fits the layered grid to a hexagonal bubble board in which odd rows sit one radius further right
 * than even rows. Placing a bubble stores it in the grid, parents it under bubbleContainer, moves
 * it to its computed local position and raises BubbleAddedEvent. Removing a bubble unparents it
 * and raises BubbleRemovedEvent, and since the base routes replacement, Resize and row changes
 * through RemoveCell, those paths raise it too. The position methods convert between grid
 * coordinates and local points, list neighbours, find the nearest empty slot for a landing point
 * and work out the scroll needed to show the occupied rows below the top of the main camera's
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class Board : BaseGrid<IBubble> 
    {
        #region Public Fields

        /// <summary>
        /// Parent of placed bubbles; its world position is the origin for every world/local
        /// conversion, and Init falls back to this object's transform.
        /// </summary>
        public Transform bubbleContainer;
        public Transform ceiling;
        #endregion

        #region Serialized Fields
        [SerializeField]
        private float m_cellRadius = 0.5f;
        #endregion

        #region Protected Fields

        /// <summary>
        /// Number of rows expected between maxY and minY; GetScrollAmount takes its own count as a
        /// parameter.
        /// </summary>
        public int maxRowsOnScreen = 10;
        public float topOfScreenOffset = -1.2f;
        #endregion

        #region Properties
        public float cellRadius
        {
            get
            {
                return m_cellRadius;
            }
            set
            {
                m_cellRadius = value;
            }
        }

        public float verticalDistanceBetweenBubbles
        {
            get
            {
                // Row pitch of close-packed circles, sqrt(3) * r; with r = 0.5 that is about
                // 0.866.
                float height = Mathf.Sqrt(3 * (cellRadius * cellRadius));
                return height;
            }
        }

        public float maxY
        {
            get
            {
                // World y of the top screen edge as seen by Camera.main, shifted by
                // topOfScreenOffset, which is negative by default.
                float screenTop = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height).y;
                return screenTop + topOfScreenOffset;
            }
        }

        public float minY
        {
            get
            {
                // With 10 rows at a pitch of 0.866 this lies 8.66 below maxY.
                return maxY - maxRowsOnScreen * verticalDistanceBetweenBubbles;
            }
        }

        public BubbleColorMask[] levelBubbleColors { get; set; }
        #endregion

        #region Public Events
        public event Action<IBubble> BubbleAddedEvent;
        public event Action<IBubble> BubbleRemovedEvent;
        public event Action<int, int> BoardSizeChanged;
        #endregion

        #region Public Methods

        public virtual void Init()
        {
            if (!bubbleContainer)
            {
                bubbleContainer = this.transform;
            }
        }

        public override void SetCell(int col, int row, IBubble bubble, int layer = 0)
        {
            // Invalid positions stop here with a warning, so the base's auto-grow can extend rows
            // but never push columns past colCount.
            if (!IsValidGridPosition(col, row))
            {
                Debug.LogWarning("Col: " + col + " Row: " + row + " is not a valid grid position");
                return;
            }

            // The base removes any old bubble through the RemoveCell override, so listeners get
            // BubbleRemovedEvent for it before BubbleAddedEvent for the new one.
            base.SetCell(col, row, bubble, layer);

            if (bubble.layer != layer)
            {
                bubble.OnLayerChange(layer);
            }

            bubble.gameObject.transform.parent = this.bubbleContainer;
            bubble.gameObject.transform.localPosition = GetPositionOnBoard(col, row);
            bubble.gameObject.transform.localRotation = Quaternion.identity;
            bubble.gameObject.layer = 8;

            // The delegate is copied to a local so it cannot change between the null check and the
            // call.
            var bubbleAdded = BubbleAddedEvent;
            if (bubbleAdded != null)
            {
                bubbleAdded.Invoke(bubble);
            }
        }

        public override void RemoveCell(GridPosition gridPosition, int layer = 0)
        {
            RemoveCell(gridPosition.col, gridPosition.row, layer);
        }

        public override void RemoveCell(int col, int row, int layer = 0)
        {
            // The bubble has to be read before the base removal, since afterwards it can no longer
            // be looked up.
            var bubble = GetCell(col, row, layer);
            base.RemoveCell(col, row, layer);

            // for safety remove from parent
            if (bubble != null)
            {
                bubble.gameObject.transform.parent = null;
                var bubbleRemoved = BubbleRemovedEvent;
                if (bubbleRemoved != null)
                {
                    bubbleRemoved.Invoke(bubble);
                }
            }
            else
            {
                // An empty slot is only logged; nothing is thrown and no event is raised.
                UnityEngine.Debug.LogError(string.Format("[Board] Null Reference: ({0}, {1}, {2})", col, row, layer));
            }
        }

        /// <summary>
        /// The base re-keys cells and may drop some; every remaining bubble is then moved to its
        /// col/row position before listeners hear the new size.
        /// </summary>
        public override void Resize(int newColCount, int newRowCount)
        {
            base.Resize(newColCount, newRowCount);
            RepositionBubbles();
            {
                var tmpEvent = BoardSizeChanged; if (tmpEvent != null) tmpEvent.Invoke(newColCount, newRowCount);
            }
        }

        /// <summary>
        /// Inverse of GetPositionOnBoard: colHeight reduces to sqrt(3) * r, the row pitch. With r =
        /// 0.5, the point (1.3, -1.0) gives row (int)(1.0 / 0.866) = 1, and since that row is odd,
        /// col (int)((1.3 - 0.5) / 1.0) = 0. The casts truncate toward zero, so a point slightly
        /// above or left of the board maps to 0, not -1.
        /// </summary>
        public virtual GridPosition GetIndexFromLocalPoint(Vector2 localPosition)
        {
            float height = Mathf.Sqrt(3 * (cellRadius * cellRadius));
            float upRightAndbuttomLeftHeight = 2 * cellRadius - height;
            float horizDist = 2 * cellRadius;
            float colHeight = 2 * cellRadius - upRightAndbuttomLeftHeight;

            int rowIndex = (int)(-localPosition.y / colHeight);
            
            int colIndex;
            if (rowIndex % 2 == 0)
            {
                colIndex = (int)(localPosition.x / horizDist);

            }
            else
            {
                colIndex = (int)((localPosition.x - cellRadius) / horizDist);
            }

            return new GridPosition(colIndex, rowIndex);
        }

        public GridPosition GetIndexFromWorldPoint(Vector2 worldPosition)
        {
            // Converts to local space by subtracting the container's world position.
            return GetIndexFromLocalPoint(worldPosition - (Vector2)bubbleContainer.position);
        }

        //return gridPosition to the nearest available position on the board
        //                      return false if the specified localPosition is out of board. 
        public bool GetNearestAvailableIndexFromLocalPoint(Vector2 localPosition, out GridPosition gridPosition)
        {
            // When the point lands on a valid, empty cell, that cell is the answer.
            gridPosition = GetIndexFromLocalPoint(localPosition);

            //if validPosition
            if (IsValidGridPosition(gridPosition) && GetCell(gridPosition) == null) return true;

            // Six objects are created up front because GetNeighborIndices writes into the elements
            // it is given.
            var neighborsIndex = new GridPosition[] {
                new GridPosition(), new GridPosition(), new GridPosition(),
                new GridPosition(), new GridPosition(), new GridPosition()
            };
            GetNeighborIndices(gridPosition, neighborsIndex);
            GridPosition closestNeighbor = new GridPosition();
            float? closestDistSqr = null;
            foreach (var columnIndex in neighborsIndex)
            {
                // Ignore those invalid grid positions
                if (columnIndex.row < firstOccupiedRow) continue;
                if (!IsValidGridPosition(columnIndex)) continue;
                var neighbor = GetCell(columnIndex);
                if ( neighbor == null) {
                  // Both points carry the same container offset, so their distance equals the
                  // local distance.
                  var localBubblePosition = bubbleContainer.position + (Vector3)localPosition;
                  var neighborPosition = bubbleContainer.position + (Vector3) GetPositionOnBoard(columnIndex);
                  float distSqr = (neighborPosition - localBubblePosition).sqrMagnitude;
                  //Use true for initial case where closestDistSqr is null.
                  if (!closestDistSqr.HasValue)
                  {
                      closestDistSqr = distSqr;
                      closestNeighbor = columnIndex;
                  }
                  else
                  {
                      // Only a strictly smaller distance replaces the current choice, so ties keep
                      // the earlier neighbour in output order.
                      closestNeighbor = distSqr < closestDistSqr.Value ? columnIndex : closestNeighbor;
                      closestDistSqr = distSqr < closestDistSqr.Value ? distSqr : closestDistSqr.Value;
                  }
                }
            }

            if (closestDistSqr.HasValue)
            {
                gridPosition = closestNeighbor;
                return true;
            }
            // No valid empty neighbour: the result is false and gridPosition keeps the raw
            // computed index.
            return false;
        }

        // World-space variant of GetNearestAvailableIndexFromLocalPoint.
        public bool GetNearestAvailableIndexFromWorldPoint(Vector2 worldPosition, out GridPosition gridPosition)
        {
            return GetNearestAvailableIndexFromLocalPoint(worldPosition - (Vector2)bubbleContainer.position, out gridPosition);
        }

        /// <summary>
        /// Cell centres are x = r * (1 + 2 * col) on even rows and r * (2 + 2 * col) on odd rows,
        /// with y = -r - row * sqrt(3) * r going down. With r = 0.5, col 2 and row 1 give (3.0,
        /// -1.366).
        /// </summary>
        public virtual Vector2 GetPositionOnBoard(int col, int row)
        {
            float xPos;
            float yPos;
            float heightOffset;
            var zeroYOffset = cellRadius;
            if (row % 2 == 0)
            {
                heightOffset = cellRadius;
            }
            else
            {
                heightOffset = 2 * cellRadius;
            }


            xPos = heightOffset + 2 * col * cellRadius;

            float height = Mathf.Sqrt(3 * (cellRadius * cellRadius));
            yPos = -zeroYOffset - row * height;

            var localPosition = new Vector2(xPos, yPos);
            return localPosition;
        }

        public Vector2 GetPositionOnBoard(GridPosition gridPosition)
        {
            return GetPositionOnBoard(gridPosition.col, gridPosition.row);
        }

        public bool IsValidGridPosition(GridPosition gridPosition)
        {
            return IsValidGridPosition(gridPosition.col, gridPosition.row);
        }

        public bool IsValidGridPosition(VectorHex gridPosition)
        {
          return IsValidGridPosition(gridPosition.col, gridPosition.row);
        }

        public virtual bool IsValidGridPosition(int col, int row)
        {
            // There is no upper row limit, so a row past rowCount counts as valid and SetCell
            // grows the grid to reach it.
            if (col < 0 || row < 0 || col >= colCount)
            {
                return false;
            }

            // In addition, the right-most column would be empty since it is not a full hexagon.
            if (row % 2 != 0 && col >= (colCount - 1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gathers each distinct colour from BubbleColorMaskList that appears on a bubble still in
        /// play, meaning not popped, dropped or scheduled to pop. Masks for which IsEverything
        /// holds are left out, and the order follows the HashSet.
        /// </summary>
        public BubbleColorMask[] GetBubbleColorsOnBoard()
        {
            var hashset = new HashSet<BubbleColorMask>();
            foreach (var grid in m_grids)
            {
                var layer = grid.Key;
                var entry = grid.Value;
                foreach (var row in entry)
                {
                    var bubbleIndex = row.Key;
                    var bubble = row.Value;
                    if (bubble == null) continue;
                    if (bubble.isPopped || bubble.isDropped || bubble.isScheduledToPop) continue;
                    for (int i = 0; i < BubbleColorMaskExtensions.BubbleColorMaskList.Count; i++)
                    {
                        var bubbleColor = BubbleColorMaskExtensions.BubbleColorMaskList[i];
                        if (bubbleColor.HasColor() && bubble.bubbleColorMask.IsColor(bubbleColor) && !bubble.bubbleColorMask.IsEverything())
                        {
                            hashset.Add(bubbleColor);
                        }
                    }
                }
            }
            var result = new List<BubbleColorMask>(hashset);
            return result.ToArray();
        }

        // +x is right, +y is down
        // Even rows have one additional cell to its right.
        public void GetNeighborIndices(GridPosition gridPosition, GridPosition[] output)
        {
            GetNeighborIndices(gridPosition.col, gridPosition.row, output);
        }

        // +x is right, +y is down
        // Even rows have one additional cell to its right.
        public virtual void GetNeighborIndices(int col, int row, GridPosition[] output)
        {
            /* 
             * ordering.
             *     0   1
             *   5   *  2
             *     4   3 
            */
            if (row % 2 == 0)
            {
                // Even rows sit half a cell left of odd rows, so their upper and lower diagonals
                // are col - 1 and col; (3, 2) has upper neighbours (2, 1) and (3, 1). The results
                // are not range-checked, so callers must validate them.
                output[0].col = col - 1;
                output[0].row = row - 1;
                output[1].col = col;
                output[1].row = row - 1;

                output[2].col = col + 1;
                output[2].row = row;
                output[3].col = col;
                output[3].row = row + 1;
                output[4].col = col - 1;
                output[4].row = row + 1;
                output[5].col = col - 1;
                output[5].row = row;
            }
            else
            {
                // Odd rows use col and col + 1 for diagonals; (3, 1) has upper neighbours (3, 0)
                // and (4, 0).
                output[0].col = col;
                output[0].row = row - 1;
                output[1].col = col + 1;
                output[1].row = row - 1;

                output[2].col = col + 1;
                output[2].row = row;

                output[3].col = col + 1;
                output[3].row = row + 1;
                output[4].col = col;
                output[4].row = row + 1;
                output[5].col = col - 1;
                output[5].row = row;
            }
        }

        public static GridPosition GetNeighborIndex(int col, int row, HexDirection direction, int distance = 1)
        {
            return GetNeighborIndex(new GridPosition(col, row), direction, distance);
        }

        /// <summary>
        /// Takes one step per call and re-reads row parity each time; from (3, 0), two bottomRight
        /// steps give (3, 1) and then (4, 2). A distance of 0 or less returns the same object
        /// passed in, and any direction not named here moves as topRight.
        /// </summary>
        public static GridPosition GetNeighborIndex(GridPosition gridPosition, HexDirection direction, int distance = 1)
        {
            if (distance <= 0)
                return gridPosition;
            GridPosition result;
            if (direction == HexDirection.left)
            {
                result = new GridPosition(gridPosition.col - 1, gridPosition.row);   
            }
            else if (direction == HexDirection.right)
            {
                result = new GridPosition(gridPosition.col + 1, gridPosition.row);
            }
            else if (direction == HexDirection.bottomRight)
            {
                if (gridPosition.row % 2 == 0)
                {
                    result = new GridPosition(gridPosition.col, gridPosition.row+1);
                }
                else
                {
                    result = new GridPosition(gridPosition.col + 1, gridPosition.row + 1);
                }
            }
            else if (direction == HexDirection.topLeft)
            {
                if (gridPosition.row % 2 == 0)
                {
                    result = new GridPosition(gridPosition.col - 1, gridPosition.row - 1);
                }
                else
                {
                    result = new GridPosition(gridPosition.col, gridPosition.row - 1);
                }
            }
            else if (direction == HexDirection.bottomLeft)
            {
                if (gridPosition.row % 2 == 0)
                {
                    result = new GridPosition(gridPosition.col - 1, gridPosition.row + 1);
                }
                else
                {
                    result = new GridPosition(gridPosition.col, gridPosition.row + 1);
                }
            }
            else // topRight
            {
                if (gridPosition.row % 2 == 0)
                {
                    result = new GridPosition(gridPosition.col, gridPosition.row - 1);
                }
                else
                {
                    result = new GridPosition(gridPosition.col + 1, gridPosition.row - 1);
                }
            }

            return GetNeighborIndex(result, direction, distance - 1);
        }

        // Gets the amount we need to scroll so that the highest occupied cell is at top.
        // Scroll up - original is below
        public float GetScrollAmount(int maxRowsOnScreen, bool useLastOccupiedRow = true)
        {
            /*
             * Scroll amount should be greater than zero
             * Top of screen = maxY + scrollAmount
             * Top of screen - first occupied row = top of screen - (first occupied row position.y)
             * (maxY - row must fit in maxRowsOnScreen.
             */
            int firstOccupiedRowIndex = firstOccupiedRow;
            // Passing false measures down to the last grid row rather than to the last bubble.
            int lastOccupiedRowIndex = useLastOccupiedRow ? lastOccupiedRow : rowCount - 1;

            int currentNumOfRowsInBetween = lastOccupiedRowIndex - firstOccupiedRowIndex + 1;
            // When the rows fit, the first occupied row is aligned under maxY. Otherwise the
            // height of the overflow rows is added; 14 rows against 10 on screen at a pitch of
            // 0.866 adds about 3.46.
            if (currentNumOfRowsInBetween < maxRowsOnScreen)
            {
                return maxY - bubbleContainer.position.y + firstOccupiedRowIndex * verticalDistanceBetweenBubbles;
            }
            else
            {
                return maxY + (currentNumOfRowsInBetween - maxRowsOnScreen) * verticalDistanceBetweenBubbles - bubbleContainer.position.y + firstOccupiedRowIndex * verticalDistanceBetweenBubbles;
            }
        }

        /// <summary>
        /// Also the refresh path for SpinningBoard, whose GetPositionOnBoard override applies its
        /// spin offset here.
        /// </summary>
        public void RepositionBubbles()
        {
            foreach (var grid in m_grids)
            {
                var entry = grid.Value;
                foreach (var row in entry)
                {
                    // Assume rows and cols do not contain null.
                    var bubble = row.Value;
                    bubble.gameObject.transform.parent = this.bubbleContainer;
                    bubble.gameObject.transform.localPosition = GetPositionOnBoard(bubble.col, bubble.row);
                }
            }
        }

        #endregion
    }
}
