/*
 * One catalogue item as read from JSON; the JSON serializer skips prefab, which ItemService fills
 * in after loading.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace QuameVio.Emoji
{
    [Serializable]
    public class ItemData
    {
        public string name;
        public string sku;
        public ItemType itemType;
        public int itemQuantity;
        public int itemCostGems;
        public int itemCostCoins;
        public float itemCostRealMoney;
        [JsonIgnore]
        public GameObject prefab;

        public static ItemData GetClone(ItemData item)
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the original's prefab
            // reference; a null item returns null.
            return item == null ? null : (ItemData)item.MemberwiseClone();
        }
    }
}
