/*
 * Builds the bubble layout for an endless Pac Pop level and keeps extending it during play.
 * InitService loads tileset and node data from JSON. SetupNewLevel must then run before each
 * level: it shuffles the color table, picks which tilesets of each kind are active, and rolls the
 * clump bubble type, because the chunk generators read only those per-level lists.
 * CreateStartChunks fills a PacPopLevelData with a filler column and nine chunk rows, and
 * AddMoreBubblesToBoard later generates further chunk rows straight onto the live Board. Both
 * paths share WhereChunksEnd, and every chunk row comes from three weighted random picks whose
 * bubbles pass through the goodie-box replacement.
 */
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.Emoji;
using QuameVio.ServerService;
using UnityEngine;

/// <summary>
/// Class to handle creation of level, and for adding more data to level while it is in
/// progress.
/// </summary>
public class EmojiBlitzService : IService, IAutoInitService
{


    #region Members

    /// <summary>
    /// Number of rows of generated content kept beyond WhereChunksEnd; AddMoreBubblesToBoard keeps
    /// adding rows while lastOccupiedRow is below WhereChunksEnd plus this value.
    /// </summary>
    private const int LEVEL_BUFFER_SIZE                    = 32;   // This needs to be at least 20
    /// <summary>
    /// Bubble type of the anchor clouds placed at columns 1 and 8 on row WhereChunksEnd - 1.
    /// </summary>
    private const int ANCHOR_CLOUD_BUBBLE_TYPE             = 5;
    /// <summary>
    /// Placeholder type in chunk data that DoRollForRandomBoxes swaps for the level's rolled clump
    /// bubble type.
    /// </summary>
    private const int CLUMP_GOODIE_BOX                     = 81;
    /// <summary>
    /// Placeholder type in chunk data that is rerolled against the solo node weights in
    /// ReplaceWithSoloBubble.
    /// </summary>
    private const int SOLO_GOODIE_BOX                      = 80;

    /// <summary>
    /// When set, the normal and rare goodie-box entries count three times their weight in the solo
    /// roll; being static, it affects every instance of the service.
    /// </summary>
    public static bool doubleBoxBooster               = false;

    /// <summary>
    /// Backing field for WhereChunksEnd, the row where the most recently generated chunk row
    /// starts; CreateStartChunks sets it and AddMoreBubblesToBoard lowers it by 4 for each row it
    /// adds.
    /// </summary>
    private int m_whereChunksEnd                           = 0;

    /// <summary>
    /// Tileset definitions with their weights, category weights and per-type pick counts; replaced
    /// when LoadTilesets runs.
    /// </summary>
    private TilesetJSONData m_tilesetJSONData              = new TilesetJSONData();
    /// <summary>
    /// Per-level active tilesets of each kind, appended to by PerformRoll during SetupNewLevel and
    /// read by the weighted rolls while chunks are generated.
    /// </summary>
    private List<ChunkRandomData> m_activeColorTilesets    = new List<ChunkRandomData>();
   
    private List<ChunkRandomData> m_activeClumpTilesets    = new List<ChunkRandomData>();
    
    /// <summary>
    /// One list per solo powerup tier; DoSecondSoloNodeRoll chooses among them by their pick
    /// counts.
    /// </summary>
    private List<ChunkRandomData> m_activeSoloOneTilesets  = new List<ChunkRandomData>();
    private List<ChunkRandomData> m_activeSoloTwoTilesets  = new List<ChunkRandomData>();
    private List<ChunkRandomData> m_activeSoloThreeTilesets = new List<ChunkRandomData>();
    private List<ChunkRandomData> m_activeSoloFourTilesets = new List<ChunkRandomData>();
    private List<ChunkRandomData> m_activeSoloFiveTilesets = new List<ChunkRandomData>();

    /// <summary>
    /// Color table shuffled per level; chunk bubbles are recolored through it, and the filler
    /// column in CreateStartChunks cycles through its four row colors.
    /// </summary>
    public TilesetColorTable m_activeColorTable            = new TilesetColorTable();


    
    /// <summary>
    /// Clump and solo entries whose names key the weights used for the clump-type roll and the solo
    /// box roll.
    /// </summary>
    private NodeJSONData m_randomNodeData                  = new NodeJSONData();
    /// <summary>
    /// Clump bubble type for the current level; SetupNewLevel resets it to 79, and it stays 79 when
    /// no clump entries are loaded.
    /// </summary>
    private int m_clumpBubbleType                          = 79;
    
    #endregion






    #region Properties

    public TilesetColorTable activeColorTable
    {
        get { return m_activeColorTable; }
    }

    #endregion






    #region IService Methods

    /// <summary>
    /// Loads the tileset and node data that SetupNewLevel and every later roll depend on.
    /// </summary>
    public void InitService()
    {
        LoadTilesets();
    }

    #endregion

    /// <summary>
    /// Make sure the Tileset information is up to date.
    /// </summary>
    private void LoadTilesets()
    {
        // Both loads replace the previous data wholesale; NodeJSONData falls back to built-in
        // defaults when its file is missing or incomplete.
        m_tilesetJSONData   = TilesetJSONData.CreateFromJSON();
        m_randomNodeData    = NodeJSONData.CreateFromJSON();
    }

    /// <summary>
    /// For each level, we need to get a random range of tileset types.
    /// We use the given weights to perform two/three random rolls so we will always have the data
    /// we need to create the levels.
    /// </summary>
    public void SetupNewLevel(BubbleColorMask superColor)
    {
        // Colors are shuffled first so that all chunk generation for this level uses the new
        // table.
        m_activeColorTable.RandomizeColors(superColor);

        // Last level's picks are cleared because PerformRoll only appends.
        m_activeColorTilesets.Clear();
        
        m_activeSoloOneTilesets.Clear();
        m_activeSoloTwoTilesets.Clear();
        m_activeSoloThreeTilesets.Clear();
        m_activeSoloFourTilesets.Clear();
        m_activeSoloFiveTilesets.Clear();
        
        m_activeClumpTilesets.Clear();
        
        // Each tileset kind gets three things: a hopper of cloned tilesets, a list of cumulative
        // weights minus one, and the total weight that bounds its roll.
        List<TilesetRandomData> activeColorTilesetsHopper     = new List<TilesetRandomData>();
        List<int> activeColorTilesetsWeightHopper             = new List<int>();
        int maxColorRoll                                      = 0;
        List<TilesetRandomData> activeClumpTilesetsHopper     = new List<TilesetRandomData>();
        List<int> activeClumpTilesetsWeightHopper             = new List<int>();
        int maxClumpRoll                                      = 0;
        List<TilesetRandomData> activeSoloOneTilesetsHopper   = new List<TilesetRandomData>();
        List<int> activeSoloOneTilesetsWeightHopper           = new List<int>();
        int maxSoloOneRoll                                    = 0;
        List<TilesetRandomData> activeSoloTwoTilesetsHopper   = new List<TilesetRandomData>();
        List<int> activeSoloTwoTilesetsWeightHopper           = new List<int>();
        int maxSoloTwoRoll                                    = 0;
        List<TilesetRandomData> activeSoloThreeTilesetsHopper = new List<TilesetRandomData>();
        List<int> activeSoloThreeTilesetsWeightHopper         = new List<int>();
        int maxSoloThreeRoll                                  = 0;
        List<TilesetRandomData> activeSoloFourTilesetsHopper  = new List<TilesetRandomData>();
        List<int> activeSoloFourTilesetsWeightHopper          = new List<int>();
        int maxSoloFourRoll                                   = 0;
        List<TilesetRandomData> activeSoloFiveTilesetsHopper  = new List<TilesetRandomData>();
        List<int> activeSoloFiveTilesetsWeightHopper          = new List<int>();
        int maxSoloFiveRoll                                   = 0;

        // Returning here leaves every active list empty and keeps the previous clump type, so
        // later chunk rolls find nothing to pick.
        if (m_tilesetJSONData.Tilesets.Length < 1)
        {
            // Something has gone very very wrong.
            Debug.LogError(GetType() + "::SetupNewLevel() - Failed to setup tileset data. Things are not going to work.");
            return;
        }

        // Each tileset is sorted into the hopper for its type; types outside the seven cases are
        // ignored.
        for( int i = 0; i < m_tilesetJSONData.Tilesets.Length; ++i )
        {
            switch( m_tilesetJSONData.Tilesets[i].Type )
            {
                case TilesetType.COLOR_BUBBLES:
                    activeColorTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    // The stored value is the cumulative weight minus one, so that PerformRoll can
                    // test with >=. Example: weights 3 and 5 give entries 2 and 7 with
                    // maxColorRoll 8; rolls 0 to 2 pick the first tileset and rolls 3 to 7 pick
                    // the second.
                    maxColorRoll += (int) m_tilesetJSONData.Tilesets[i].Weight;
                    activeColorTilesetsWeightHopper.Add( (maxColorRoll-1) );
                break;

                case TilesetType.CLUMP_POWERUP:
                    activeClumpTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    maxClumpRoll += (int)m_tilesetJSONData.Tilesets[i].Weight;
                    activeClumpTilesetsWeightHopper.Add( (maxClumpRoll-1) );
                break;

                case TilesetType.SOLO_ONE_POWERUP:
                    activeSoloOneTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    maxSoloOneRoll += (int)m_tilesetJSONData.Tilesets[i].Weight;
                    activeSoloOneTilesetsWeightHopper.Add( (maxSoloOneRoll-1) );
                break;

                case TilesetType.SOLO_TWO_POWERUP:
                    activeSoloTwoTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    maxSoloTwoRoll += (int)m_tilesetJSONData.Tilesets[i].Weight;
                    activeSoloTwoTilesetsWeightHopper.Add( (maxSoloTwoRoll-1) );
                break;

                case TilesetType.SOLO_THREE_POWERUP:
                    activeSoloThreeTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    maxSoloThreeRoll += (int)m_tilesetJSONData.Tilesets[i].Weight;
                    activeSoloThreeTilesetsWeightHopper.Add( (maxSoloThreeRoll-1) );
                break;

                case TilesetType.SOLO_FOUR_POWERUP:
                    activeSoloFourTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    maxSoloFourRoll += (int) m_tilesetJSONData.Tilesets[i].Weight;
                    activeSoloFourTilesetsWeightHopper.Add( (maxSoloFourRoll-1) );
                    break;
                
                case TilesetType.SOLO_FIVE_POWERUP:
                    activeSoloFiveTilesetsHopper.Add( TilesetRandomData.GetClone(m_tilesetJSONData.Tilesets[i]) );
                    maxSoloFiveRoll += (int) m_tilesetJSONData.Tilesets[i].Weight;
                    activeSoloFiveTilesetsWeightHopper.Add( (maxSoloFiveRoll-1) );
                    break;
            }
        }


        // Picks the configured number of distinct tilesets for each type into the matching active
        // list.
        PerformRoll( TilesetType.COLOR_BUBBLES, activeColorTilesetsHopper, activeColorTilesetsWeightHopper, maxColorRoll );
        
        PerformRoll( TilesetType.CLUMP_POWERUP, activeClumpTilesetsHopper, activeClumpTilesetsWeightHopper, maxClumpRoll );
        
        PerformRoll( TilesetType.SOLO_ONE_POWERUP, activeSoloOneTilesetsHopper, activeSoloOneTilesetsWeightHopper, maxSoloOneRoll );
        PerformRoll( TilesetType.SOLO_TWO_POWERUP, activeSoloTwoTilesetsHopper, activeSoloTwoTilesetsWeightHopper, maxSoloTwoRoll );
        PerformRoll( TilesetType.SOLO_THREE_POWERUP, activeSoloThreeTilesetsHopper, activeSoloThreeTilesetsWeightHopper, maxSoloThreeRoll );
        PerformRoll( TilesetType.SOLO_FOUR_POWERUP, activeSoloFourTilesetsHopper, activeSoloFourTilesetsWeightHopper, maxSoloFourRoll );
        PerformRoll( TilesetType.SOLO_FIVE_POWERUP, activeSoloFiveTilesetsHopper, activeSoloFiveTilesetsWeightHopper, maxSoloFiveRoll );

        
        // Starting from 79 means a level with no clump entries still has a clump bubble type.
        m_clumpBubbleType = 79;
        int clumpMaxRoll            = 0;
        List<int> clumpNodeWeights  = new List<int>();
        if( (m_randomNodeData.ClumpNodeData != null) && (m_randomNodeData.ClumpNodeData.Length > 0) )
        {
            for( int i = 0; i < m_randomNodeData.ClumpNodeData.Length; ++i )
            {
                // Weights come from ArBTestingService, keyed by the entry name, and are summed
                // into cumulative bounds.
                clumpMaxRoll += ArBTestingService.GetInt( m_randomNodeData.ClumpNodeData[i].Name );
                clumpNodeWeights.Add( clumpMaxRoll );
            }

            // Unity's integer Range excludes the maximum, so the roll runs from 0 to clumpMaxRoll
            // - 1 and the first bound greater than it wins. Example: weights 2 and 3 give bounds 2
            // and 5; rolls 0 to 1 pick entry 0 and rolls 2 to 4 pick entry 1.
            int roll        = UnityEngine.Random.Range( 0, clumpMaxRoll );
            int whichClump  = -1;
            for( int i = 0; i < clumpNodeWeights.Count; ++i )
            {
                if( roll < clumpNodeWeights[i] )
                {
                    whichClump  = i;
                    // Setting i past the end stops the search at the first match.
                    i           = clumpNodeWeights.Count + 1;
                }
            }
            // When every weight is zero, the roll is 0 and no bound exceeds it, so the last entry
            // is used.
            if( whichClump < 0 )
            {
                whichClump  = (clumpNodeWeights.Count - 1);
            }

            m_clumpBubbleType = m_randomNodeData.ClumpNodeData[whichClump].BubbleType;
        }
    }

    /// <summary>
    /// Perform a roll to gather the given amount of pieces of the given tileset type.
    /// </summary>
    private void PerformRoll( TilesetType type, List<TilesetRandomData> tilesetDataList, List<int> tilesetWeightList, int maxRoll )
    {
        // SetupNewLevel builds the two lists in step; if their sizes differ, this type's active
        // list stays empty.
        if( tilesetDataList.Count != tilesetWeightList.Count )
        {
            Debug.LogError(GetType() + "::PerformRoll() - Failed. List are not the same size.");
            return;
        }
        // A type with no tilesets in the data only warns; its active list stays empty, and
        // IndividualTilesetRoll reports it if that type is later chosen.
        if( (tilesetDataList.Count == 0) || (tilesetWeightList.Count == 0) )
        {
            Debug.LogWarning(GetType() + "::PerformRoll() - Failed. List are empty.");
            return;
        }

        // How many to pick comes from the per-type counts in the tileset data; a count of zero
        // picks nothing.
        int amountToCheck = 0;
        switch(type)
        {
            case TilesetType.COLOR_BUBBLES:
                amountToCheck = (int) m_tilesetJSONData.NumberOfColorTilesetsPicked;
                break;
            case TilesetType.CLUMP_POWERUP:
                amountToCheck = (int) m_tilesetJSONData.NumberOfClumpTilesetsPicked;
                break;
            case TilesetType.SOLO_ONE_POWERUP:
                amountToCheck = (int) m_tilesetJSONData.NumberOfSoloOneTilesetsPicked;
                break;
            case TilesetType.SOLO_TWO_POWERUP:
                amountToCheck = (int) m_tilesetJSONData.NumberOfSoloTwoTilesetsPicked;
                break;
            case TilesetType.SOLO_THREE_POWERUP:
                amountToCheck = (int) m_tilesetJSONData.NumberOfSoloThreeTilesetsPicked;
                break;
            case TilesetType.SOLO_FOUR_POWERUP:
                amountToCheck = (int) m_tilesetJSONData.NumberOfSoloFourTilesetsPicked;
                break;
            case TilesetType.SOLO_FIVE_POWERUP:
                amountToCheck = (int) m_tilesetJSONData.NumberOfSoloFiveTilesetsPicked;
                break;
        }

        // Picks are meant to be distinct, so there must be at least as many candidates as picks.
        if( tilesetWeightList.Count < amountToCheck )
        {
            Debug.LogError(GetType() + "::PerformRoll() - Failed. List is not big enough to hold everything we want to pick.");
            return;
        }

        List<TilesetRandomData> pickedTilesetsList = new List<TilesetRandomData>();
        for( int i = 0; i < amountToCheck; ++i )
        {
            // Rerolls while the result repeats an already picked tileset, at most 100 times; when
            // the guard runs out, the last roll is kept even if it repeats.
            int CrashGuard  = 100;
            bool poorRoll   = false;
            int rolledIndex = -1;
            do {
                poorRoll    = false;
                rolledIndex = -1;
                // The roll runs from 0 to maxRoll - 1, and the first stored bound at or above it
                // wins; with bounds 2 and 7, a roll of 2 picks index 0 and a roll of 3 picks index
                // 1.
                int roll    = UnityEngine.Random.Range( 0, maxRoll );
                for( int j = 0; j < tilesetWeightList.Count; ++j )
                {
                    if( tilesetWeightList[j] >= roll )
                    {
                        rolledIndex = j;
                        j = tilesetWeightList.Count + 1;
                    }
                }
                // Falls back to the last candidate when no bound reached the roll, for example
                // when every weight is zero so every bound is -1.
                if( rolledIndex < 0 )
                {
                    rolledIndex = (tilesetWeightList.Count - 1);
                }

                if( pickedTilesetsList.Count > 0 )
                {
                    for( int j = 0; j < pickedTilesetsList.Count; ++j )
                    {
                        // Repeats are detected by the Tileset value, so two data entries with the
                        // same Tileset count as the same pick.
                        if( pickedTilesetsList[j].Tileset == tilesetDataList[rolledIndex].Tileset )
                        {
                            poorRoll = true;
                        }
                    }
                }

                --CrashGuard;
            } while( poorRoll && CrashGuard > 0 );

            // The hopper entry goes into the picked list, while the active list receives a new
            // ChunkRandomData built from it.
            pickedTilesetsList.Add( tilesetDataList[rolledIndex] );

            switch(type)
            {
                case TilesetType.COLOR_BUBBLES:
                    m_activeColorTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
                case TilesetType.CLUMP_POWERUP:
                    m_activeClumpTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
                case TilesetType.SOLO_ONE_POWERUP:
                    m_activeSoloOneTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
                case TilesetType.SOLO_TWO_POWERUP:
                    m_activeSoloTwoTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
                case TilesetType.SOLO_THREE_POWERUP:
                    m_activeSoloThreeTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
                case TilesetType.SOLO_FOUR_POWERUP:
                    m_activeSoloFourTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
                case TilesetType.SOLO_FIVE_POWERUP:
                    m_activeSoloFiveTilesets.Add(new ChunkRandomData(tilesetDataList[rolledIndex]));
                    break;
            }
        }
    }
    
    /// <summary>
    /// Based on tilesets, set up the beginning of the level.
    /// </summary>
    public PacPopLevelData CreateStartChunks(PacPopLevelData levelData)
    {
        // Any bubbles already in levelData are dropped; the method fills the same object and
        // returns it.
        levelData.bubbles.Clear();

        // Rows 0 to 967 each get one filler bubble in column 4, and chunk rows begin at row 968.
        int startRow    = 968;
        int numberOfDoubleChunksToAdd = 8;
        BubbleColorMask firstBubbleMask = BubbleColorMask.blue;
        for( int i = 0; i < startRow; ++i )
        {
            // Colors cycle by row: rows 0, 4, 8 use R1, rows 1, 5, 9 use R2, and so on through R4.
            switch(i % 4)
            {
                case 1:
                    firstBubbleMask = m_activeColorTable.R2_Color;
                    break;
                case 2:
                    firstBubbleMask = m_activeColorTable.R3_Color;
                    break;
                case 3:
                    firstBubbleMask = m_activeColorTable.R4_Color;
                    break;
                default:
                    firstBubbleMask = m_activeColorTable.R1_Color;
                    break;
            }

            // Filler bubbles are type 1, with a fixed, non-randomizable color taken from the
            // table.
            AddBubbleToLevelData(1,
                "{" + 
                "\"col\":4," +
                "\"row\":" + i.ToString() + "," + 
                "\"colorMask\":" + ((int) firstBubbleMask).ToString() + "," + 
                "\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0" +
                "}", 
                levelData);
        }

        // Marks where chunk rows start; AddMoreBubblesToBoard later generates rows downward from
        // here and replaces filler bubbles as it goes.
        WhereChunksEnd = startRow;
        // Anchor clouds go at columns 1 and 8 on row 967, the row just before the first chunk row.
        AddBubbleToLevelData(ANCHOR_CLOUD_BUBBLE_TYPE,
            "{\"col\":1,\"row\":" + (WhereChunksEnd-1).ToString() + ",\"colorMask\":8,\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}", 
            levelData);
        AddBubbleToLevelData(ANCHOR_CLOUD_BUBBLE_TYPE,
            "{\"col\":8,\"row\":" + (WhereChunksEnd-1).ToString() + ",\"colorMask\":8,\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}", 
            levelData);

        // The first chunk row starts at 968, then eight more follow at 972 through 1000, each four
        // rows further on.
        List<ChunkDataBubble> dataChunks    = GetNewRandomChunkRow(startRow);
        for( int i = 0; i < numberOfDoubleChunksToAdd; ++i )
        {
            startRow += 4; // Lets skip a row.
            List<ChunkDataBubble> newDataChunk = GetNewRandomChunkRow(startRow);
            if( newDataChunk.Count > 0 )
            {
                for( int j = 0; j < newDataChunk.Count; ++j )
                {
                    // Each bubble is copied into a new ChunkDataBubble before it joins the
                    // combined list.
                    dataChunks.Add( new ChunkDataBubble(newDataChunk[j]) );
                }
            }
        }

        // rowCount is set to the start row of the last chunk row added, which is 1000 with the
        // values above.
        levelData.rowCount  = startRow;
        // Chunk bubbles are appended after the filler column and the clouds, in generation order.
        for( int i = 0; i < dataChunks.Count; ++i )
        {
            AddBubbleToLevelData( dataChunks[i].BubbleType, dataChunks[i].BubbleData, levelData );
        }


        return levelData;
    }


    /// <summary>
    /// Appends a type and data pair to the level; null or empty data is skipped without any
    /// message.
    /// </summary>
    private void AddBubbleToLevelData( int bubbleType, string bubbleData, PacPopLevelData levelData )
    {
        if( !string.IsNullOrEmpty(bubbleData) )
        {
            BubbleTypeBubbleDataPair bubbleDataPair = new BubbleTypeBubbleDataPair();
            bubbleDataPair.bubbleType   = bubbleType;
            bubbleDataPair.bubbleData   = bubbleData;
            levelData.bubbles.Add(bubbleDataPair);
        }
    }


    /// <summary>
    /// Each frame we check to see if the current level has enough bubbles, if not, we need to dynamically
    /// add more.
    /// </summary>
    public void AddMoreBubblesToBoard(Board board, BubbleDatabase bubbleDataBase, Dictionary<RandomType, ColorRandomizer> colorRandomizers)
    {
        // Is there a good reason to skip this?  If so, lets skip it here.
        if( (board.lastOccupiedRow < WhereChunksEnd + LEVEL_BUFFER_SIZE) && (board.lastOccupiedRow > 4) )
        {
            // Each pass adds one chunk row four rows lower. Example: with WhereChunksEnd 968 and
            // lastOccupiedRow 990 unchanged, rows are added at 964 (limit 996), 960 (limit 992)
            // and 956 (limit 988); then 990 >= 988 ends the loop.
            do {
                // The boundary is lowered before generating, so the new row starts four rows
                // before the previous chunk row.
                WhereChunksEnd -= 4;
                List<ChunkDataBubble> newDataChunk = GetNewRandomChunkRow(WhereChunksEnd);

                for( int i = 0; i < newDataChunk.Count; ++i )
                {
                    // Whatever already occupies a target cell, such as a filler bubble from
                    // CreateStartChunks, is removed from the board and returned to the pool before
                    // the new bubble is created.
                    List<IBubble> cells = board.GetCells(newDataChunk[i].Col, newDataChunk[i].Row);
                    if (cells.Count > 0)
                    {
                        for (int k = 0; k < cells.Count; ++k)
                        {
                            PlaceHolderBubble phBubble = cells[k] as PlaceHolderBubble;
                            if (phBubble != null)
                            {
                                // Placeholders are forced off before they are removed and pooled.
                                phBubble.ForceMeOff();
                            }

                            board.RemoveCell(cells[k].col, cells[k].row, cells[k].layer);
                            PoolManager.PoolObject(cells[k].gameObject);
                        }
                    }

                    CreateBubbleOnActiveBoard(board, bubbleDataBase, colorRandomizers, newDataChunk[i].BubbleType, newDataChunk[i].BubbleData);
                }

                // Clouds go at columns 1 and 8 of the row before the new chunk row, here with
                // color mask 0.
                CreateBubbleOnActiveBoard(board, bubbleDataBase, colorRandomizers, ANCHOR_CLOUD_BUBBLE_TYPE, 
                    "{\"col\":1,\"row\":" + (WhereChunksEnd-1).ToString() + ",\"colorMask\":0,\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}");
                CreateBubbleOnActiveBoard(board, bubbleDataBase, colorRandomizers, ANCHOR_CLOUD_BUBBLE_TYPE, 
                    "{\"col\":8,\"row\":" + (WhereChunksEnd-1).ToString() + ",\"colorMask\":0,\"isRandomizable\":false,\"randomType\":0,\"isRandomComplement\":false,\"randomComplementMethod\":0}");

                // Until we get at least a full chunks worth of data ahead.
            } while( board.lastOccupiedRow < WhereChunksEnd + LEVEL_BUFFER_SIZE );
        }
    }

    /// <summary>
    /// Given a level, create all the bubbles from information given and place them on the active game board.  
    /// </summary>
    private void CreateBubbleOnActiveBoard(Board board, BubbleDatabase bubbleDataBase, Dictionary<RandomType, ColorRandomizer> colorRandomizers, int bubbleType, string bubbleData)
    {
        // Empty data only logs a message; nothing is created.
        if( !string.IsNullOrEmpty( bubbleData ) )
        {
            GameObject go   = null;

            // Takes a pooled instance of the prefab for this bubble type; its position comes from
            // the JSON passed to Load.
            go = PoolManager.GetInstance(bubbleDataBase.GetBubblePrefab(bubbleType));

            IBubble bubble  = go.GetComponent<IBubble>();
            // Type and board are assigned first; Load is then given the JSON that carries col,
            // row, color mask and the randomization flags.
            bubble.bubbleType   = bubbleType;
            bubble.board        = board;
            bubble.Load(bubbleData);

            // If the bubble is colored, the colorRandomizer will be set too.
            ColoredBubble cBubble   = bubble as ColoredBubble;
            // Only randomizable colored bubbles whose randomType has an entry in the dictionary
            // are recolored; all others keep the color they loaded.
            if( (cBubble != null) && cBubble.isRandomizable && colorRandomizers.ContainsKey(cBubble.randomType) )
            {
                cBubble.colorRandomizer = colorRandomizers[cBubble.randomType];
                cBubble.Randomize();
            }

            // An occupied cell is only logged; SetCell is still called with the new bubble.
            if( board.GetCell(bubble.col, bubble.row, bubble.layer) != null )
            {
                LogIt.Tom("Double Bubble at : (" + bubble.col + "," + bubble.row + ")");
            }
            
            board.SetCell(bubble.col, bubble.row, bubble, bubble.layer);
        }
        else
        {
            Debug.Log( "No bubble data to create!" );
        }
    }







    
    
    /// <summary>
    /// Return which row the chunk data in the level is at.
    /// </summary>
    private int WhereChunksEnd
    {
        get { return m_whereChunksEnd; }
        set
        {
            m_whereChunksEnd = value;
        }
    }

    /// <summary>
    /// Builds one chunk row at startRow from three independently rolled tilesets: a side chunk at
    /// column 0, a middle chunk at column 4 and a side chunk at column 7. An attempt is redone, up
    /// to 100 times, when a tileset yields no chunk or a chunk with no bubbles.
    /// </summary>
    private List<ChunkDataBubble> GetNewRandomChunkRow( int startRow )
    {
        List<ChunkDataBubble> bubbles   = new List<ChunkDataBubble>();
        bool validLevel = true;
        int CrashGuard = 100;
        do {
            // Each attempt starts valid with an empty list, so bubbles from a rejected attempt are
            // discarded.
            validLevel = true;
            
            --CrashGuard;
            bubbles = new List<ChunkDataBubble>();

            // A null tileset skips that piece without marking the attempt invalid, so the row can
            // come back with fewer than three chunks.
            ChunkRandomData whichTileset    = PerformRandomRollOnTilesetType();
            if( whichTileset != null )
            {
                // Time to pick our side chunk.
                ChunkData sideLeftChunk = whichTileset.GetRandomSideChunk();
                if( sideLeftChunk != null )
                {
                    // Shifts the chunk to column 0 of startRow and maps its colors through the
                    // level's color table.
                    List<ChunkDataBubble> bubblesToAdd = sideLeftChunk.GetBubblesAdjustedToNewPointAndColor( 0, startRow, m_activeColorTable );

                    if( bubblesToAdd.Count > 0 )
                    {
                        for( int i = 0; i < bubblesToAdd.Count; ++i )
                        {
                            // Goodie-box placeholders are resolved here, and a copy of the result
                            // is stored.
                            bubblesToAdd[i] = DoRollForRandomBoxes( bubblesToAdd[i] );
                            bubbles.Add( new ChunkDataBubble(bubblesToAdd[i]) );
                        }
                    }
                    else
                    {
                        validLevel  = false;
                    }
                }
                else
                {
                    validLevel  = false;
                }

            }


            // Rolled again, so the middle chunk can come from a different category or tileset than
            // the sides.
            whichTileset    = PerformRandomRollOnTilesetType();
            if( whichTileset != null )
            {
                // Time to pick our middle chunk.
                ChunkData middleChunk = whichTileset.GetRandomMiddleChunk();
                if( middleChunk != null )
                {
                    List<ChunkDataBubble> bubblesToAdd = middleChunk.GetBubblesAdjustedToNewPointAndColor( 4, startRow, m_activeColorTable );

                    if( bubblesToAdd.Count > 0 )
                    {
                        for( int i = 0; i < bubblesToAdd.Count; ++i )
                        {
                            bubblesToAdd[i] = DoRollForRandomBoxes( bubblesToAdd[i] );
                            bubbles.Add( new ChunkDataBubble(bubblesToAdd[i]) );
                        }
                    }
                    else
                    {
                        validLevel  = false;
                    }
                }
                else
                {
                    validLevel  = false;
                }

            }


            whichTileset    = PerformRandomRollOnTilesetType();
            if( whichTileset != null )
            {
                // Time to pick our side chunk.
                ChunkData sideRightChunk = whichTileset.GetRandomSideChunk();
                if( sideRightChunk != null )
                {
                    // Column 7 places the right side chunk.
                    List<ChunkDataBubble> bubblesToAdd = sideRightChunk.GetBubblesAdjustedToNewPointAndColor( 7, startRow, m_activeColorTable );

                    if( bubblesToAdd.Count > 0 )
                    {
                        for( int i = 0; i < bubblesToAdd.Count; ++i )
                        {
                            bubblesToAdd[i] = DoRollForRandomBoxes( bubblesToAdd[i] );
                            bubbles.Add( new ChunkDataBubble(bubblesToAdd[i]) );
                        }
                    }
                    else
                    {
                        validLevel  = false;
                    }
                }
                else
                {
                    validLevel  = false;
                }
            }

        } while( (!validLevel) && (CrashGuard > 0) );


        // Logged when the guard counted down to zero; the bubbles from the last attempt are
        // returned either way.
        if( CrashGuard < 1 )
        {
            Debug.LogError(GetType() + "::GetNewRandomChunkRow() - Crash Guard has triggered inside a do {} while {}.");
        }
        
        int missingBubbles  = 0;
        for( int i = 0; i < bubbles.Count; ++i )
        {
            // Type 0 entries are only counted and logged; they stay in the returned list.
            if( bubbles[i].BubbleType == 0 )
            {
                missingBubbles += 1;
            }
        }
        if( missingBubbles > 0 )
        {
            LogIt.Tom("Missing " + missingBubbles + " bubbles in this set.");
        }

        return bubbles;
    }


    /// <summary>
    /// Picks the category for one chunk (color, solo or clump) by the three overall weights, then
    /// picks a tileset inside it. Example: weights 60, 30 and 10 give bounds 60, 90 and 100; rolls
    /// 0 to 59 choose color, 60 to 89 solo and 90 to 99 clump.
    /// </summary>
    private ChunkRandomData PerformRandomRollOnTilesetType()
    {
        int maxRoll                     = 0;
        List<int> soloTilesetWeightList = new List<int>();
        maxRoll += m_tilesetJSONData.ColorTilesetWeight;
        soloTilesetWeightList.Add( maxRoll ); // ColorTileWeight index 0
        maxRoll += m_tilesetJSONData.OverallSoloTilesetWeight;
        soloTilesetWeightList.Add( maxRoll ); // SoloTileWeight index 1
        maxRoll += m_tilesetJSONData.ClumpTilesetWeight;
        soloTilesetWeightList.Add( maxRoll ); // ClumpTileWeight index 2

        int roll    = UnityEngine.Random.Range( 0, maxRoll );
        int which   = -1;
        for( int i = 0; i < soloTilesetWeightList.Count; ++i )
        {
            if( roll < soloTilesetWeightList[i] )
            {
                which   = i;
                i       = soloTilesetWeightList.Count + 1;
            }
        }

        // Index -1, reached when all three weights are zero, falls through to the color case.
        switch(which)
        {
            case 1:
                return DoSecondSoloNodeRoll();
            
            case 2:
                return IndividualTilesetRoll(m_activeClumpTilesets);

            default:
                return IndividualTilesetRoll(m_activeColorTilesets);
        }
    }

    /// <summary>
    /// Chooses a solo tier weighted by how many of its tilesets were picked for the level. Example:
    /// counts 2, 1, 0, 0, 1 give bounds 2, 3, 3, 3, 4; rolls 0 to 1 choose tier one, 2 chooses tier
    /// two and 3 chooses tier five. A zero count is never chosen unless all counts are zero, in
    /// which case -1 falls through to tier one.
    /// </summary>
    private ChunkRandomData DoSecondSoloNodeRoll()
    {
        int maxRoll                     = 0;
        List<int> soloTilesetWeightList = new List<int>();
        maxRoll += m_tilesetJSONData.NumberOfSoloOneTilesetsPicked;
        soloTilesetWeightList.Add( maxRoll );
        maxRoll += m_tilesetJSONData.NumberOfSoloTwoTilesetsPicked;
        soloTilesetWeightList.Add( maxRoll );
        maxRoll += m_tilesetJSONData.NumberOfSoloThreeTilesetsPicked;
        soloTilesetWeightList.Add( maxRoll );
        maxRoll += m_tilesetJSONData.NumberOfSoloFourTilesetsPicked;
        soloTilesetWeightList.Add( maxRoll );
        maxRoll += m_tilesetJSONData.NumberOfSoloFiveTilesetsPicked;
        soloTilesetWeightList.Add( maxRoll );

        int roll    = Random.Range( 0, maxRoll );
        int which   = -1;
        for( int i = 0; i < soloTilesetWeightList.Count; ++i )
        {
            if( roll < soloTilesetWeightList[i] )
            {
                which   = i;
                i       = soloTilesetWeightList.Count + 1;
            }
        }

        switch(which)
        {
            case 1:
                return IndividualTilesetRoll(m_activeSoloTwoTilesets);
            
            case 2:
                return IndividualTilesetRoll(m_activeSoloThreeTilesets);
            
            case 3:
                return IndividualTilesetRoll(m_activeSoloFourTilesets);
            
            case 4:
                return IndividualTilesetRoll(m_activeSoloFiveTilesets);

            default:
                return IndividualTilesetRoll(m_activeSoloOneTilesets);
        }
    }


    /// <summary>
    /// Weighted pick within one active list using each entry's Weight: the first cumulative bound
    /// above the roll wins, and the last entry is the fallback. Returns null after logging when the
    /// list is null or empty, which GetNewRandomChunkRow treats as a skipped piece.
    /// </summary>
    private ChunkRandomData IndividualTilesetRoll(List<ChunkRandomData> activeTileset)
    {
        int maxRoll                         = 0;
        List<int> activeTilesetWeightList   = new List<int>();
        if( (activeTileset != null) && (activeTileset.Count > 0) )
        {
    
            for( int i = 0; i < activeTileset.Count; ++i )
            {
                maxRoll += (int) activeTileset[i].Weight;
                activeTilesetWeightList.Add( maxRoll );
            }
    
            int roll    = Random.Range( 0, maxRoll );
            int which   = -1;
            for( int i = 0; i < activeTilesetWeightList.Count; ++i )
            {
                if( roll < activeTilesetWeightList[i] )
                {
                    which   = i;
                    i       = activeTilesetWeightList.Count + 1;
                }
            }
            if( which < 0 )
            {
                which   = (activeTilesetWeightList.Count - 1);
            }
            return activeTileset[which];
        }
        Debug.LogError(GetType() + "::IndividualTilesetRoll() - activeTileset is null or empty.");
        return null;
    }


    /// <summary>
    /// Maps placeholder types: 81 becomes the level's clump bubble type, 80 goes through the solo
    /// roll, and anything else is returned unchanged. This runs once per bubble, so a solo roll
    /// that yields type 81 is not turned into a clump bubble.
    /// </summary>
    private ChunkDataBubble DoRollForRandomBoxes( ChunkDataBubble thisBubble )
    {
        switch(thisBubble.BubbleType)
        {
            case CLUMP_GOODIE_BOX:
                return ReplaceWithClumpBubble(thisBubble);
            
            case SOLO_GOODIE_BOX:
                return ReplaceWithSoloBubble(thisBubble);
            
            default:
                return thisBubble;
        }
    }


    private ChunkDataBubble ReplaceWithClumpBubble( ChunkDataBubble thisBubble )
    {
        // Every clump box in a level becomes the same type, the one chosen in SetupNewLevel.
        thisBubble.ChangeBubbleType( m_clumpBubbleType );
        return thisBubble;
    }


    private ChunkDataBubble ReplaceWithSoloBubble( ChunkDataBubble thisBubble )
    {
        // Weights come from ArBTestingService by entry name; with doubleBoxBooster, the two
        // goodie-box kinds add their weight twice more. Example: if the service returned 19, 11
        // and 110 for normal, rare and power-up entries in that order, the bounds are 19, 30, 140
        // without the booster and 57, 90, 200 with it.
        int maxRoll                 = 0;
        List<int> soloNodeWeights   = new List<int>();
        if( (m_randomNodeData.SoloNodeInfo != null) && (m_randomNodeData.SoloNodeInfo.Length > 0) )
        {
            for( int i = 0; i < m_randomNodeData.SoloNodeInfo.Length; ++i )
            {
                maxRoll += ArBTestingService.GetInt( m_randomNodeData.SoloNodeInfo[i].Name );

                if (doubleBoxBooster)
                {
                    if (m_randomNodeData.SoloNodeInfo[i].SoloNodeType == SoloNodeType.Normal_Goodie_Box || 
                        m_randomNodeData.SoloNodeInfo[i].SoloNodeType == SoloNodeType.Rare_Goodie_Box)
                    {
                        maxRoll += ArBTestingService.GetInt(m_randomNodeData.SoloNodeInfo[i].Name);
                        maxRoll += ArBTestingService.GetInt(m_randomNodeData.SoloNodeInfo[i].Name);
                    }
                }

                soloNodeWeights.Add( maxRoll );
            }

            int roll    = UnityEngine.Random.Range( 0, maxRoll );
            int which   = -1;
            for( int i = 0; i < soloNodeWeights.Count; ++i )
            {
                if( roll < soloNodeWeights[i] )
                {
                    which   = i;
                    i       = soloNodeWeights.Count + 1;
                }
            }
            // All-zero weights leave which at -1, so the last entry is used.
            if( which < 0 )
            {
                which   = (soloNodeWeights.Count - 1);
            }

            // A power-up sets the type to the entry's Misc1, a normal box keeps type 80, a rare
            // box becomes type 81, and any other kind only logs and leaves the bubble unchanged.
            switch(m_randomNodeData.SoloNodeInfo[which].SoloNodeType)
            {
                case SoloNodeType.PowerUp:
                    { // Bonus scopes for case statements
                        thisBubble.ChangeBubbleType( m_randomNodeData.SoloNodeInfo[which].Misc1 );
                        break;
                    }
                
                case SoloNodeType.Normal_Goodie_Box:
                    break;
                
                case SoloNodeType.Rare_Goodie_Box:
                    thisBubble.ChangeBubbleType( CLUMP_GOODIE_BOX );
                    break;
                
                default:
                    Debug.LogError( "Unknown SoloNodeType.  This should be fixed.");
                    break;
            }
        }

        // With no solo entries loaded, the bubble comes back still as type 80.
        return thisBubble;
    }
}
