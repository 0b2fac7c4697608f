/*
 * A championship shooter variant that keeps the loaded PacPopLevelData in a static field, so
 * static getters can read ghost boss rotation settings by boss radius and rotation slot. Load must
 * run first. Until then, or when the data is not a PacPopLevelData, the getters log an error and
 * return Disabled or 1. Advancing a segment pops every remaining bubble, clearing locks where
 * needed, and a finished second chance loads the next segment if the current one is clear. Food
 * counting is skipped while FoodBubbleShooter reports bubbles being replaced.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class GhostAttackBubbleShooter : ChampionshipBubbleShooter
    {
        /// <summary>
        /// Static, so every instance and the static getters share whatever level data was loaded
        /// last.
        /// </summary>
        static PacPopLevelData m_levelData;

        public GhostAttackBubbleShooter()
        {

        }

        /// <summary>
        /// Radius 1 accepts slots 1 to 4, radius 2 slots 2 to 4 and radius 3 slots 3 to 4; any
        /// other pair returns Disabled. Example: (2, 1) falls to the inner default and returns
        /// Disabled, while (3, 4) returns the parsed BigBossRotation4.
        /// </summary>
        public static GhostBossRotations GetBossRotationValue(int bossRadius, int rotationIndex)
        {
            if (m_levelData != null)
            {
                // The outer switch picks the Small (1), Medium (2) or Big (3) fields; the inner
                // switch picks the slot.
                switch (bossRadius)
                {
                    case 1:
                        switch (rotationIndex)
                        {
                            case 1:
                                // An empty setting is written back as Random_Once before parsing,
                                // so the warning appears once per field for the loaded data and
                                // later calls return Random_Once quietly. The same pattern repeats
                                // for every slot below.
                                if(string.IsNullOrEmpty(m_levelData.SmallBossRotation1))
                                {
                                    Debug.LogWarning("SmallBossRotation1 was not set. Using default");
                                    m_levelData.SmallBossRotation1 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.SmallBossRotation1.ToEnum<GhostBossRotations>();
                            case 2:
                                if (string.IsNullOrEmpty(m_levelData.SmallBossRotation2))
                                {
                                    Debug.LogWarning("SmallBossRotation2 was not set. Using default");
                                    m_levelData.SmallBossRotation2 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.SmallBossRotation2.ToEnum<GhostBossRotations>(); 
                            case 3:
                                if (string.IsNullOrEmpty(m_levelData.SmallBossRotation3))
                                {
                                    Debug.LogWarning("SmallBossRotation3 was not set. Using default");
                                    m_levelData.SmallBossRotation3 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.SmallBossRotation3.ToEnum<GhostBossRotations>();
                            case 4:
                                if (string.IsNullOrEmpty(m_levelData.SmallBossRotation4))
                                {
                                    Debug.LogWarning("SmallBossRotation4 was not set. Using default");
                                    m_levelData.SmallBossRotation4 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.SmallBossRotation4.ToEnum<GhostBossRotations>();
                            default:
                                return GhostBossRotations.Disabled;
                        }

                    case 2:
                        switch (rotationIndex)
                        {
                            case 2:
                                if (string.IsNullOrEmpty(m_levelData.MediumBossRotation2))
                                {
                                    Debug.LogWarning("MediumBossRotation2 was not set. Using default");
                                    m_levelData.MediumBossRotation2 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.MediumBossRotation2.ToEnum<GhostBossRotations>();
                            case 3:
                                if (string.IsNullOrEmpty(m_levelData.MediumBossRotation3))
                                {
                                    Debug.LogWarning("MediumBossRotation3 was not set. Using default");
                                    m_levelData.MediumBossRotation3 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.MediumBossRotation3.ToEnum<GhostBossRotations>();
                            case 4:
                                if (string.IsNullOrEmpty(m_levelData.MediumBossRotation4))
                                {
                                    Debug.LogWarning("MediumBossRotation4 was not set. Using default");
                                    m_levelData.MediumBossRotation4 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.MediumBossRotation4.ToEnum<GhostBossRotations>();
                            default:
                                return GhostBossRotations.Disabled;
                        }
                    case 3:
                        switch (rotationIndex)
                        {
                            case 3:
                                if (string.IsNullOrEmpty(m_levelData.BigBossRotation3))
                                {
                                    Debug.LogWarning("BigBossRotation3 was not set. Using default");
                                    m_levelData.BigBossRotation3 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.BigBossRotation3.ToEnum<GhostBossRotations>();
                            case 4:
                                if (string.IsNullOrEmpty(m_levelData.BigBossRotation4))
                                {
                                    Debug.LogWarning("BigBossRotation4 was not set. Using default");
                                    m_levelData.BigBossRotation4 = GhostBossRotations.Random_Once.ToString();
                                }
                                return m_levelData.BigBossRotation4.ToEnum<GhostBossRotations>();
                            default:
                                return GhostBossRotations.Disabled;
                        }


                    default:
                        return GhostBossRotations.Disabled;
                }
            }
            else
            {
                Debug.LogError("Level data not setup yet.");
                return GhostBossRotations.Disabled;
            }
        }

        /// <summary>
        /// Uses the same radius and slot ranges as GetBossRotationValue. Unmatched pairs and
        /// missing data return 1 instead of Disabled, and stored values are returned as they are
        /// with no defaulting. Example: (1, 3) returns SmallBossRotationHowMuch3, while (2, 1)
        /// returns 1.
        /// </summary>
        public static int GetBossRotationHowManyValue(int bossRadius, int rotationIndex)
        {
            if (m_levelData != null)
            {
                switch (bossRadius)
                {
                    case 1:
                        switch (rotationIndex)
                        {
                            case 1:
                                return m_levelData.SmallBossRotationHowMuch1;
                            case 2:
                                return m_levelData.SmallBossRotationHowMuch2;
                            case 3:
                                return m_levelData.SmallBossRotationHowMuch3;
                            case 4:
                                return m_levelData.SmallBossRotationHowMuch4;
                            default:
                                return 1;
                        }

                    case 2:
                        switch (rotationIndex)
                        {
                            case 2:
                                return m_levelData.MedBossRotationHowMuch2;
                            case 3:
                                return m_levelData.MedBossRotationHowMuch3;
                            case 4:
                                return m_levelData.MedBossRotationHowMuch4;
                            default:
                                return 1;
                        }
                    case 3:
                        switch (rotationIndex)
                        {
                            case 3:
                                return m_levelData.BigBossRotationHowMuch3;
                            case 4:
                                return m_levelData.BigBossRotationHowMuch4;
                            default:
                                return 1;
                        }


                    default:
                        return 1;
                }
            }
            else
            {
                Debug.LogError("Level data not setup yet.");
                return 1;
            }
        }

        /// <summary>
        /// Mirrors GetBossRotationHowManyValue for the how-often settings, with the same ranges and
        /// the same fallback of 1.
        /// </summary>
        public static int GetBossRotationHowOftenValue(int bossRadius, int rotationIndex)
        {
            if (m_levelData != null)
            {
                switch (bossRadius)
                {
                    case 1:
                        switch (rotationIndex)
                        {
                            case 1:
                                return m_levelData.SmallBossRotationHowOften1;
                            case 2:
                                return m_levelData.SmallBossRotationHowOften2;
                            case 3:
                                return m_levelData.SmallBossRotationHowOften3;
                            case 4:
                                return m_levelData.SmallBossRotationHowOften4;
                            default:
                                return 1;
                        }

                    case 2:
                        switch (rotationIndex)
                        {
                            case 2:
                                return m_levelData.MedBossRotationHowOften2;
                            case 3:
                                return m_levelData.MedBossRotationHowOften3;
                            case 4:
                                return m_levelData.MedBossRotationHowOften4;
                            default:
                                return 1;
                        }
                    case 3:
                        switch (rotationIndex)
                        {
                            case 3:
                                return m_levelData.BigBossRotationHowOften3;
                            case 4:
                                return m_levelData.BigBossRotationHowOften4;
                            default:
                                return 1;
                        }


                    default:
                        return 1;
                }
            }
            else
            {
                Debug.LogError("Level data not setup yet.");
                return 1;
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Load(ILevelData levelData)
        {
            base.Load(levelData);

            // Both assignments use the same cast. A levelData of another type leaves them null,
            // and the static getters then log errors.
            m_levelData = levelData as PacPopLevelData;
            PacPopLevelData = levelData as PacPopLevelData;
        }

        /// <summary>
        /// Pops every bubble left on the board before the next segment. Multi-hit wildcards are
        /// forced to pop. Other bubbles not already popped, dropped or scheduled are unlocked and
        /// popped, and super chomp bubbles pop without activating.
        /// </summary>
        protected override IEnumerator NextSegmentSequence()
        {
            var cells = board.cells;

            foreach (IBubble bubble in cells)
            {
                if (bubble != null)
                {
                    MultiHitWildcardBubble multiHitBubble = bubble as MultiHitWildcardBubble;

                    if (multiHitBubble != null)
                    {
                        multiHitBubble.ForcePop();
                    }
                    else
                    { 
                        if (!bubble.isScheduledToPop && !bubble.isDropped && !bubble.isPopped)
                        {
                            int retries = 0;

                            // Each pass removes one lock. After 11 removals, retries reaches 11
                            // and the loop stops with a warning, and the bubble is still popped
                            // even if it is not yet poppable.
                            while (!bubble.isPoppable)
                            {
                                bubble.RemoveLock(false);
                                if (++retries > 10)
                                {
                                    Debug.LogWarning("[ChampionShipBubbleShooter] Preventing a possible infinite loop with bubble: " + bubble.gameObject.name);
                                    break;
                                }
                            }

                            SuperChompBubble superChompBubble = bubble as SuperChompBubble;

                            if (superChompBubble != null)
                            {
                                superChompBubble.PopWithoutActivating();
                            }
                            else
                            {
                                bubble.Pop();
                            }
                        }
                    }
                }
            }

            // A fixed 1.1 second wait after the pops are started ends the sequence.
            yield return new WaitForSeconds(1.1f);
        }

        protected override void AddFoodIfFood(IBubble bubble, bool useDisplay)
        {
            // While ReplacingBubbles is set, the base food handling is skipped for added bubbles;
            // RemoveFoodIfFood below does the same for removed ones.
            if (FoodBubbleShooter.ReplacingBubbles)
            {
                return;
            }
            base.AddFoodIfFood(bubble, useDisplay);
        }

        protected override void RemoveFoodIfFood(IBubble bubble)
        {
            if (FoodBubbleShooter.ReplacingBubbles)
            {
                return;
            }
            base.RemoveFoodIfFood(bubble);
        }

        protected override IEnumerator SecondChanceSequence(int quantity)
        {
            // After the base second-chance sequence finishes, a clear segment moves straight to
            // the next one; otherwise play stays in the current segment.
            yield return base.SecondChanceSequence(quantity);

            if (IsSegmentClear())
            {
                 LoadNextSegment();
            }
        }

        public bool areBubblesRotating
        {
            get
            {
                // Always false, so rotation is never reported as running.
                return false;
            }
        }
    }
}
