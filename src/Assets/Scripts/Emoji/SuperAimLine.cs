/*
 * Base for the super aim lines. It holds the board given by LinkClasses, turns each aim-path
 * update into a target grid cell, and asks the subclass to redraw only when that cell changes.
 * Subclasses supply the drawing and marker cleanup, and share the row-based column check and list
 * lookup.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

public abstract class SuperAimLine : MonoBehaviour
{
    protected Board board
    {
        get;
        set;
    }

    /// <summary>
    /// Last cell drawn for; -100,-100 is the value set on clear, so the next real cell differs from
    /// it and redraws.
    /// </summary>
    private GridPosition m_lastUpdate = new GridPosition(-100, -100);

    /// <summary>
    /// Must be called before AimLineDrawPath; until then board is null and every update only
    /// clears.
    /// </summary>
    public void LinkClasses(Board activeBoard)
    {
        board = activeBoard;
    }

    public void AimLineDrawPath(List<Vector2> points)
    {
        if (board != null && points.Count >= 2)
        {
            // The target is taken 0.5 units back from the path's end toward the previous point, so
            // the cell looked up lies on the approach side of the end point.
            Vector2 targetPoint = Vector2.MoveTowards(points[points.Count - 1], points[points.Count - 2], 0.5f);
            GridPosition result = board.GetIndexFromWorldPoint(targetPoint);
            if (m_lastUpdate.col != result.col || m_lastUpdate.row != result.row)
            {
                m_lastUpdate.col = result.col;
                m_lastUpdate.row = result.row;
                DrawSuperAimLine(result, points);
            }
        }
        else
        {
            // A missing board or a path of fewer than two points clears the markers and resets the
            // last cell.
            ClearAimLine();
        }
    }

    public void ClearAimLine()
    {
        m_lastUpdate.col = -100;
        m_lastUpdate.row = -100;
        ClearPooledObjects();
    }

    protected abstract void DrawSuperAimLine(GridPosition superSpawnPoint, List<Vector2> points);

    protected bool IsLegal(GridPosition newItem)
    {
        // Even rows accept columns 0 to colCount - 2, odd rows 0 to colCount - 3; with colCount 10
        // that is 0..8 and 0..7.
        if (newItem.row % 2 == 0)
        {
            if(newItem.col < 0 || newItem.col >= board.colCount - 1)
            {
                return false;
            }
        }
        else
        {
            if (newItem.col < 0 || newItem.col >= board.colCount - 2)
            {
                return false;
            }
        }
        return true;
    }

    protected bool ListContains(List<GridPosition> list, GridPosition newItem)
    {
        // Linear scan by col and row; an empty list returns false.
        bool found = false;
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (newItem.col == list[i].col && newItem.row == list[i].row)
                {
                    found = true;
                    i = list.Count + 1;
                }
            }
        }
        return found;
    }

    protected abstract void ClearPooledObjects();
}
