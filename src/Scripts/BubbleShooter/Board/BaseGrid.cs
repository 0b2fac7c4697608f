/*
 * Stores cells in per-layer dictionaries keyed by a flattened index, col + row * colCount, so one
 * position can hold one cell in each layer. SetCell grows the grid when needed, removes any cell
 * already in the slot, writes the cell's own col/row and widens the tracked first and last
 * occupied rows. Removals recompute those rows from the stored keys. Resize, InsertRows and
 * RemoveRows drop cells that fall out of range and rebuild each layer's keys, because every key
 * depends on colCount. The cells property hands out a flat snapshot that is rebuilt lazily, and
 * Awake must run before anything else because it creates the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A simple two dimension datastructure.
    /// 
    /// It provides the following as underlying datastructure: Dictionary of Dictionary
    /// </summary>
    public class BaseGrid<T> : MonoBehaviour, IGrid<T> where T : class, IGridCell
    {
        #region Properties

        /// <summary>
        /// Flat snapshot of every layer's cells, laid out in layer enumeration order; only
        /// ResetArray rebuilds it.
        /// </summary>
        private T[] m_arrayOfCells;

        public T[] cells
        {
            get
            {
                // RemoveCell does not set m_arrayChanged, so after a removal it is the drop in the
                // total count that forces a rebuild.
                var cellsCount = 0;
                foreach (var grid in m_grids)
                {
                    cellsCount += grid.Value.Count;
                }
                if (m_arrayOfCells == null || m_arrayOfCells.Length < 1 || 
                    cellsCount != m_arrayOfCells.Length || m_arrayChanged)
                {
                    ResetArray();
                }
                return m_arrayOfCells;
            }
        }

        private void ResetArray()
        {
            var cellsCount = 0;
            foreach (var grid in m_grids)
            {
                cellsCount += grid.Value.Count;
            }

            // Sized to the exact total, then each layer is copied after the previous one; layers
            // of 3 and 2 cells fill slots 0-2 and then 3-4.
            m_arrayOfCells = new T[cellsCount];
            int idx = 0;
            foreach (var grid in m_grids)
            {
                grid.Value.Values.CopyTo(m_arrayOfCells, idx);
                idx += grid.Value.Values.Count;
            }
            // Clearing the flag here means the next read reuses the array until SetCell sets the
            // flag again or the count changes.
            m_arrayChanged = false;
        }

        /// <summary>
        /// Maps a layer number to a dictionary of flattened index to cell. SetCell creates a layer
        /// on first use, and nothing here deletes a layer, even when it becomes empty.
        /// </summary>
        protected Dictionary<int, Dictionary<int, T>> m_grids;

        protected bool m_arrayChanged;

        [SerializeField]
        private int m_rowCount = 10;

        public int rowCount
        {
            get { return m_rowCount; }
            protected set { m_rowCount = value; }
        }

        [SerializeField]
        private int m_colCount = 11;

        public int colCount
        {
            get { return m_colCount; }
            protected set { m_colCount = value; }
        }

        /// <summary>
        /// Holds -1 while nothing is stored; Awake sets it, SetCell widens it and
        /// UpdateFirstAndLastOccupiedRows recomputes it.
        /// </summary>
        private int m_firstOccupiedRow;
        public int firstOccupiedRow
        {
            get
            {
                // Answers -1 whenever the grid is empty, whatever the field currently holds.
                if (GetSize() <= 0)
                {
                    return -1;
                }
                return m_firstOccupiedRow;
            }
        }

        private int m_lastOccupiedRow;
        public int lastOccupiedRow
        {
            get
            {
                if (GetSize() <= 0)
                {
                    return -1;
                }
                return m_lastOccupiedRow;
            }
        }

        #endregion

        #region Public Methods

        public virtual void SetCell(int col, int row, T cell, int layer = 0)
        {
            // A position past the edge grows the grid just enough to include it; col 12 on an
            // 11-column grid resizes to 13 columns, which re-keys every existing cell. Negative
            // coordinates are not handled here.
            if (col >= colCount || row >= rowCount)
            {
                int newColCount = col >= colCount ? col + 1 : colCount;
                int newRowCount = row >= rowCount ? row + 1 : rowCount;
                Resize(newColCount , newRowCount);
            }


            // The old occupant leaves through the virtual RemoveCell, so overrides react to its
            // removal before the slot is reused.
            T tmp = GetCell(col, row, layer);
            if (tmp != null)
            {
                RemoveCell(col, row, layer);
            }

            int index = GetOneDimensionalIndex(col, row);

            if (!m_grids.ContainsKey(layer))
            {
                m_grids.Add(layer, new Dictionary<int, T>());
            }

            if (m_grids[layer].ContainsKey(index))
            {
                m_grids[layer][index] = cell;
            }
            else
            {
                m_grids[layer].Add(index, cell);
            }

            // Resize, InsertRows and RemoveRows rebuild keys from these fields, so they must stay
            // in step with the key the cell is stored under.
            cell.col = col;
            cell.row = row;

            // A value of -1 means no row was occupied yet; otherwise the range only widens. With
            // rows 3-5 occupied, setting row 7 makes the last occupied row 7.
            m_firstOccupiedRow = (m_firstOccupiedRow == -1) ? row : Math.Min(m_firstOccupiedRow, row);
            m_lastOccupiedRow = (m_lastOccupiedRow == -1) ? row : Math.Max(m_lastOccupiedRow, row);

            m_arrayChanged = true;
        }
        
        public void SetCell(GridPosition gridPosition, T cell, int layer = 0)
        {
            SetCell(gridPosition.col, gridPosition.row, cell, layer);
        }

        /// <summary>
        /// Include layer 0
        /// </summary>
        /// <param name="position"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        public virtual T GetCell(VectorHex position, int layer = 0)
        {
            // Out-of-range positions return null instead of an index that names another slot; col
            // 11 on an 11-column grid would otherwise map to col 0 of the next row.
            if (position.col < 0 || position.row < 0 || position.col >= colCount || position.row >= rowCount)
            {
                return default(T);
            }

            int index = GetOneDimensionalIndex(position);

            T result = default(T);
            // A missing layer and a missing index both give null.
            if (m_grids.ContainsKey(layer) && m_grids[layer].TryGetValue(index, out result))
            {
                return result;
            }

            return default(T);
        }

        /// <summary>
        /// Include layer 0
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public virtual T GetCell(int col, int row, int layer = 0)
        {
            if (col < 0 || row < 0 || col >= colCount || row >= rowCount)
            {
                return default(T);
            }

            int index = GetOneDimensionalIndex(col, row);

            T result = default(T);
            if (m_grids.ContainsKey(layer) && m_grids[layer].TryGetValue(index, out result))
            {
                return result;
            }

            return default(T);
        }

        public virtual T GetCell(GridPosition gridPosition, int layer = 0)
        {
            return GetCell(gridPosition.col, gridPosition.row, layer);
        }

        /// <summary>
        /// Include layer 0
        /// </summary>
        public virtual List<T> GetCells(VectorHex position)
        {
            return GetCells(position.col, position.row);
        }

        /// <summary>
        /// Include layer 0
        /// </summary>
        public virtual List<T> GetCells(int col, int row)
        {
            // Negative coordinates, or a column past the last, return null rather than an empty
            // list, so callers must handle both results.
            if (row < 0 || col < 0 || col > colCount - 1)
            {
                return null;
            }

            // Collects at most one cell per layer, in the order the layers enumerate.
            var results = new List<T>();
            foreach(var grid in m_grids)
            {
                var entry = grid.Value;
                int index = GetOneDimensionalIndex(col, row);
                if (entry.ContainsKey(index))
                {
                    results.Add(entry[index]);
                }
            }
            return results;
        }

        /// <summary>
        /// Writes matches from slot 0 onward and returns how many it wrote; the caller must supply
        /// at least one slot per layer.
        /// </summary>
        public virtual int GetCellsNonAlloc(T[] preAllocatedArray, int col, int row)
        {
            if (row < 0 || col < 0 || col > colCount - 1)
            {
                return 0;
            }
            var result = 0;
            foreach(var grid in m_grids)
            {
                var entry = grid.Value;
                int index = GetOneDimensionalIndex(col, row);
                if (entry.ContainsKey(index))
                {
                    preAllocatedArray[result] = (entry[index]);
                    result++;
                }
            }

            return result;
        }

        public virtual List<T> GetCells(GridPosition gridPosition)
        {
            return GetCells(gridPosition.col, gridPosition.row);
        }

        public virtual int GetCellsNonAlloc(T[] preAllocatedArray, GridPosition gridPosition)
        {
            return GetCellsNonAlloc(preAllocatedArray, gridPosition.col, gridPosition.row);
        }

        public virtual List<T> GetCells(int layer = 0)
        {
            var layerCount = m_grids.ContainsKey(layer) ? m_grids[layer].Count : 0;
            var layerCells = new List<T>();
            if (layerCount != 0)
            {
                // A new list is built, so changing it leaves the grid untouched; a missing or
                // empty layer gives an empty list.
                layerCells = new List<T>(m_grids[layer].Values);
            }

            return layerCells;
        }

        /// <summary>
        /// Returns the layer's count even when the array was too short, logged an error and copied
        /// nothing.
        /// </summary>
        public virtual int GetCellsNonAlloc(T[] preAllocatedArray, int layer = 0)
        {
            var layerCount = m_grids.ContainsKey(layer) ? m_grids[layer].Count : 0;
            if (layerCount != 0)
            {
                if (m_grids[layer].Values.Count <= preAllocatedArray.Length)
                {
                    m_grids[layer].Values.CopyTo(preAllocatedArray, 0);
                }
                else
                {
                    Debug.LogError("preAllocatedArray out of range.");
                }
            }

            return layerCount;
        }

        /// <summary>
        /// Layers are copied back to back. A layer that does not fit is skipped with an error while
        /// later layers may still fit, so the result counts only cells written; an array of 5 with
        /// layers of 3, 4 and 2 receives 3 + 2 = 5.
        /// </summary>
        public virtual int GetAllCellsNonAlloc(T[] preAllocatedArray)
        {
            var cellsCount = 0;
            foreach (var layer in m_grids)
            {
                if (cellsCount + layer.Value.Values.Count <= preAllocatedArray.Length)
                {
                    layer.Value.Values.CopyTo(preAllocatedArray, cellsCount);
                    cellsCount += layer.Value.Values.Count;
                }
                else
                {
                    Debug.LogError("preAllocatedArray is too small.  Need to fix this. Array size = " + preAllocatedArray.Length + ".  Need = " + (cellsCount + layer.Value.Values.Count));
                }
            }

            return cellsCount;
        }

        /// <summary>
        /// Removing a cell changes the bounds only when it sat on the first or last occupied row,
        /// so only then are they recomputed.
        /// </summary>
        public virtual void RemoveCell(int col, int row, int layer = 0)
        {
            int index = GetOneDimensionalIndex(col, row);

            if (m_grids.ContainsKey(layer) && m_grids[layer].ContainsKey(index))
            {
                m_grids[layer].Remove(index);

                if(row == m_firstOccupiedRow || row == m_lastOccupiedRow)
                {
                    UpdateFirstAndLastOccupiedRows();
                }
            }
        }

        public virtual void RemoveCell(GridPosition gridPosition, int layer = 0)
        {
            RemoveCell(gridPosition.col, gridPosition.row, layer);
        }


        public virtual void RemoveCells(int col, int row)
        {
            foreach (var grid in m_grids)
            {
                var layer = grid.Key;
                // Only the inner dictionaries change, so enumerating the outer m_grids stays valid
                // while RemoveCell runs for each layer.
                if (m_grids[layer].ContainsKey(GetOneDimensionalIndex(col, row)))
                {
                    RemoveCell(col, row, layer);
                }
            }
        }

        public virtual void RemoveCells(GridPosition gridPosition)
        {
            RemoveCells(gridPosition.col, gridPosition.row);
        }

        public virtual void Resize(int newColCount, int newRowCount)
        {
            // Runs before the early return, so even a same-size call refreshes the occupied-row
            // bounds.
            UpdateFirstAndLastOccupiedRows();

            if (newRowCount == rowCount && newColCount == colCount) return;

            // Delete cell from right to left
            for (int i = colCount - 1; i >= newColCount; i--)
            {
                // Removal uses the old colCount and rowCount, because the cells are still stored
                // under keys made with the old column count.
                for (int j = 0; j < rowCount; j++)
                {
                    RemoveCells(i,j);
                }
            }

            // Delete cell from bottom up
            for (int i = rowCount - 1; i >= newRowCount; i--)
            {
                for (int j = 0; j < colCount; j++)
                {
                    RemoveCells(j, i);
                }
            }

            // Recalculate index for each cell because new size is different
            foreach (var modifiedDict in m_grids)
            {
                var layer = modifiedDict.Key;
                var cells = modifiedDict.Value;
                // Keys are rebuilt into a separate dictionary, because a new key could collide
                // with an old one that has not yet been moved. On 11 columns the cell at col 2,
                // row 3 has key 35; with 13 columns it becomes 41.
                var tmpCellsHolder = new Dictionary<int, T>();
                foreach (var cell in cells)
                {
                    var gridCell = cell.Value;
                    int newIndex = GetOneDimensionalIndex(gridCell.col, gridCell.row, newColCount);
                    tmpCellsHolder.Add(newIndex, gridCell);
                }

                cells.Clear();
                foreach (var cell in tmpCellsHolder)
                {
                    cells.Add(cell.Key, cell.Value);
                }
            }

            // The sizes change last, since every lookup above needed the old column count.
            colCount = newColCount;
            rowCount = newRowCount;
        }

        /// <summary>
        /// Moves every cell on or below rowIndex down by noOfRowsToAdd, changing both its row field
        /// and its key, then grows rowCount. Inserting 2 rows at row 3 moves a cell from row 5 to
        /// row 7.
        /// </summary>
        public virtual void InsertRows(int rowIndex, int noOfRowsToAdd)
        {
            if (rowIndex < 0)
            {
                throw new System.IndexOutOfRangeException("Index of out range.");
            }

            var newColCount = colCount;
            var newRowCount = rowCount + noOfRowsToAdd;

            foreach (var modifiedDict in m_grids)
            {
                var layer = modifiedDict.Key;
                var cells = modifiedDict.Value;
                var tmpCellsHolder = new Dictionary<int, T>();
                foreach (var cell in cells)
                {
                    var gridCell = (IGridCell)cell.Value;
                    if (gridCell.row >= rowIndex)
                    {
                        gridCell.row = gridCell.row + noOfRowsToAdd;
                    }
                    int newIndex = GetOneDimensionalIndex(gridCell.col, gridCell.row, newColCount);
                    tmpCellsHolder.Add(newIndex, (T)gridCell);
                }

                cells.Clear();
                foreach (var cell in tmpCellsHolder)
                {
                    cells.Add(cell.Key, cell.Value);
                }
            }

            // rowCount already holds the new value, so the base Resize below only refreshes the
            // occupied-row bounds and returns early, while overrides of Resize still run their own
            // steps.
            rowCount = newRowCount;
            Resize(colCount, rowCount);
        }

        /// <summary>
        /// Deletes the rows rowIndex through rowIndex + noOfRowsToRemove - 1 in every layer and
        /// moves the rows below up. Removing 2 rows at row 3 deletes rows 3 and 4 and moves row 6
        /// to row 4.
        /// </summary>
        public virtual void RemoveRows(int rowIndex, int noOfRowsToRemove)
        {
            if (rowIndex < 0)
            {
                throw new System.IndexOutOfRangeException("Index of out range.");
            }

            if (rowIndex + noOfRowsToRemove > rowCount)
            {
                throw new System.IndexOutOfRangeException("Index of out range. rowIndex: " + rowIndex + " noOfRowsToRemove: " + noOfRowsToRemove
                    + " rowCount: " + rowCount);
            }

            foreach (var modifiedDict in m_grids)
            {
                var layer = modifiedDict.Key;
                var cells = modifiedDict.Value;

                // The doomed cells are gathered first because RemoveCell changes the dictionary
                // being enumerated.
                var itemsToBeRemoved = new List<IGridCell>();
                // First remove
                foreach (var cell in cells)
                {
                    var gridCell = (IGridCell)cell.Value;
                    if (gridCell.row >= rowIndex && gridCell.row < rowIndex + noOfRowsToRemove)
                    {
                        itemsToBeRemoved.Add(gridCell);
                    }
                }

                foreach (var gridCell in itemsToBeRemoved)
                {
                    RemoveCell(gridCell.col, gridCell.row, layer);
                }

                // Then shift the remaining cells up and reindex them
                int newColCount = colCount;
                // colCount does not change, but the moved rows need new keys, so the layer is
                // rebuilt through a temporary dictionary.
                var tmpCellsHolder = new Dictionary<int, T>();
                foreach (var cell in cells)
                {
                    var gridCell = (IGridCell)cell.Value;
                    if (gridCell.row >= rowIndex + noOfRowsToRemove)
                    {
                        gridCell.row = gridCell.row - noOfRowsToRemove;
                    }
                    int newIndex = GetOneDimensionalIndex(gridCell.col, gridCell.row, newColCount);
                    tmpCellsHolder.Add(newIndex, (T)gridCell);
                }

                cells.Clear();
                foreach (var cell in tmpCellsHolder)
                {
                    cells.Add(cell.Key, cell.Value);
                }
            }

            // As in InsertRows, the following Resize only refreshes the bounds in the base and
            // lets overrides react.
            rowCount = rowCount - noOfRowsToRemove;
            Resize(colCount, rowCount);
        }

        /// <summary>
        /// Empties every in-range position in every layer through RemoveCells, so overrides see
        /// each removal; the layer dictionaries remain, empty.
        /// </summary>
        public virtual void Clear()
        {
            for (int i = 0; i < colCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    RemoveCells(i, j);
                }
            }
        }

        /// <summary>
        /// Total cells over all layers; firstOccupiedRow and lastOccupiedRow use it to detect an
        /// empty grid.
        /// </summary>
        public virtual int GetSize()
        {
            var result = 0;
            foreach (var dict in m_grids)
            {
                result += dict.Value.Count;
            }
            return result;
        }

        protected virtual void Awake()
        {
            // Any member that touches m_grids before Awake runs finds it null.
            m_grids = new Dictionary<int, Dictionary<int, T>>();
            m_firstOccupiedRow = -1;
            m_lastOccupiedRow = -1;
        }

        private int GetOneDimensionalIndex(int col, int row)
        {
            return GetOneDimensionalIndex(VectorHex.FromColumnRowCoordinates(col, row));
        }

        private int GetOneDimensionalIndex(VectorHex position)
        {
            // Built from the current colCount, so a key is only valid until the column count
            // changes; col 4, row 2 on 11 columns gives 26.
            return position.col + position.row * colCount; // Assuming returned index is indexed at 0
        }

        /// <summary>
        /// Takes an explicit column count, which lets Resize and the row operations compute keys
        /// for a width not yet applied.
        /// </summary>
        public static int GetOneDimensionalIndex(int col, int row, int colCount)
        {
            return col + row * colCount;
        }

        // Returns an index that is unique across layers.
        public static int GetOneDimensionalIndex(int col, int row, int layer, int colCount, int rowCount)
        {
            // Each stride is one larger than its dimension, so col = colCount or row = rowCount
            // still give distinct indices. On 11 x 10 this is col + 12 * row + 132 * layer, so col
            // 1, row 2, layer 1 gives 157.
            int xMultiplier = 1;
            int yMultiplier = colCount + 1;
            int zMultiplier = (colCount + 1) * (rowCount + 1);
            int offset = 0;
            return xMultiplier * col + yMultiplier * row + zMultiplier * layer + offset;
        }

        private void UpdateFirstAndLastOccupiedRows()
        {
            List<int> allIndices = new List<int>();
            foreach (var dict in m_grids)
            {
                // Keys from every layer are pooled, because a row counts as occupied if any layer
                // uses it.
                allIndices.AddRange(dict.Value.Keys);

            }
            if (allIndices.Count > 0)
            {
                allIndices.Sort();

                // With in-range columns, key / colCount is the row, so the smallest and largest
                // keys give the bounds; keys {5, 30, 47} on 11 columns give rows 0 and 4.
                m_firstOccupiedRow = allIndices[0] / colCount;
                m_lastOccupiedRow = allIndices[allIndices.Count - 1] / colCount;
            }
            else
            {
                m_firstOccupiedRow = -1;
                m_lastOccupiedRow = -1;
            }
        }
        #endregion
    }
}
