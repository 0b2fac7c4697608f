/*
 * Marks an area around the aimed cell for the super. Starting from the target cell, it grows
 * outward through board neighbours for as many rounds as the super level. It collects every cell
 * IsLegal accepts, without repeats, and places a filled or empty pooled marker on each collected
 * cell the board reports. Markers from the previous draw are returned to the pool first.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.ServerService;
using Utils;
using UnityEngine;

public class HiFiveSuperAimLine : SuperAimLine
{
    [SerializeField]
    private GameObject m_emptySpot;
    [SerializeField]
    private GameObject m_filledSpot;

    private List<GameObject> m_pooledObjects = new List<GameObject>();
    /// <summary>
    /// Reused buffer of six positions filled by board.GetNeighborIndices for each frontier cell;
    /// its values are copied into new GridPositions before the next call overwrites them.
    /// </summary>
    private GridPosition[] neightborsArray = new GridPosition[6] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };
    private GridPosition[] neightborsArray2 = new GridPosition[6] { new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition(), new GridPosition() };

    protected override void DrawSuperAimLine(GridPosition targetPosition, List<Vector2> points)
    {
        // Unlike the GENE aim line, the level is fetched without a character argument.
        int superLevel = MBSingleton<BaseServiceLoader>.Get.GetService<EmojiCharacterService>().GetCharacterSuperLevel();
        ClearPooledObjects();
        List<GridPosition> updatedList = new List<GridPosition>();
        List<GridPosition> incrementorList = new List<GridPosition>();
        List<GridPosition> neighborList = new List<GridPosition>();

        incrementorList.Add(new GridPosition(targetPosition));
        // Each round adds the current frontier to updatedList and gathers its neighbours as the
        // next frontier. With superLevel 1 only the target is added; with 2, the target and its
        // legal neighbours are. Neighbours gathered in the last round are never added.
        for (int depth = 0; depth < superLevel; depth++)
        {
            for (int i = 0; i < incrementorList.Count; i++)
            {
                // ListContains keeps updatedList free of repeats, since neighbouring cells share
                // neighbours.
                if (IsLegal(incrementorList[i]) && !ListContains(updatedList, incrementorList[i]))
                {
                    updatedList.Add(new GridPosition(incrementorList[i]));
                }

                board.GetNeighborIndices(incrementorList[i], neightborsArray);
                for (int n = 0; n < neightborsArray.Length; n++)
                {
                    neighborList.Add(new GridPosition(neightborsArray[n]));
                }
            }

            // neighborList is not cleared between rounds, so each new frontier also holds every
            // neighbour gathered earlier; ListContains filters those out.
            incrementorList.Clear();
            for (int i = 0; i < neighborList.Count; i++)
            {
                incrementorList.Add(new GridPosition(neighborList[i]));
            }
        }

        for(int i = 0; i < updatedList.Count; i++)
        {
            GridPosition gp = new GridPosition(updatedList[i]);
            // Cells for which GetCells returns null get no marker; otherwise the list's size picks
            // the filled or empty marker.
            List<IBubble> spot = board.GetCells(gp);

            if(spot != null)
            {
                GameObject obj;
                if(spot.Count > 0)
                {
                    obj = PoolManager.GetInstance(m_filledSpot);
                }
                else
                {
                    obj = PoolManager.GetInstance(m_emptySpot);
                }
                Vector2 pos = board.GetPositionOnBoard(gp);
                // Parenting comes first because the position is set in bubbleContainer's local
                // space.
                obj.transform.parent = board.bubbleContainer;
                obj.transform.localPosition = new Vector3(pos.x, pos.y, 0);
                obj.transform.rotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                m_pooledObjects.Add(obj);
            }
        }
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
