/*
 * The item list is loaded lazily on first access and cached in a static list for the rest of the
 * session. Lookups by name or sku are linear searches over that list. AwardItem changes the saved
 * player data according to item type and then saves once. A missing Items file gives an empty
 * list, so every lookup returns null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Sony;
using UnityEngine;

namespace QuameVio.Emoji
{
    /// <summary>
    /// The catalogue of items (Resources/Items.json) and the awarding of items to the player.
    /// </summary>
    public class ItemService
    {
        private const string ITEMS_FILE = "Items";

        public static readonly ItemService instance = new ItemService();

        private static List<ItemData> s_items;

        private static List<ItemData> Items
        {
            get
            {
                // Only the first access parses the file; every later access returns the same list,
                // so the items handed out are shared and any edit to one is seen by all callers.
                if (s_items == null)
                {
                    TextAsset file = Resources.Load<TextAsset>(ITEMS_FILE);
                    s_items = file != null ? JsonConvert.DeserializeObject<List<ItemData>>(file.text) : new List<ItemData>();
                    // Each item's art (the pack shown by the success popup) is the prefab of its name under Items/.
                    s_items.ForEach(i => i.prefab = Resources.Load<GameObject>("Items/" + i.name));
                }
                return s_items;
            }
        }

        public static ItemData GetItemByName(string itemName)
        {
            // The first match wins if names repeat; a missing name is logged as an error here but
            // not in GetItemBySku, and both return null.
            ItemData item = Items.Find(i => i.name == itemName);
            if (item == null)
            {
                Debug.LogError("ItemService - No item named " + itemName);
            }
            return item;
        }

        public static ItemData GetItemBySku(string sku)
        {
            return Items.Find(i => i.sku == sku);
        }

        /// <summary>
        /// A null item, such as the result of a failed lookup, throws a NullReferenceException
        /// here.
        /// </summary>
        public static int GetQuantity(ItemData item)
        {
            return item.itemQuantity;
        }

        public static void AwardItem(ItemData item, CurrencyEffectorEnum effector)
        {
            PlayerData playerData = SaveService.Instance.playerData;
            // Any other item type changes nothing but still triggers the save below.
            switch (item.itemType)
            {
                case ItemType.Coins:
                    playerData.ReceivedCurrencyTracked(item.itemQuantity, item.name, CurrencyTypeEnum.COINS, false, effector);
                    break;
                case ItemType.Gems:
                    playerData.ReceivedCurrencyTracked(item.itemQuantity, item.name, CurrencyTypeEnum.GEMS, false, effector);
                    break;
                case ItemType.Hearts:
                    playerData.ReceivedCurrencyTracked(item.itemQuantity, item.name, CurrencyTypeEnum.HEARTS, false, effector);
                    break;
                case ItemType.HeartSlots:
                    // Heart slots raise the refill limit directly, without the currency tracking
                    // that coins, gems and hearts go through.
                    playerData.heartsRefillLimit += item.itemQuantity;
                    break;
                case ItemType.Boosters:
                    // A booster item adds its quantity to each of the five free booster counts;
                    // for example, quantity 2 adds 2 timers, 2 superfills, 2 score boosters, 2
                    // double boxes and 2 rainbow queues.
                    AddFreeBoosters(playerData, item.itemQuantity);
                    break;
            }
            SaveService.Instance.Save(false);
        }

        public static CurrencyEffectorEnum ConvertBoosterToSonyAnalyticData(string boosterName)
        {
            // Any other string, including null, falls through to the default BUYRAINBOWQUEUE.
            switch (boosterName)
            {
                case "ExtraTime":
                    return CurrencyEffectorEnum.BUYEXTRATIME;
                case "SuperFill":
                    return CurrencyEffectorEnum.BUYSUPERFILL;
                case "BonusScore":
                    return CurrencyEffectorEnum.BUYBONUSSCORE;
                case "DoubleBoxes":
                    return CurrencyEffectorEnum.BUYDOUBLEBOXES;
                default:
                    return CurrencyEffectorEnum.BUYRAINBOWQUEUE;
            }
        }

        /// <summary>
        /// The only instance method, reached through instance; it adds one of each free booster and
        /// saves.
        /// </summary>
        public void AddBoosters()
        {
            AddFreeBoosters(SaveService.Instance.playerData, 1);
            SaveService.Instance.Save(false);
        }

        private static void AddFreeBoosters(PlayerData playerData, int amount)
        {
            playerData.freeTimers += amount;
            playerData.freeSuperfills += amount;
            playerData.freeScoreBoosters += amount;
            playerData.freeDoubleBoxes += amount;
            playerData.freeRainbowQueues += amount;
        }
    }
}
