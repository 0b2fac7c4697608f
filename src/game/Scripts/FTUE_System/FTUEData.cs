/*
 * Describes each tutorial popup as a serializable record and keeps the records in a
 * ScriptableObject list looked up by name. Lookups scan the list in order and return the first
 * matching name, or null and -1 when none match. The database can be written to a file as JSON
 * passed through StringEncryption and read back the same way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Emoji
{
    [System.Serializable]
    public class FTUEData
    {
        public string name;
        public bool useScrim;
        public TargetingScrimType scrimType;
        public bool scrimBlockTarget;
        public Rect scrimTarget;
        public float scrimHold;
        public bool useTextBox;
        public bool bounceTextBox;
        public string textText;
        public Rect textRect;
        public Transform prefab;
        public bool drawer;

    }

    public class FTUEDatabase : ScriptableObject
    {
        public List<FTUEData> popups = new List<FTUEData>();

        public FTUEData GetFTUE(string id)
        {
            for (int i = 0; i < popups.Count; i++)
            {
                if (popups[i].name == id)
                {
                    return popups[i];
                }
            }
            return null;
        }

        public int GetFTUEIndex(string id)
        {
            for (int i = 0; i < popups.Count; i++)
            {
                if (popups[i].name == id)
                {
                    return i;
                }
            }
            return -1;
        }


        public void AddNewPopup()
        {
            popups.Add(new FTUEData());
        }

        public void SaveToJson(string filename)
        {
            string json = JsonUtility.ToJson(this);
            json = StringEncryption.Encrypt(json);
            // ".json" is appended to the given name here, while LoadFromJson reads the name
            // exactly as passed, so a save to "X" must be loaded from "X.json".
            System.IO.File.WriteAllText(filename + ".json", json);
        }

        public void LoadFromJson(string filename)
        {
            string data = System.IO.File.ReadAllText(filename);
            data = StringEncryption.Decrypt(data);
            // FromJsonOverwrite replaces fields on this existing asset instead of creating a new
            // one.
            JsonUtility.FromJsonOverwrite(data, this);
        }

        [ContextMenu("Test JSON Load")]
        public void TestLoadFromJson()
        {
            LoadFromJson("FTUEDatabase.json");
        }
    }
}
