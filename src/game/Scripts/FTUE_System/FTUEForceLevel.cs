/*
 * Scripts the first two tutorial rounds on top of normal gameplay. StartTutorial finds the board,
 * queue and HUD, and a frame later ForceLayout rewrites the bottom of the board and the shooter
 * queue into a fixed arrangement. Progress is one integer stage shared by all handlers: input and
 * game events (MouseDown, MouseUp, BubbleFired, the meter callbacks and Tally) advance it only
 * when the stage matches and FTUEManager.CloseFTUE succeeds, then open the next popup or pause or
 * resume the HUD. Coroutines wait on time or the HUD timer to trigger later steps. firstFTUE and
 * secondFTUE select which script runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using QuameVio.ServerService;

namespace QuameVio.Emoji
{
    public class FTUEForceLevel : MonoBehaviour
    {

        public BubbleDatabase bubbleDatabase;
        public bool firstFTUE;
        public bool secondFTUE;

        /// <summary>
        /// Static, so it is shared across instances; the first round clears it when the aim popup
        /// opens and WaitForSuper sets it back 3 seconds after play starts.
        /// </summary>
        public static bool superUsable = true;

        /// <summary>
        /// -1 means not started and StartSoon sets 0. The first round goes 0, 1, 4, 6, 8, 9, 10,
        /// 11; the second goes 0, 1, 3, 4, 5, 6, 7, then Tally jumps to 8 and MouseUp to 9.
        /// </summary>
        private int stage = -1;
        

        [System.Serializable]
        public class BubbleReplacement
        {
            /// <summary>
            /// offsetUpFromBottom counts rows up from board.lastOccupiedRow; colorIndex indexes the
            /// colors list that ForceLayout fills with four table colors.
            /// </summary>
            public int offsetToRight;
            public int offsetUpFromBottom;
            public int bubbleDataKey;
            public int colorIndex;
        }
        /// <summary>
        /// ForceLayout applies entries in list order; the Replace helpers insert at the front, so
        /// generated entries run before inspector ones, and a later entry for the same cell
        /// overwrites an earlier one.
        /// </summary>
        public List<BubbleReplacement> replacements = new List<BubbleReplacement>();
        public List<BubbleReplacement> replacements2 = new List<BubbleReplacement>();
        public List<BubbleColorMask> colors = new List<BubbleColorMask>();
        private Board board;
        private BubbleQueue queue;
        private GameplayHUDCommon hud;

        public void StartTutorial()
        {
            // Does nothing unless a tutorial flag is set; timerFreeze is raised at once so the
            // clock is held during the setup delay.
            if (firstFTUE || secondFTUE)
            {
                board = FindObjectOfType<Board>();
                queue = FindObjectOfType<BubbleQueue>();
                hud = FindObjectOfType<GameplayHUDCommon>();
                hud.timerFreeze = true;

                // Delay one frame so other Awake methods can get fired first
                StartCoroutine(StartSoon());
            }
        }

        public IEnumerator StartSoon()
        {
            yield return null;
            hud.ForceFrenzyPause(true);
            ForceLayout();
            FTUEManager.CallFTUE("FTUETest");
            // The test popup shows for a second before the stage becomes 0 and the round's first
            // real popup opens; events before then find stage -1 and match no case.
            yield return new WaitForSeconds(1);
            hud.ForceFrenzyPause(true);
            stage = 0;
            if (firstFTUE)
            {
                FTUEManager.CallFTUE("FTUE_R1_Aim");
                // Blocks the super until WaitForSuper re-enables it after play starts.
                superUsable = false;
            }
            if (secondFTUE) FTUEManager.CallFTUE("FTUE_R2_EmojiPop");
            
        }

        public IEnumerator DeactivateFrenzy() 
        {
            yield return new WaitForSeconds(4);
            hud.ForceFrenzyPause(true);
        }

        public IEnumerator WaitForSuper()
        {
            // After StartPlay the super becomes usable at 3 seconds, and 12 seconds later (15 in
            // total) SuperHalfFull is called, which acts only at stage 8.
            yield return new WaitForSeconds(3);
            superUsable = true;
            yield return new WaitForSeconds(12);
            SuperHalfFull();
        }
        
        public IEnumerator WaitForSuper2()
        {
            // Polls once per frame until the HUD timer is 5 or less, then fills the super only if
            // the stage is still 10.
            while (hud.timeLeft > 5)
            {
                yield return new WaitForEndOfFrame();
            }
            if (stage == 10) hud.ForceSuperFill(1);
        }

        public IEnumerator WaitForFrenzy()
        {
            // Same polling for the second round: at 45 seconds left it calls FrenzyHalfFull, which
            // acts only at stage 3.
            while (hud.timeLeft > 45)
            {
                yield return new WaitForEndOfFrame();
            }
            FrenzyHalfFull();
        }

        public void FTUETic()
        {
            if (firstFTUE)
            {
                switch (stage)
                {
                    default:
                        break;
                }
            }
            if (secondFTUE)
            {
                switch (stage)
                {
                    default:
                        break;
                }
            }
        }

        public void MouseDown()
        {
            if (firstFTUE)
            {
                switch (stage)
                {
                    case 0:
                        // CloseFTUE must report success before moving on; if it returns false the
                        // stage stays and the next press tries again.
                        if (FTUEManager.CloseFTUE())
                        {
                            FTUEManager.CallFTUE("FTUE_R1_Shoot");
                            stage++;
                        }
                        break;
                    default:
                        break;
                }
            }
            if (secondFTUE)
            {
                switch (stage)
                {
                    default:
                        break;
                }
            }
        }

        public void MouseUp()
        {
            if (firstFTUE)
            {
                // Before stage 8 every release forces the super meter to 0 during the guided
                // shots.
                if (stage < 8) hud.ForceSuperFill(0);
                switch (stage)
                {
                    case 9:
                        if (FTUEManager.CloseFTUE())
                        {
                            StartCoroutine(WaitForSuper2());
                            hud.ForcePauseGame(false);
                            hud.ForceFrenzyPause(true);
                            stage++;
                        }
                        break;
                    default:
                        break;
                }
            }
            if (secondFTUE)
            {
                switch (stage)
                {
                    // Stages 4 and 6 close the frenzy popups and resume the game; stage 8 closes
                    // the tally popup without resuming.
                    case 4:
                        if (FTUEManager.CloseFTUE())
                        {
                            hud.ForcePauseGame(false);
                            stage++;
                        }
                        break;
                    case 6:
                        if (FTUEManager.CloseFTUE())
                        {
                            hud.ForcePauseGame(false);
                            stage++;
                        }
                        break;
                    case 8:
                        if (FTUEManager.CloseFTUE()) 
                        {
                            stage++;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void BubbleFired() 
        {
            if (firstFTUE)
            {
                switch (stage)
                {
                    // Shots at stages 1 and 4 each swap to the next popup, jumping 1 to 4 to 6
                    // since stages 2, 3, 5 and 7 are unused; the third shot closes the last popup
                    // and starts timed play at stage 8.
                    case 1:
                        if (FTUEManager.CloseFTUE())
                        {
                            FTUEManager.CallFTUE("FTUE_R1_BombPop");
                            stage = 4;
                        }
                        break;
                    case 4:
                        if (FTUEManager.CloseFTUE())
                        {
                            FTUEManager.CallFTUE("FTUE_R1_BombGroupPop");
                            stage = 6;
                        }
                        break;
                    case 6:
                        if (FTUEManager.CloseFTUE())
                        {
                            StartPlay();
                            stage = 8;
                        }
                        break;
                    case 11:
                        // At stage 11 every shot resumes the game that SuperReady paused.
                        hud.ForcePauseGame(false);
                        hud.ForceFrenzyPause(true);
                        break;
                    default:
                        break;
                }
            }
            if (secondFTUE)
            {
                switch (stage)
                {
                    case 0:
                        // Second round: the first shot shows the drop popup, the second starts
                        // timed play and jumps to 3.
                        if (FTUEManager.CloseFTUE())
                        {
                            FTUEManager.CallFTUE("FTUE_R2_EmojiDrop");
                            stage++;
                        }
                        break;
                    case 1:
                        if (FTUEManager.CloseFTUE())
                        {
                            StartPlay();
                            stage = 3;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void SuperHalfFull()
        {
            // Acts only in the first round at stage 8, and pauses the game while the super-color
            // popup is up.
            if (firstFTUE && stage == 8)
            {
                if (FTUEManager.CloseFTUE())
                {
                    FTUEManager.CallFTUE("FTUE_R1_SuperColor");
                    stage++;
                    hud.ForcePauseGame(true);
                }
            }
        }

        public void SuperReady()
        {
            if (firstFTUE)
            {
                // Pauses only on reaching stage 10, but the delayed frenzy pause starts on every
                // first-round call.
                if (stage == 10)
                {
                    hud.ForcePauseGame(true);
                    hud.ForceFrenzyPause(true);
                    stage++;
                }
                StartCoroutine(DeactivateFrenzy());
            }
            
        }

        public void FrenzyHalfFull()
        {
            if (secondFTUE && stage == 3)
            {
                if (FTUEManager.CloseFTUE())
                {
                    FTUEManager.CallFTUE("FTUE_R2_FrenzyFill");
                    stage++;
                    hud.ForcePauseGame(true);
                }
            }
        }

        public void FrenzyFull()
        {
            // Each meter callback checks its own round and stage, so calls at other times are
            // ignored.
            if (secondFTUE && stage == 5)
            {
                if (FTUEManager.CloseFTUE())
                {
                    FTUEManager.CallFTUE("FTUE_R2_FrenzyBonus");
                    stage++;
                    hud.ForcePauseGame(true);
                }
            }
        }

        public void Tally()
        {
            // Not gated by stage: in the second round any successful close jumps straight to 8,
            // where MouseUp closes the tally popup.
            if (secondFTUE)
            {
                if (FTUEManager.CloseFTUE())
                {
                    FTUEManager.CallFTUE("FTUE_PR2_Tally");
                    stage = 8;
                }
            }    
        }

        public void StartPlay()
        {
            if (firstFTUE)
            {
                // The first round sets the tutorial timer and schedules frenzy pause and super
                // timing; the second only watches for half frenzy. Both then start the game and
                // release the freeze set by StartTutorial.
                hud.HandleFTUETimerSet();
                StartCoroutine(DeactivateFrenzy());
                StartCoroutine(WaitForSuper());
            }
            if (secondFTUE)
            {
                StartCoroutine(WaitForFrenzy());
            }

            hud.StartGameQuickly();
            hud.timerFreeze = false;
        }

        [ContextMenu("Force Layout Now")]
        public void ForceLayout()
        {
            // Colors come from the active color table of the EmojiBlitz service; replacement and
            // recolor indices 0 to 3 refer to these four.
            TilesetColorTable table = Utils.MBSingleton<BaseServiceLoader>.Get.GetService<EmojiBlitzService>().activeColorTable;
            colors.Add(table.R1_Color);
            colors.Add(table.R2_Color);
            colors.Add(table.R3_Color);
            colors.Add(table.R4_Color);

            if (firstFTUE)
            {
                // First round: clear specials in the bottom 11 rows and emoji in rows 10 to 59,
                // recolor bubbles matching colors 0 and 1 in the bottom 13 rows, then load a
                // color-1 bubble into the shooter.
                ReplaceSpecialBubbles(0, 11);
                ReplaceEmojiBubbles(10, 60);
                ReplaceColorOfBubbles(0, 13, 0);
                ReplaceColorOfBubbles(0, 13, 1);
                IBubble tempBubble = GetBubble(1);
                tempBubble.bubbleColorMask = colors[1];
                queue.ReplaceActiveBubble(tempBubble);
            }
            if (secondFTUE)
            {
                // Aliases the second list, so the generated entries below go into replacements2
                // itself and the first list is no longer used.
                replacements = replacements2;
                ReplaceSpecialBubbles(0, 6);
                ReplaceColorOfBubbles(0, 11, 1);
                IBubble tempBubble = GetBubble(1);
                tempBubble.bubbleColorMask = colors[1];
                queue.ReplaceActiveBubble(tempBubble);
                tempBubble = GetBubble(1);
                tempBubble.bubbleColorMask = colors[0];
                // The active bubble gets color 1 and a color-0 bubble is inserted at queue index
                // 0.
                queue.InsertBubbleInQueue(tempBubble, 0);
                queue.PlayNextBubbleSequence();
            }
                for (int i = 0; i < replacements.Count; i++)
            {
                // Rows count up from the lowest occupied row; entries landing off the grid are
                // skipped.
                VectorHex hex = new VectorHex(replacements[i].offsetToRight, board.lastOccupiedRow - replacements[i].offsetUpFromBottom);
                if (board.IsValidGridPosition(hex))
                {
                    IBubble tempBubble = GetBubble(replacements[i].bubbleDataKey);
                    tempBubble.bubbleColorMask = colors[replacements[i].colorIndex];
                    EmojiBubble tempEmoji = tempBubble as EmojiBubble;
                    // Emoji bubbles are initialized with the emoji data for id 12, and they and
                    // powerups get color mask 0, overriding the color just set.
                    if (tempEmoji != null)
                    {
                        tempEmoji.Init(Utils.MBSingleton<BaseServiceLoader>.Get.GetService<IEmojiRescueService>().GetEmojiData(12));
                        tempBubble.bubbleColorMask = 0;
                    }
                    IPowerUp tempPower = tempBubble as IPowerUp;
                    if (tempPower != null)
                    {
                        tempBubble.bubbleColorMask = 0;
                    }
                    IBubble currentBubble = board.GetCell(hex.col, hex.row);
                    if (currentBubble != null)
                    {
                        // Any bubble already in the cell goes back to the pool and is removed
                        // before the new one is set.
                        PoolManager.PoolObject(currentBubble.gameObject);
                        board.RemoveCell(hex.col, hex.row);
                    }
                    board.SetCell(hex.col, hex.row, tempBubble);
                }
            }
        }

        public void ReplaceColorOfBubbles(int start, int end, int color)
        {
            // Scans columns 0 to 10 and rows start to end-1 up from the bottom row; empty cells
            // and bubbles of the given color get a replacement entry.
            for (int x = 0; x < 11; x++)
            {
                for (int y = start; y < end; y++)
                {
                    VectorHex hex = new VectorHex(x, board.lastOccupiedRow - y);
                    if (board.IsValidGridPosition(hex))
                    {
                        IBubble currentBubble = board.GetCell(hex.col, hex.row, 0);

                        if (currentBubble == null || currentBubble.bubbleColorMask == colors[color])
                        {
                            BubbleReplacement newReplacement = new BubbleReplacement();
                            newReplacement.offsetToRight = hex.col;
                            newReplacement.offsetUpFromBottom = -(hex.row - board.lastOccupiedRow);
                            newReplacement.bubbleDataKey = 1;
                            // Picks a random color 0 to 3 other than the excluded one: a match is
                            // bumped by one and 4 wraps to 2, so excluding 3 turns a roll of 3
                            // into 2.
                            newReplacement.colorIndex = UnityEngine.Random.Range(0, 4);
                            if (newReplacement.colorIndex == color)
                            {
                                newReplacement.colorIndex++;
                                if (newReplacement.colorIndex > 3)
                                {
                                    newReplacement.colorIndex -= 2;
                                }
                            }
                            replacements.Insert(0, newReplacement);
                        }
                    }
                }
            }
        }

        public void ReplaceSpecialBubbles(int start, int end)
        {
            for (int x = 0; x < 11; x++)
            {
                for (int y = start; y < end; y++)
                {
                    VectorHex hex = new VectorHex(x, board.lastOccupiedRow - y);
                    if (board.IsValidGridPosition(hex))
                    {
                        IBubble currentBubble = board.GetCell(hex.col, hex.row, 0);

                        // Empty cells, powerups and common or rare emoji become plain bubbles (key
                        // 1) of any random color.
                        if (currentBubble == null || currentBubble is IPowerUp || currentBubble as EmojiBubbleCommon != null || currentBubble as EmojiBubbleRare != null)
                        {
                            BubbleReplacement newReplacement = new BubbleReplacement();
                            newReplacement.offsetToRight = hex.col;
                            newReplacement.offsetUpFromBottom = -(hex.row - board.lastOccupiedRow);
                            newReplacement.bubbleDataKey = 1;
                            newReplacement.colorIndex = UnityEngine.Random.Range(0, 4);
                            replacements.Insert(0, newReplacement);
                        }
                    }
                }
            }
        }

        public void ReplaceEmojiBubbles(int start, int end)
        {
            for (int x = 0; x < 11; x++)
            {
                for (int y = start; y < end; y++)
                {
                    VectorHex hex = new VectorHex(x, board.lastOccupiedRow - y);
                    if (board.IsValidGridPosition(hex))
                    {
                        IBubble currentBubble = board.GetCell(hex.col, hex.row, 0);
                        // Placeholders are judged by the bubble their prefab would create, so a
                        // placeholder emoji is also replaced.
                        PlaceHolderBubble ph = currentBubble as PlaceHolderBubble;
                        if (ph != null)
                        {
                            currentBubble = ph.bubblePrefab.GetComponent<IBubble>();
                        }

                        if (currentBubble == null || currentBubble as EmojiBubbleCommon != null || currentBubble as EmojiBubbleRare != null)
                        {
                            BubbleReplacement newReplacement = new BubbleReplacement();
                            newReplacement.offsetToRight = hex.col;
                            newReplacement.offsetUpFromBottom = -(hex.row - board.lastOccupiedRow);
                            newReplacement.bubbleDataKey = 1;
                            newReplacement.colorIndex = UnityEngine.Random.Range(0, 4);
                            replacements.Insert(0, newReplacement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a pooled instance of this type's prefab and binds it to the board; callers set its
        /// color afterwards.
        /// </summary>
        IBubble GetBubble(int bubbleType)
        {
            GameObject bubbleObj = PoolManager.GetInstance(bubbleDatabase.GetBubblePrefab(bubbleType));
            IBubble bubble = bubbleObj.GetComponent<IBubble>();
            bubble.board = this.board;
            bubble.bubbleType = bubbleType;
            return bubble;
        }
    }
}
