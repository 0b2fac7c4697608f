/*
 * Holds the editable settings of one level: rows and bubbles, a nested block with bubble count,
 * starting bubbles and color weights, star score thresholds, game mode and boss rotation options,
 * ghost release entries and booster choices. Most options are plain fields behind pass-through
 * properties, with defaults set where they are declared. Bubble count and the three star scores
 * raise change events, but only when a set changes the stored value. The constructor builds the
 * nested LevelSettings and then subscribes to its count event, so the outer
 * BubbleCountChangedEvent fires whenever the nested count changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class PacPopLevelData : ILevelData
    {
        public  const string resourcesLoadPath = "PlaceholderLevelData/";

        public const string s_version = "0.0.2";
        /// <summary>
        /// Getter only and returning the constant, so every instance reports the same version and
        /// it can't be set per level.
        /// </summary>
        public string version { get { return s_version; } }

        public int rowCount { get; set; }
        /// <summary>
        /// The constructor doesn't assign this, so it stays null until a caller sets it.
        /// </summary>
        public List<BubbleTypeBubbleDataPair> bubbles { get; set; }

        #region Level Settings --------------------------------------
        /// <summary>
        /// Serializable block of per-level tuning that the outer class wraps with pass-through
        /// properties; its constructor fills in default color weights and starting bubbles.
        /// </summary>
        [Serializable]
        public class LevelSettings
        {
            #region Bubble Count

            private int m_bubbleCount = 0;

            /// <summary>
            /// Raised with the new count only after a set that really changes it; the outer class
            /// re-raises it through OnBubbleCountChanged.
            /// </summary>
            public event Action<int> BubbleCountChangedEvent;

            public int bubbleCount
            {
                get { return m_bubbleCount; }
                // Compares old and new before raising, so setting 5 when it is already 5 raises
                // nothing, while going from 5 to 6 raises once with 6.
                set
                {
                    int oldValue = m_bubbleCount;
                    m_bubbleCount = value;
                    if (oldValue != m_bubbleCount && BubbleCountChangedEvent != null)
                        BubbleCountChangedEvent(m_bubbleCount);
                }
            }
            #endregion Bubble Count

            public ObservedList<BubbleColorMask> startingBubbles;

            public List<ColorWeightPair> colorWeights;

            public LevelSettings()
            {
                colorWeights = new List<ColorWeightPair>();

                // Enum.GetValues yields every member of BubbleColorMask, none included, so each
                // member starts with the same weight of 1.0.
                foreach (BubbleColorMask color in BubbleColorMask.GetValues(typeof(BubbleColorMask)))
                {
                    var weightPair = new ColorWeightPair(color, 1.0f);
	                colorWeights.Add (weightPair);
                }

                startingBubbles = new ObservedList<BubbleColorMask>();
		        // The loop count fixes how many starting slots a new level has: three, each none.
		        for (int i = 0; i < 3; ++i)
                {
                    startingBubbles.Add(BubbleColorMask.none);
		        }
            }
        }

        /// <summary>
        /// Neither the length of GhostReleaseSettings nor throwsInBetween is checked against these
        /// values in this class.
        /// </summary>
        public const int GHOST_RELEASE_COUNT = 10;
        public const int THROW_DELAY_MAX = 6;

        /// <summary>
        /// One ghost release entry: a throw gap plus a ghost name for each of the slots named left,
        /// center and right, all stored as strings.
        /// </summary>
        [Serializable]
        public class ChampGhostReleaseSettings
        {
            public int throwsInBetween;

            public string leftReleaseGhost;
            public string centerReleaseGhost;
            public string rightReleaseGhost;

            /// <summary>
            /// Values are stored exactly as passed, with no range or null checks, so a null ghost
            /// name stays null.
            /// </summary>
            public static ChampGhostReleaseSettings GetInstance( int throws, string leftGhost, string centerGhost, string rightGhost)
            {
                return new ChampGhostReleaseSettings { throwsInBetween = throws, leftReleaseGhost = leftGhost, centerReleaseGhost = centerGhost, rightReleaseGhost= rightGhost };
            }
        }

        /// <summary>
        /// Public field, so it can be replaced, but the relay stays subscribed to the instance the
        /// constructor made; after a replacement, the outer BubbleCountChangedEvent no longer fires
        /// for the new instance.
        /// </summary>
        public LevelSettings levelSettings;

        public ColorRandomizer[] colorRandomizers { get; set; }

        /// <summary>
        /// Reads and writes straight through to levelSettings, so a set here raises the nested
        /// event and, through the relay, this class's event too.
        /// </summary>
        public int bubbleCount { get { return levelSettings.bubbleCount; } set { levelSettings.bubbleCount = value; } }
        /// <summary>
        /// Raised only by OnBubbleCountChanged, not by the bubbleCount setter directly.
        /// </summary>
        public event Action<int> BubbleCountChangedEvent;
        /// <summary>
        /// Returns the nested list itself, so adding or changing entries edits the level's starting
        /// bubbles.
        /// </summary>
        public ObservedList<BubbleColorMask> startingBubbles { get { return levelSettings.startingBubbles; } }
        /// <summary>
        /// ToArray builds a new array on each read, so assigning into the returned array doesn't
        /// change levelSettings.colorWeights; add or remove entries through levelSettings.
        /// </summary>
        public ColorWeightPair[] colorWeights { get { return levelSettings.colorWeights.ToArray(); } }
        #endregion Level Settings ---------------------------------

        #region Star Scores
        /// <summary>
        /// Raw stored thresholds, 0 by default, which the getters raise to their floors.
        /// </summary>
        private int m_starScore1 = 0;
        private int m_starScore2 = 0;
        private int m_starScore3 = 0;


        public int starScore1
        {
            // Floor of 1: a stored 0 or -4 reads as 1, and a stored 250 reads as 250. The floors
            // are 1, 2 and 3, but nothing keeps starScore1 below starScore2 or starScore2 below
            // starScore3.
            get { return (m_starScore1 < 1) ? 1 : m_starScore1; }
            set 
            {
                // Compares raw stored values, not floored ones: going from stored 0 to 1 raises
                // the event with 1, even though the getter returned 1 both before and after.
                int oldValue = m_starScore1;
                m_starScore1 = value;
                if (oldValue != m_starScore1 && StarScore1ChangedEvent != null) StarScore1ChangedEvent(m_starScore1);
            }
        }
        public int starScore2
        {
            // Floor of 2, so a stored 1 reads as 2.
            get { return (m_starScore2 < 2) ? 2 : m_starScore2; }
            set 
            {
                int oldValue = m_starScore2;
                m_starScore2 = value;
                if (oldValue != m_starScore2 && StarScore2ChangedEvent != null) StarScore2ChangedEvent(m_starScore2);
            }
        }
        public int starScore3
        {
            // Floor of 3.
            get { return (m_starScore3 < 3) ? 3 : m_starScore3; }
            set 
            {
                int oldValue = m_starScore3;
                m_starScore3 = value;
                if (oldValue != m_starScore3 && StarScore3ChangedEvent != null) StarScore3ChangedEvent(m_starScore3);
            }
        }

        /// <summary>
        /// Each carries the new raw value, which can be under the getter's floor: setting
        /// starScore3 from 5 to 0 raises 0, while starScore3 then reads 3.
        /// </summary>
        public event Action<int> StarScore1ChangedEvent;
        public event Action<int> StarScore2ChangedEvent;
        public event Action<int> StarScore3ChangedEvent;
        #endregion Star Scores

        #region Game Mode Settings
        /// <summary>
        /// Free strings with these defaults; the setters accept any value unchecked.
        /// </summary>
        private string m_gameMode = "Default";
        private string m_superType = "SuperChomp";

        //Segments
        private int m_segmentSize = 10;
        private int m_segmentBubbleAdditions = 2;

        //Super Chomp
        private float m_superChompMatchCount = 0.25f;

        /// <summary>
        /// Rotations are stored as enum member names, starting at Disabled. There are nine slots:
        /// big 3 and 4, medium 2 to 4, and small 1 to 4. The setters take any string, so text
        /// matching no GhostBossRotations member is kept as given.
        /// </summary>
        private string m_bigBossRotation3 = GhostBossRotations.Disabled.ToString();
        private string m_bigBossRotation4 = GhostBossRotations.Disabled.ToString();

        private string m_mediumBossRotation2 = GhostBossRotations.Disabled.ToString();
        private string m_mediumBossRotation3 = GhostBossRotations.Disabled.ToString();
        private string m_mediumBossRotation4 = GhostBossRotations.Disabled.ToString();

        private string m_smallBossRotation1 = GhostBossRotations.Disabled.ToString();
        private string m_smallBossRotation2 = GhostBossRotations.Disabled.ToString();
        private string m_smallBossRotation3 = GhostBossRotations.Disabled.ToString();
        private string m_smallBossRotation4 = GhostBossRotations.Disabled.ToString();

        /// <summary>
        /// Each of the nine rotation slots has a how-much and a how-often integer, all starting at
        /// 1 and set without range checks.
        /// </summary>
        private int m_bigBossRotationHowMuch3 = 1;
        private int m_bigBossRotationHowMuch4 = 1;

        private int m_medBossRotationHowMuch2 = 1;
        private int m_medBossRotationHowMuch3 = 1;
        private int m_medBossRotationHowMuch4 = 1;

        private int m_smallBossRotationHowMuch1 = 1;
        private int m_smallBossRotationHowMuch2 = 1;
        private int m_smallBossRotationHowMuch3 = 1;
        private int m_smallBossRotationHowMuch4 = 1;

        private int m_bigBossRotationHowOften3 = 1;
        private int m_bigBossRotationHowOften4 = 1;

        private int m_medBossRotationHowOften2 = 1;
        private int m_medBossRotationHowOften3 = 1;
        private int m_medBossRotationHowOften4 = 1;

        private int m_smallBossRotationHowOften1 = 1;
        private int m_smallBossRotationHowOften2 = 1;
        private int m_smallBossRotationHowOften3 = 1;
        private int m_smallBossRotationHowOften4 = 1;

        /// <summary>
        /// These defaults are returned as stored, with no clamping in this class.
        /// </summary>
        private float m_powerPelletFillRate = 0.33f;
        private int m_powerPelletDuration = 3;

        public string GameMode {get{return m_gameMode;} set{m_gameMode = value;}}
        public int SegmentSize {get{return m_segmentSize;} set{m_segmentSize = value;}}
        public int SegmentBubbleAdditions {get{return m_segmentBubbleAdditions;} set{m_segmentBubbleAdditions = value;}}
        public float SuperChompMatchCount {get{return m_superChompMatchCount;} set {m_superChompMatchCount = value;}}
        public string SuperType {get{return m_superType;} set{m_superType = value;}}
        public string BigBossRotation3 {get{return m_bigBossRotation3;} set {m_bigBossRotation3 = value;}}
        public string BigBossRotation4 {get{return m_bigBossRotation4;} set {m_bigBossRotation4 = value;}}
        public string MediumBossRotation2 {get{return m_mediumBossRotation2;} set {m_mediumBossRotation2 = value;}}
        public string MediumBossRotation3 {get{return m_mediumBossRotation3;} set {m_mediumBossRotation3 = value;}}
        public string MediumBossRotation4 {get{return m_mediumBossRotation4;} set {m_mediumBossRotation4 = value;}}
        public string SmallBossRotation1 {get {return m_smallBossRotation1;} set {m_smallBossRotation1 = value;}}
        public string SmallBossRotation2 {get{return m_smallBossRotation2;} set {m_smallBossRotation2 = value;}}
        public string SmallBossRotation3 {get{return m_smallBossRotation3;} set {m_smallBossRotation3 = value;}}
        public string SmallBossRotation4 {get{return m_smallBossRotation4;} set {m_smallBossRotation4 = value;}}

        public int SmallBossRotationHowMuch1 {get{return m_smallBossRotationHowMuch1;} set {m_smallBossRotationHowMuch1 = value;}}
        public int BigBossRotationHowMuch3 {get{return m_bigBossRotationHowMuch3;} set {m_bigBossRotationHowMuch3 = value;}}
        public int BigBossRotationHowMuch4 {get{return m_bigBossRotationHowMuch4;} set {m_bigBossRotationHowMuch4 = value;}}

        public int MedBossRotationHowMuch2 {get{return m_medBossRotationHowMuch2;} set {m_medBossRotationHowMuch2 = value;}}
        public int MedBossRotationHowMuch3 {get{return m_medBossRotationHowMuch3;} set {m_medBossRotationHowMuch3 = value;}}
        public int MedBossRotationHowMuch4 {get{return m_medBossRotationHowMuch4;} set {m_medBossRotationHowMuch4 = value;}}

        public int SmallBossRotationHowMuch2 {get{return m_smallBossRotationHowMuch2;} set {m_smallBossRotationHowMuch2 = value;}}
        public int SmallBossRotationHowMuch3 {get{return m_smallBossRotationHowMuch3;} set {m_smallBossRotationHowMuch3 = value;}}
        public int SmallBossRotationHowMuch4 {get{return m_smallBossRotationHowMuch4;} set {m_smallBossRotationHowMuch4 = value;}}

        public int BigBossRotationHowOften3 {get{return m_bigBossRotationHowOften3;} set {m_bigBossRotationHowOften3 = value;}}
        public int BigBossRotationHowOften4 {get{return m_bigBossRotationHowOften4;} set {m_bigBossRotationHowOften4 = value;}}

        public int MedBossRotationHowOften2 {get{return m_medBossRotationHowOften2;} set {m_medBossRotationHowOften2 = value;}}
        public int MedBossRotationHowOften3 {get{return m_medBossRotationHowOften3;} set {m_medBossRotationHowOften3 = value;}}
        public int MedBossRotationHowOften4 {get{return m_medBossRotationHowOften4;} set {m_medBossRotationHowOften4 = value;}}

        public int SmallBossRotationHowOften1 {get{return m_smallBossRotationHowOften1;} set {m_smallBossRotationHowOften1 = value;}}
        public int SmallBossRotationHowOften2 {get{return m_smallBossRotationHowOften2;} set {m_smallBossRotationHowOften2 = value;}}
        public int SmallBossRotationHowOften3 {get{return m_smallBossRotationHowOften3;} set {m_smallBossRotationHowOften3 = value;}}
        public int SmallBossRotationHowOften4 {get{return m_smallBossRotationHowOften4;} set {m_smallBossRotationHowOften4 = value;}}
        public float PowerPelletFillRate {get{return m_powerPelletFillRate;} set {m_powerPelletFillRate = value;}}
        public int PowerPelletDuration {get{return m_powerPelletDuration;} set {m_powerPelletDuration = value;}}
        /// <summary>
        /// The constructor gives it an empty list, so it isn't null on a new instance unless a
        /// caller sets it so.
        /// </summary>
        public List<ChampGhostReleaseSettings> GhostReleaseSettings { get; set; }
        #endregion Game Mode Settings

        #region Boosters
        /// <summary>
        /// Booster slots hold enum member names as text: three in-game slots from
        /// EditorBoosterTypesInGame and four pre-game slots from EditorBoosterTypesPreGame.
        /// </summary>
        private string m_inGameBooster1 = BoosterType.EditorBoosterTypesInGame.Rainbow.ToString();
        private string m_inGameBooster2 = BoosterType.EditorBoosterTypesInGame.SuperAim.ToString();
        private string m_inGameBooster3 = BoosterType.EditorBoosterTypesInGame.SuperBlast.ToString();

        private string m_preGameBooster1 = BoosterType.EditorBoosterTypesPreGame.ObstacleSwap.ToString();
        private string m_preGameBooster2 = BoosterType.EditorBoosterTypesPreGame.SuperPellet.ToString();
        private string m_preGameBooster3 = BoosterType.EditorBoosterTypesPreGame.RainbowPellet.ToString();
        private string m_preGameBooster4 = BoosterType.EditorBoosterTypesPreGame.PlusTenBubbles.ToString();

        /// <summary>
        /// The setters take any string, so a slot can hold a name that matches no booster member.
        /// </summary>
        public string InGameBooster1 {get{return m_inGameBooster1;} set {m_inGameBooster1 = value;}}
        public string InGameBooster2 {get{return m_inGameBooster2;} set {m_inGameBooster2 = value;}}
        public string InGameBooster3 {get{return m_inGameBooster3;} set {m_inGameBooster3 = value;}}

        public string PreGameBooster1 {get{return m_preGameBooster1;} set {m_preGameBooster1 = value;}}
        public string PreGameBooster2 {get{return m_preGameBooster2;} set {m_preGameBooster2 = value;}}
        public string PreGameBooster3 {get{return m_preGameBooster3;} set {m_preGameBooster3 = value;}}
        public string PreGameBooster4 {get{return m_preGameBooster4;} set {m_preGameBooster4 = value;}}
        #endregion Boosters

        /// <summary>
        /// Creates levelSettings before the subscription at the end, which reads it; rowCount and
        /// bubbles keep their defaults.
        /// </summary>
        public PacPopLevelData()
            : base()
        {
            GhostReleaseSettings = new List<ChampGhostReleaseSettings>();

            levelSettings = new LevelSettings();

            // Fifteen randomizers, one per RandomType r1 to r15. Each uses RandomMethod.each,
            // weight 1 for blue, red, green and yellow, and 0 for purple and teal, so by default
            // only those four colors carry weight.
            colorRandomizers = new ColorRandomizer[]
            {
                new ColorRandomizer(
                    randomType: RandomType.r1,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r2,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r3,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r4,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r5,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r6,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r7,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r8, 
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
                        
                new ColorRandomizer(
                    randomType: RandomType.r9,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r10,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r11,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r12,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r13,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r14,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),

                new ColorRandomizer(
                    randomType: RandomType.r15,
                    randomMethod: RandomMethod.each,
                    blueRandomWeight: 1, redRandomWeight: 1, greenRandomWeight: 1, yellowRandomWeight: 1,
                    purpleRandomWeight: 0, tealRandomWeight: 0),
            };

            // This must follow the creation of levelSettings, since the handler attaches to that
            // instance.
            levelSettings.BubbleCountChangedEvent += OnBubbleCountChanged;
        }

        /// <summary>
        /// Forwards the new count, and does nothing while the outer event has no subscribers.
        /// </summary>
        private void OnBubbleCountChanged(int obj)
        {
            if (BubbleCountChangedEvent != null)
                BubbleCountChangedEvent.Invoke(obj);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes this object. The nested event holds a
        /// delegate to this object, so while levelSettings is reachable from elsewhere this object
        /// stays alive and this unsubscribe doesn't run.
        /// </summary>
        ~PacPopLevelData()
        {
            levelSettings.BubbleCountChangedEvent -= OnBubbleCountChanged;
        }
    }
}
