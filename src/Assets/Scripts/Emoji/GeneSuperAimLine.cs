/*
 * Extends the aim line past the predicted landing point for the GENE character's super. From the
 * last trajectory point it walks forward in steps of half a cell radius. It flips the horizontal
 * direction when it meets a wall, and gathers the grid cells of bubbles it passes. The walk stops
 * when more cells than the super level are found or the walk distance runs out. Each gathered cell
 * then gets a pooled marker, filled or empty depending on board.GetCells, and the sampled walk
 * points are kept for GetLastTrajectory.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.ServerService;
using Utils;
using UnityEngine;

public class GeneSuperAimLine : SuperAimLine
{
    [SerializeField]
    private GameObject m_emptySpot;
    [SerializeField]
    private GameObject m_filledSpot;

    /// <summary>
    /// Markers taken from PoolManager by the last draw; ClearPooledObjects hands them back and
    /// empties the list.
    /// </summary>
    private List<GameObject> m_pooledObjects = new List<GameObject>();
    /// <summary>
    /// Points sampled along the last walk, one per step plus the stop point, rebuilt on every draw.
    /// </summary>
    private List<Vector2> m_lastTrajectory = new List<Vector2>();
    
    protected override void DrawSuperAimLine(GridPosition targetPosition, List<Vector2> points)
    {
        // Markers and points from the previous draw are released first, so each draw starts empty.
        ClearPooledObjects();
        m_lastTrajectory.Clear();

        List<GridPosition> updatedList = new List<GridPosition>();
        int superLevel = MBSingleton<BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterSuperLevel(CharacterEnum.GENE);
        // Direction of the final trajectory segment; this needs at least two points, which
        // AimLineDrawPath checks before calling.
        Vector2 direction = points[points.Count - 1] - points[points.Count - 2];
        direction.Normalize();
        // Walk length in world units is superLevel minus half a cell, times the cell diameter.
        // With superLevel 3 and cellRadius 0.5 this is 2.5 * 1 = 2.5, walked in steps of 0.25, so
        // at most ten steps. A superLevel of 0 gives a negative length and no steps.
        float rayDistance = (superLevel - 0.5f) * (board.cellRadius * 2);
        float totalDistance = 0f;
        float rayDelta = board.cellRadius / 2f;
        Vector2 targetPoint = new Vector2(points[points.Count - 1].x, points[points.Count - 1].y);
        // Starts at (0,0) and keeps the last bubble cell seen, so a hit without an IBubble
        // re-tests that same cell.
        GridPosition nullGridPosition = new GridPosition(0, 0);
        GridPosition incrementorGridPosition = nullGridPosition;
        bool isBouncing = false;
        while(totalDistance < rayDistance)
        {
            m_lastTrajectory.Add(new Vector2(targetPoint.x, targetPoint.y));
            totalDistance += rayDelta;

            int wallLayer = 11;
            RaycastHit2D[] hits = new RaycastHit2D[2];
            // Looks one step ahead for a wall on layer 11 only, with a radius slightly above the
            // step so the wall is caught before the point passes it.
            int numHits = Physics2D.CircleCastNonAlloc(targetPoint, rayDelta + 0.01f, direction, hits, rayDelta + 0.01f, (1 << wallLayer));
            if(numHits > 0 && hits[0].collider && !isBouncing)//Added isBouncing check because in some cases the game hangs while this wall cast keeps being triggered
            {
                // On a wall hit the point snaps to the cast's centroid and only the x component
                // flips, mirroring the path as off a vertical wall; the next step then moves
                // straight on, since isBouncing is set.
                targetPoint = new Vector2(hits[0].centroid.x, hits[0].centroid.y);
                direction.x = (direction.x * -1f);
                isBouncing = true;
            }
            else
            {
                isBouncing = false;
                targetPoint += (direction * rayDelta);
            }
            
            RaycastHit2D[] hitsArray = new RaycastHit2D[5];
            // Collects up to five colliders around the new point within one step.
            numHits = Physics2D.CircleCastNonAlloc(targetPoint, 0.5f, direction, hitsArray, rayDelta, 131328);
            for (int arrayNum = 0; arrayNum < numHits && arrayNum < hitsArray.Length; arrayNum++)
            {
                IBubble bubbleData = hitsArray[arrayNum].collider.gameObject.GetComponent<IBubble>();
                if (bubbleData != null)
                {
                    incrementorGridPosition = new GridPosition(bubbleData.Position.col, bubbleData.Position.row);
                }

                // Cells outside the columns IsLegal accepts for their row are skipped.
                if (IsLegal(incrementorGridPosition))
                {
                    bool alreadyHere = false;
                    if (updatedList.Count > 0)
                    {
                        // Linear duplicate check; setting i past Count ends the scan at the first
                        // match.
                        for (int i = 0; i < updatedList.Count; i++)
                        {
                            if (updatedList[i].col == incrementorGridPosition.col && updatedList[i].row == incrementorGridPosition.row)
                            {
                                alreadyHere = true;
                                i = updatedList.Count + 1;
                            }
                        }
                    }

                    if (!alreadyHere)
                    {
                        updatedList.Add(new GridPosition(incrementorGridPosition));
                        // Once more than superLevel cells are gathered, the stop point is recorded
                        // and totalDistance is pushed to twice rayDistance, so the while loop
                        // exits after this step. Remaining hits from this same cast can still be
                        // added.
                        if (updatedList.Count > superLevel)
                        {
                            m_lastTrajectory.Add(new Vector2(targetPoint.x, targetPoint.y));
                            totalDistance = (rayDistance * 2f);
                            targetPoint += (direction * rayDelta);
                        }
                    }
                }
            }
        }

        // The final point is appended even when the walk took no steps, so the trajectory has at
        // least one entry.
        m_lastTrajectory.Add(new Vector2(targetPoint.x, targetPoint.y));
        for (int i = 0; i < updatedList.Count; i++)
        {
            GridPosition gp = new GridPosition(updatedList[i]);
            // Cells for which GetCells returns null get no marker; a non-empty list gets the
            // filled marker and an empty one the empty marker.
            List<IBubble> spot = board.GetCells(gp);

            if (spot != null)
            {
                GameObject obj;
                if (spot.Count > 0)
                {
                    obj = PoolManager.GetInstance(m_filledSpot);
                }
                else
                {
                    obj = PoolManager.GetInstance(m_emptySpot);
                }

                Vector2 pos = board.GetPositionOnBoard(gp);
                // The position is applied as a local position, so the marker has to be parented to
                // bubbleContainer before it is placed.
                obj.transform.parent = board.bubbleContainer;
                obj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                m_pooledObjects.Add(obj);
            }
        }
    }

    public List<Vector2> GetLastTrajectory()
    {
        // Returns a copy, so callers can change their list without touching the stored trajectory.
        return new List<Vector2>(m_lastTrajectory);
    }

    protected override void ClearPooledObjects()
    {
        if (m_pooledObjects.Count > 0)
        {
            for (int i = 0; i < m_pooledObjects.Count; i++)
            {
                PoolManager.PoolObject(m_pooledObjects[i]);
            }
            m_pooledObjects.Clear();
        }
    }
}
