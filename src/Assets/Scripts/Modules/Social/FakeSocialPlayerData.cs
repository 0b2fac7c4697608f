/*
 * Inspector-created profile asset read by MBFakeSocialService to build fake friend scores, names,
 * pictures and level draws.
 */
using UnityEngine;

namespace QuameVio.ServerService
{
    [CreateAssetMenu(fileName = "FakeSocialPlayerData", menuName = "Profile/Create Fake Profile Data", order = 1)]
    public class FakeSocialPlayerData : ScriptableObject
    {
        public string FacebookID;
        public string Name;
        public int Score;
        public Texture2D ProfileImage;
        public int HighestLevelCompleted = 0;
    }
}
