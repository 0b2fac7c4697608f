using UnityEngine;
using System.Collections.Generic;
using System;

namespace QuameVio.Emoji
{
    [Serializable]
    public class PlayerLevelData
    {
        public int missionsNeeded;
        public LevelRewardType rewardType;
        public float rewardValue;
        public string rewardDescription;
        public bool drawer; //A bool to track whether the level achievement drawer has been opened yet or not.

        public PlayerLevelData()
        {
            missionsNeeded = 1; //We always want to start at one.
            rewardType = LevelRewardType.None;
            rewardValue = 0;
            rewardDescription = string.Empty;            
        }
    }
	
	public class PlayerLevelDatabase : ScriptableObject
	{
        public List<PlayerLevelData> levels = new List<PlayerLevelData>();
        public int levelCap = 25; 

        public PlayerLevelData missionsNeeded(int currentLevel)
        {
            // currentLevel is 1-based: level 1 reads levels[0]. A level of 0 or one above
            // levels.Count throws.
            return levels[currentLevel-1]; //Arrays start at 0
        }

        /// <summary>
        /// Adds a level to the database.
        /// </summary>
        public void AddNewLevel()
        {
            levels.Add(new PlayerLevelData());
        }

        public void SaveToJson(string filename)
        {
            string json = JsonUtility.ToJson(this);
            // The saved text is encrypted JSON. The .json extension is appended here, while
            // LoadFromJson takes the full file name.
            json = StringEncryption.Encrypt(json);
            System.IO.File.WriteAllText(filename + ".json", json);
        }

        public void LoadFromJson(string filename)
        {
            string json = System.IO.File.ReadAllText(filename);
            json = StringEncryption.Decrypt(json);
            // Fields present in the JSON are overwritten, and fields it lacks keep their current
            // values.
            JsonUtility.FromJsonOverwrite(json, this);
        }

        /// <summary>
        /// Test Load. Button in inspector.
        /// </summary>
        [ContextMenu("Test JSON Load")]
        public void TestLoadFromJson()
        {
            this.LoadFromJson("PlayerLevelDatabase.json");
        }
	}
}
