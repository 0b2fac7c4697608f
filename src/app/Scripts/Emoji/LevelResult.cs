/*
 * Serializable record of one level's index, score and stars.
 */
using System;

namespace QuameVio.Emoji
{
    [Serializable]
    public class LevelResult
    {
        public int levelIndex;
        public int score;
        public int stars;
    }
}
