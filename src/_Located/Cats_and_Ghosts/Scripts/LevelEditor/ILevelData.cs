/*
 * What the level editor works with: row count, bubble layout, color randomizers and weights,
 * starting bubbles and three star scores. The bubble count and each star score have their own
 * change event. startingBubbles is an ObservedList, so edits by index or by Add raise its Changed
 * event.
 */
using System;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    public interface ILevelData
    {
        event Action<int> BubbleCountChangedEvent;
        event Action<int> StarScore1ChangedEvent;
        event Action<int> StarScore2ChangedEvent;
        event Action<int> StarScore3ChangedEvent;

        string version { get; }
        int rowCount { get; set; }
        List<BubbleTypeBubbleDataPair> bubbles { get; set; }
        ColorRandomizer[] colorRandomizers { get; }
        int bubbleCount { get; set; }
        ObservedList<BubbleColorMask> startingBubbles { get; }
        ColorWeightPair[] colorWeights { get; }
        int starScore1 { get; set; }
        int starScore2 { get; set; }
        int starScore3 { get; set; }
    }
}
