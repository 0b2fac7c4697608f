/*
 * Editable level data: a row count, a bubble list, fifteen color randomizers, three star scores
 * and a nested LevelSettings with the bubble count, starting bubbles and per-color weights. Each
 * value setter raises its change event only when the value actually differs. Bubble count changes
 * inside LevelSettings are re-raised through the outer BubbleCountChangedEvent, so listeners can
 * subscribe to either object. The nested ColorWeightPair and BubbleTypeBubbleDataPair types hold
 * the serialized pairs.
 */
using System;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    public class PlaceholderLevelData : ILevelData
	{
        /// <summary>
        /// Serializable group that the outer bubbleCount, startingBubbles and colorWeights
        /// properties read from.
        /// </summary>
        [Serializable]
        public class LevelSettings
        {
            public event Action<int> BubbleCountChangedEvent;

            int m_bubbleCount;

            public ObservedList<BubbleColorMask> startingBubbles;
            public List<ColorWeightPair> colorWeights;

            public LevelSettings()
            {
                colorWeights = new List<ColorWeightPair>();
                // One pair per enum value, none included, each with weight 1, so every color
                // starts equally weighted.
                foreach (BubbleColorMask bubbleColor in Enum.GetValues(typeof(BubbleColorMask)))
                {
                    ColorWeightPair pair = new ColorWeightPair(bubbleColor, 1f);
                    colorWeights.Add(pair);
                }

                startingBubbles = new ObservedList<BubbleColorMask>();
                // Three starting slots, each none; the starting bubble button shows none as
                // "RANDOM".
                for (int i = 0; i < 3; ++i)
                {
                    startingBubbles.Add(BubbleColorMask.none);
                }
            } 

            public int bubbleCount
            {
                get
                {
                    return m_bubbleCount;
                }
                set
                {
                    int prevValue = m_bubbleCount;
                    m_bubbleCount = value;

                    // No event fires when the count is unchanged, for example when 0 is assigned
                    // to a fresh instance.
                    if (prevValue != m_bubbleCount)
                    {
                        if (BubbleCountChangedEvent != null)
                        {
                            BubbleCountChangedEvent(m_bubbleCount);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Ends with a slash because LocalLevelLoader.LoadFromResources appends the file name
		/// directly.
		/// </summary>
		public const string resourcesLoadPath = "PlaceholderLevelData/";

		public LevelSettings levelSettings;

        public const string s_version = "0.0.2";
        public string version
        {
            // Returns the constant rather than a stored value, so any instance reports the current
            // s_version.
            get { return s_version; }
        }

        public int rowCount
        {
            get;
            set;
        }

        public List<BubbleTypeBubbleDataPair> bubbles
        {
            get;
            set;
        }

        public event Action<int> BubbleCountChangedEvent;
        public event Action<int> StarScore1ChangedEvent;
        public event Action<int> StarScore2ChangedEvent;
        public event Action<int> StarScore3ChangedEvent;

        int m_starScore1, m_starScore2, m_starScore3;

        public PlaceholderLevelData()
        {
            levelSettings = new LevelSettings();
            // One randomizer per RandomType value listed, all built with the same arguments.
            colorRandomizers = new ColorRandomizer[] {
                new ColorRandomizer(RandomType.r1, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r2, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r3, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r4, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r5, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r6, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r7, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r8, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r9, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r10, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r11, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r12, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r13, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r14, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f) ,
                new ColorRandomizer(RandomType.r15, RandomMethod.each, 1f, 1f, 1f, 1f, 0f, 0f)
            };

            // Wires the relay so a change made through levelSettings also raises this object's
            // BubbleCountChangedEvent.
            levelSettings.BubbleCountChangedEvent += OnBubbleCountChanged;
        }

        ~PlaceholderLevelData()
        {
            levelSettings.BubbleCountChangedEvent -= OnBubbleCountChanged;
        }

        void OnBubbleCountChanged(int obj)
        {
            if (BubbleCountChangedEvent != null)
            {
                // Forwards the new count unchanged to the outer event's listeners.
                BubbleCountChangedEvent(obj);
            }
        }

        public ColorRandomizer[] colorRandomizers
        {
            get;
            set;
        }

        public int bubbleCount
        {
            get { return levelSettings.bubbleCount; }
            // Setting here goes through LevelSettings, so the inner event fires and is relayed to
            // the outer one.
            set { levelSettings.bubbleCount = value; }
        }

        public ObservedList<BubbleColorMask> startingBubbles
        {
            // Returns the live list, so changes made through it change the settings directly.
            get { return levelSettings.startingBubbles; }
        }

        public ColorWeightPair[] colorWeights
        {
            // ToArray builds a new array on every read. Replacing an entry of that array does not
            // affect the settings, but the pairs themselves are shared objects.
            get { return levelSettings.colorWeights.ToArray(); }
        }

        public int starScore1 
        {
            get
            {
                return m_starScore1;
            }
            set
            {
                int prevValue = m_starScore1;
                m_starScore1 = value;

                // Each star score follows the same rule: its own event fires only on change.
                if (prevValue != m_starScore1)
                {
                    if (StarScore1ChangedEvent != null)
                    {
                        StarScore1ChangedEvent(m_starScore1);
                    }
                }
            }
        }
        public int starScore2 
        { 
            get
            {
                return m_starScore2;
            }
            set
            {
                int prevValue = m_starScore2;
                m_starScore2 = value;

                if (prevValue != m_starScore2)
                {
                    if (StarScore2ChangedEvent != null)
                    {
                        StarScore2ChangedEvent(m_starScore2);
                    }
                }
            }
        }
        public int starScore3 
        { 
            get
            {
                return m_starScore3;
            }
            set
            {
                int prevValue = m_starScore3;
                m_starScore3 = value;

                if (prevValue != m_starScore3)
                {
                    if (StarScore3ChangedEvent != null)
                    {
                        StarScore3ChangedEvent(m_starScore3);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Serializable color and weight pair whose setters raise an event only when the value changes.
    /// </summary>
    [Serializable]
    public class ColorWeightPair
    {
        private BubbleColorMask m_color;
        private float m_weight;

        public event Action<BubbleColorMask> ColorChangedEvent;
        public event Action<float> WeightChangedEvent;

        public ColorWeightPair(BubbleColorMask color, float weight)
        {
            // The constructor goes through the setters, but no listener can be attached yet, so
            // construction raises nothing.
            this.color = color;
            this.weight = weight;
        }

        /// <summary>
        /// Fires ColorChangedEvent if the value has changed.
        /// </summary>
        public BubbleColorMask color
        {
            get { return m_color; }
            set
            {
                BubbleColorMask prevVal = m_color;
                m_color = value;

                if (prevVal != m_color)
                {
                    if (ColorChangedEvent != null)
                    {
                        ColorChangedEvent(m_color);
                    }
                }
            }
        }

        /// <summary>
        /// Fires WeightChangedEvent if the value has changed.
        /// </summary>
        public float weight
        {
            get { return m_weight; }
            set
            {
                float prevVal = m_weight;
                m_weight = value;

                // The comparison is exact float equality, so any difference, however small, fires
                // the event.
                if (prevVal != m_weight)
                {
                    if (WeightChangedEvent != null)
                    {
                        WeightChangedEvent(m_weight);
                    }
                }
            }
        }
    }

    [Serializable]
    public class BubbleTypeBubbleDataPair
    {
        public int bubbleType;
        public string bubbleData;
    }


}
