/*
 * Keeps the player's emoji collection: active emoji definitions read from JSON, rescue progress
 * for each emoji copied to and from SaveService player data, and pools of emojis that can be
 * rolled as rewards on a level. InitService fills the definitions. Two frames later LoadUserData
 * rebuilds progress and the index of emojis by location, and ResetInternalCollectionArray then
 * rebuilds the roll pools, which read that index. During play, PerformEmojiRandomRoll draws from
 * the pools, while CollectEmojis and ProgressEmojis advance progress, raise EmojiUnlockedEvent and
 * write back through SaveUserData. Sticker images go to the custom keyboard service, and textures
 * loaded from Resources are tracked so CleanUpResources can unload them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuameVio.ServerService;
using Utils;

namespace QuameVio.Emoji
{
    /// <summary>
    /// State lives in the dictionaries and lists below; the public methods that change progress end
    /// by calling SaveUserData, which copies that state into SaveService.Instance.playerData.
    /// </summary>
    public class BaseEmojiRescueService : MonoBehaviour, IEmojiRescueService, IAutoInitService, IAutoDestroyService
    {
        /// <summary>
        /// Raised with the emoji's base data each time a collect or progress step leaves its count
        /// at or above the unlock amount, not only on the step that first crosses it.
        /// </summary>
        public event Action<EmojiBaseData> EmojiUnlockedEvent;

        /// <summary>
        /// Fallback textures that LoadEmojiTexture returns when a Resources path fails and
        /// doNotUseDefault is false. The rare one is used only for EmojiTypeEnum.Rare; every other
        /// type gets the common one, as does an emoji whose Id is below zero.
        /// </summary>
        [SerializeField]
        private Texture2D m_defaultRareTexture;
        [SerializeField]
        private Texture2D m_defaultCommonTexture;

        /// <summary>
        /// Cap on distinct emoji ids that PerformEmojiRandomRoll lets onto one level; once
        /// m_emojiTypesOnLevel holds this many, later rolls are repeated until they hit an id
        /// already recorded.
        /// </summary>
        private const int MAX_EMOJI_TYPES_PER_LEVEL = 7;

        /// <summary>
        /// Services fetched lazily by the properties of the same names.
        /// </summary>
        private IDownloadManager m_downloadService;
        private ICustomKeyboard m_keyBoardService;
        private EmojiCharacterService m_characterService;
        /// <summary>
        /// Active emoji definitions keyed by id, filled in InitService. Inactive JSON entries never
        /// appear here, so every lookup on them fails.
        /// </summary>
        private Dictionary<int, EmojiBaseData> m_localEmojiAvailable = new Dictionary<int, EmojiBaseData>();
        /// <summary>
        /// Rescue progress keyed by id. LoadUserData fills it from saved data and adds a fresh
        /// entry for each available emoji that has none.
        /// </summary>
        private Dictionary<int, EmojiRescueData> m_localEmojiRescued = new Dictionary<int, EmojiRescueData>();
        /// <summary>
        /// Available ids grouped by set location, rebuilt at the end of LoadUserData. The location
        /// queries and SetupRandomList read it, so they see nothing before the first load.
        /// </summary>
        private Dictionary<EmojiLocationEnum, List<int>> m_emojiIdByLocation = new Dictionary<EmojiLocationEnum, List<int>>();
        /// <summary>
        /// Emojis collected this level: one entry per collectible box, plus one entry per unit of
        /// gold, hearts or gems. Cleared by ResetInternalCollectionArray and FreeEmojisOnWorld.
        /// </summary>
        private List<EmojiBaseData> m_internalCollectionArray = new List<EmojiBaseData>();
        /// <summary>
        /// Sticker names already written to the keyboard, with static and animated images kept
        /// apart. The whole list is resent on each write.
        /// </summary>
        private List<string> m_keyboardManifestList = new List<string>();
        private List<string> m_keyboardAnimatedManifestList = new List<string>();
        /// <summary>
        /// Distinct emojis rolled for the current level, at most MAX_EMOJI_TYPES_PER_LEVEL long.
        /// </summary>
        private List<EmojiBaseData> m_emojiTypesOnLevel = new List<EmojiBaseData>();
        /// <summary>
        /// Textures obtained through Resources.Load, each recorded once, so CleanUpResources can
        /// unload them.
        /// </summary>
        private List<Texture2D> m_loadedTextures = new List<Texture2D>();
        /// <summary>
        /// Parsed JSON data. Its roll tables and reward bounds drive PerformEmojiRandomRoll and
        /// GetCollectionQuantity.
        /// </summary>
        private EmojiJSONData m_emojiData = new EmojiJSONData();
        /// <summary>
        /// Roll pools, one per emoji type, filled by SetupRandomList from active emojis in the
        /// included locations.
        /// </summary>
        private List<EmojiBaseData> m_commonList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_rareList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_characterCommonList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_characterRareList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_smallGoldList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_largeGoldList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_smallGemList = new List<EmojiBaseData>();
        private List<EmojiBaseData> m_heartList = new List<EmojiBaseData>();

        /// <summary>
        /// Resolved from BaseServiceLoader on first access and cached. A null result is looked up
        /// again on the next access.
        /// </summary>
        private IDownloadManager DownloadService
        {
            get
            {
                if (m_downloadService == null)
                {
                    m_downloadService = BaseServiceLoader.Get.GetService<IDownloadManager>();
                }
                return m_downloadService;
            }
        }

        /// <summary>
        /// Clearing first means a second call replaces the definitions instead of failing on
        /// existing keys. Two active JSON entries with the same Id still make Dictionary.Add throw.
        /// Progress and pools are not built here but two frames later in WaitThenInit.
        /// </summary>
        public void InitService()
        {
            m_localEmojiAvailable.Clear();
            m_emojiData = EmojiJSONData.CreateFromJSON();
            for(int i = 0; i < m_emojiData.EmojisData.Length;i++)
            {
                if(m_emojiData.EmojisData[i].IsActive)
                {
                    m_localEmojiAvailable.Add(m_emojiData.EmojisData[i].Id, EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                }
            }
            // The coroutine runs on this MonoBehaviour. If CleanUpResources stops all coroutines
            // before the two frames pass, progress is never loaded.
            StartCoroutine(WaitThenInit());
        }

        /// <summary>
        /// Reloads progress from SaveService player data and rebuilds the location index,
        /// discarding progress that was not yet saved. The roll pools are left as they are.
        /// </summary>
        public void ForceServerRefresh()
        {
            LoadUserData();
        }

        /// <summary>
        /// LoadUserData must run before ResetInternalCollectionArray. SetupRandomList checks set
        /// sizes through m_emojiIdByLocation, which only LoadUserData fills; with an empty index
        /// every location would look empty and the fallback search would end at the first set.
        /// </summary>
        private IEnumerator WaitThenInit()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            LoadUserData();
            ResetInternalCollectionArray();
        }

        public void DestroyService()
        {
            CleanUpResources();
        }

        /// <summary>
        /// Returns a new list on each call, so adding to or removing from it does not touch the
        /// dictionary.
        /// </summary>
        public List<EmojiBaseData> AvailableEmojis
        {
            get
            {
                return new List<EmojiBaseData>(m_localEmojiAvailable.Values);
            }
        }

        public List<EmojiRescueData> UserEmojiProgress
        {
            get
            {
                return new List<EmojiRescueData>(m_localEmojiRescued.Values);
            }
        }

        /// <summary>
        /// Unknown or inactive ids yield EmojiBaseData.GetDefault() instead of throwing.
        /// </summary>
        public EmojiBaseData GetEmojiData(int id)
        {
            if(m_localEmojiAvailable.ContainsKey(id))
            {
                return m_localEmojiAvailable[id];
            }
            return EmojiBaseData.GetDefault();
        }

        public EmojiRescueData GetUserEmojiProgress(int id)
        {
            if(m_localEmojiRescued.ContainsKey(id))
            {
                return m_localEmojiRescued[id];
            } 
            return EmojiRescueData.GetDefault();
        }

        public bool IsEmojiAvailable(int id)
        {
            return m_localEmojiAvailable.ContainsKey(id);
        }

        /// <summary>
        /// Starts a new level's state: empties the collected list, the distinct-type record and the
        /// pools. SetupRandomList then recomputes the active location and refills the pools.
        /// </summary>
        public void ResetInternalCollectionArray()
        {
            m_internalCollectionArray.Clear();
            m_emojiTypesOnLevel.Clear();
            m_commonList.Clear();
            m_rareList.Clear();
            m_characterCommonList.Clear();
            m_characterRareList.Clear();
            m_smallGoldList.Clear();
            m_largeGoldList.Clear();
            m_smallGemList.Clear();
            m_heartList.Clear();
            SetupRandomList();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller's changes alter the service's own
        /// state.
        /// </summary>
        public List<EmojiBaseData> GetInternalCollectionArray()
        {
            return m_internalCollectionArray;
        }

        /// <summary>
        /// An empty list does nothing and saves nothing. The collectible types (Common,
        /// CharacterCommon, Rare, CharacterRare) each add one to their LevelStats counter, are
        /// appended to the collection and raise AmountRescued. Currency types are summed and
        /// appended afterwards in bulk.
        /// </summary>
        public void CollectEmojis(List<EmojiBaseData> emojiInfoList)
        {
            if(emojiInfoList.Count > 0)
            {
                int gold = 0;
                // Each running total keeps the last emoji of its kind seen, and that emoji is what
                // gets appended once per unit below. Small_Gold and Large_Gold share one total and
                // one template.
                EmojiBaseData goldEmoji = new EmojiBaseData();

                int hearts = 0;
                EmojiBaseData heartEmoji = new EmojiBaseData();

                int gems = 0;
                EmojiBaseData gemEmoji = new EmojiBaseData();
                foreach (EmojiBaseData emojiInfo in emojiInfoList)
                {
                    if (emojiInfo.EmojiType == EmojiTypeEnum.Common || emojiInfo.EmojiType == EmojiTypeEnum.CharacterCommon
                        || emojiInfo.EmojiType == EmojiTypeEnum.Rare || emojiInfo.EmojiType == EmojiTypeEnum.CharacterRare)
                    {
                        switch (emojiInfo.EmojiType)
                        {
                            case EmojiTypeEnum.Common:
                                LevelStats.emojiBoxesCommon += 1;
                                break;
                            case EmojiTypeEnum.CharacterCommon:
                                LevelStats.emojiBoxesCharacterCommon += 1;
                                break;
                            case EmojiTypeEnum.Rare:
                                LevelStats.emojiBoxesRare += 1;
                                break;
                            case EmojiTypeEnum.CharacterRare:
                                LevelStats.emojiBoxesCharacterRare += 1;
                                break;
                        }
                        m_internalCollectionArray.Add(emojiInfo);
                        // An id missing from either dictionary is still appended and counted in
                        // LevelStats, but its progress is untouched and an error is logged.
                        if (m_localEmojiRescued.ContainsKey(emojiInfo.Id) && m_localEmojiAvailable.ContainsKey(emojiInfo.Id))
                        {
                            EmojiRescueData temp = m_localEmojiRescued[emojiInfo.Id];
                            // The value is read, changed and written back so the update is stored
                            // in the dictionary. Example: unlock amount 5 and AmountRescued 4
                            // gives 5; since 5 >= 5, IsUnlocked is set and the event is raised. A
                            // later collection that makes it 6 raises the event again.
                            temp.AmountRescued += 1;
                            m_localEmojiRescued[emojiInfo.Id] = temp;
                            if (m_localEmojiRescued[emojiInfo.Id].AmountRescued >= m_localEmojiAvailable[emojiInfo.Id].GetUnlockAmount())
                            {
                                temp = m_localEmojiRescued[emojiInfo.Id];
                                temp.IsUnlocked = true;
                                m_localEmojiRescued[emojiInfo.Id] = temp;
                                if (EmojiUnlockedEvent != null)
                                {
                                    EmojiUnlockedEvent(emojiInfo);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError(this.GetType() + "::CollectEmoji() - No emoji found with ID number = " + emojiInfo.Id);
                        }
                    }
                    else
                    {
                        switch(emojiInfo.EmojiType)
                        {
                            case EmojiTypeEnum.Heart:
                                heartEmoji = emojiInfo;
                                // GetCollectionQuantity draws a random amount for each box, so two
                                // heart boxes may give different amounts.
                                hearts = hearts + GetCollectionQuantity(emojiInfo.EmojiType);
                                LevelStats.emojiBoxesHearts += 1;
                                break;
                            case EmojiTypeEnum.Large_Gold:
                                goldEmoji = emojiInfo;
                                gold = gold + GetCollectionQuantity(emojiInfo.EmojiType);
                                LevelStats.emojiBoxesLargeCoins += 1;
                                break;
                            case EmojiTypeEnum.Small_Gold:
                                goldEmoji = emojiInfo;
                                gold = gold + GetCollectionQuantity(emojiInfo.EmojiType);
                                LevelStats.emojiBoxesSmallCoins += 1;
                                break;
                            case EmojiTypeEnum.Small_Gem:
                                gemEmoji = emojiInfo;
                                gems = gems + GetCollectionQuantity(emojiInfo.EmojiType);
                                LevelStats.emojiBoxesGems += 1;
                                break;
                        }
                    }
                }

                // These totals are assigned, not added. Each call replaces the totals from any
                // earlier call, and a call with no currency sets them to zero.
                LevelStats.totalCoinBonus = gold;
                LevelStats.totalHeartsBonus = hearts;
                LevelStats.totalGemsBonus = gems;

                // One entry is appended per unit, not per box. Example: two Small_Gold boxes
                // rolling 3 and 4 give gold 7 and append seven copies of the second box's emoji.
                // With gold 0, the blank EmojiBaseData created above is never appended.
                for (int i = 0; i < gold; i++)
                {
                    m_internalCollectionArray.Add(goldEmoji);
                }

                for(int i = 0; i < hearts; i++)
                {
                    m_internalCollectionArray.Add(heartEmoji);
                }

                for(int i = 0; i < gems; i++)
                {
                    m_internalCollectionArray.Add(gemEmoji);
                }

                SaveUserData();
            }
        }

        /// <summary>
        /// Moves ProgressBar, which is tracked separately from AmountRescued, by one per entry; a
        /// list holding the same id twice advances it twice. Reaching the unlock amount unlocks
        /// only the four collectible types, while currency ids still get their bar raised.
        /// </summary>
        public void ProgressEmojis(List<EmojiBaseData> emojiInfoList)
        {
            if (emojiInfoList.Count > 0)
            {
                foreach(EmojiBaseData emojiInfo in emojiInfoList)
                {
                    if (m_localEmojiRescued.ContainsKey(emojiInfo.Id) && m_localEmojiAvailable.ContainsKey(emojiInfo.Id))
                    {
                        EmojiRescueData temp = m_localEmojiRescued[emojiInfo.Id];
                        temp.ProgressBar += 1;
                        m_localEmojiRescued[emojiInfo.Id] = temp;
                        if (m_localEmojiRescued[emojiInfo.Id].ProgressBar >= m_localEmojiAvailable[emojiInfo.Id].GetUnlockAmount())
                        {
                            switch (emojiInfo.EmojiType)
                            {
                                case EmojiTypeEnum.Common:
                                case EmojiTypeEnum.CharacterCommon:
                                case EmojiTypeEnum.Rare:
                                case EmojiTypeEnum.CharacterRare:
                                    {
                                        temp = m_localEmojiRescued[emojiInfo.Id];
                                        temp.IsUnlocked = true;
                                        m_localEmojiRescued[emojiInfo.Id] = temp;
                                        if (EmojiUnlockedEvent != null)
                                        {
                                            EmojiUnlockedEvent(emojiInfo);
                                        }
                                    }
                                    break;
                            }
                        }

                    }
                    else
                    {
                        Debug.LogError(this.GetType() + "::CollectEmoji() - No emoji found with ID number = " + emojiInfo.Id);
                    }
                }

                SaveUserData();
            }  
        }

        /// <summary>
        /// Clamps both counters to the unlock amount when either is over it. Example: unlock amount
        /// 10, AmountRescued 12 and ProgressBar 9 give 10 and 10, so a bar below the cap is raised
        /// to it. Nothing changes when both are at or below the cap. Saves even when the id is
        /// unknown.
        /// </summary>
        public void CapOffCollectedEmojis(int emojiId)
        {
            if(m_localEmojiRescued.ContainsKey(emojiId) && m_localEmojiAvailable.ContainsKey(emojiId))
            {
                EmojiBaseData baseData = m_localEmojiAvailable[emojiId];
                if (m_localEmojiRescued[emojiId].AmountRescued > baseData.GetUnlockAmount() || m_localEmojiRescued[emojiId].ProgressBar > baseData.GetUnlockAmount())
                {
                    EmojiRescueData temp = m_localEmojiRescued[emojiId];
                    temp.AmountRescued = baseData.GetUnlockAmount();
                    temp.ProgressBar = temp.AmountRescued;
                    m_localEmojiRescued[emojiId] = temp;
                }
            }
            else
            {
                Debug.LogError(this.GetType() + "::CollectEmoji() - No emoji found with ID number = " + emojiId);
            }
            SaveUserData();
        }

        /// <summary>
        /// Only ids with progress entries are marked. The flag is saved before the sticker is
        /// pushed, and LoadUserData sends flagged emojis to the keyboard again on every load.
        /// </summary>
        public void PlayedCollectionAnimation(int id)
        {
            if(m_localEmojiRescued.ContainsKey(id))
            {
                EmojiRescueData temp = m_localEmojiRescued[id];
                temp.DidPlayCollectionAnimation = true;
                m_localEmojiRescued[id] = temp;
                SaveUserData();
                SendThisEmojiToTheKeyboard(id);
            }
        }

        /// <summary>
        /// Copies each progress entry into a new list on playerData.emojiSavedData. With no
        /// entries, the saved list is left as it was rather than being replaced by an empty one.
        /// </summary>
        private void SaveUserData()
        {
            List<EmojiRescueData> array = new List<EmojiRescueData>();
            if (m_localEmojiRescued.Count > 0)
            {
                foreach (var item in m_localEmojiRescued)
                {
                    array.Add(EmojiRescueData.GetClone(item.Value));
                }
            }
            if (array.Count > 0)
            {
                SaveService.Instance.playerData.emojiSavedData = new List<EmojiRescueData>(array);
            }
        }

        /// <summary>
        /// Rebuilds progress from saved data. For a repeated id the first entry wins and later ones
        /// are logged and skipped. Saved ids that are not among the available emojis are kept as
        /// well. Each available emoji without saved progress then gets a fresh entry, and the
        /// location index is rebuilt.
        /// </summary>
        private void LoadUserData()
        {
            m_localEmojiRescued.Clear();
            // Wraps the saved list in a new one; a null emojiSavedData makes this List constructor
            // throw.
            List<EmojiRescueData> array = new List<EmojiRescueData>(SaveService.Instance.playerData.emojiSavedData);
            if (array.Count > 0)
            {
                for (int i = 0; i < array.Count; i++)
                {
                    if (!m_localEmojiRescued.ContainsKey(array[i].Id))
                    {
                        m_localEmojiRescued.Add(array[i].Id, EmojiRescueData.GetClone(array[i]));
                    }
                    else
                    {
                        Debug.LogError(this.GetType() + "::LoadUserData() - Duplicate emojiId found - " + m_localEmojiRescued[array[i].Id].ToString());
                    }
                }
            }

            if (m_localEmojiAvailable.Count > 0)
            {
                foreach (var item in m_localEmojiAvailable)
                {
                    if (!m_localEmojiRescued.ContainsKey(item.Key))
                    {
                        m_localEmojiRescued.Add(item.Key, EmojiRescueData.CreateBasedOffBaseData(item.Value));
                    }
                    // One emoji can be sent up to four times here, once for the animation flag and
                    // once per matching set. SendThisEmojiToTheKeyboard asks
                    // KeyboardService.HasThisImage before writing.
                    if (m_localEmojiRescued[item.Key].DidPlayCollectionAnimation)
                    {
                        SendThisEmojiToTheKeyboard(item.Key);
                    }
                    // A level of 1 or more on any of these three sets sends every emoji of that
                    // set, whether or not it was rescued.
                    if (SaveService.Instance.playerData.hiFiveLevel >= 1)
                    {
                        if (item.Value.EmojiSetLocation == EmojiLocationEnum.HiFive)
                        {
                            SendThisEmojiToTheKeyboard(item.Key);
                        }
                    }
                    if (SaveService.Instance.playerData.geneLevel >= 1)
                    {
                        if (item.Value.EmojiSetLocation == EmojiLocationEnum.Gene)
                        {
                            SendThisEmojiToTheKeyboard(item.Key);
                        }
                    }
                    if(SaveService.Instance.playerData.jailBreakLevel >= 1)
                    {
                        if(item.Value.EmojiSetLocation == EmojiLocationEnum.JailBreak)
                        {
                            SendThisEmojiToTheKeyboard(item.Key);
                        }
                    }
                }
            }

            // Only available ids are indexed, so saved progress for other ids cannot be reached
            // through the location queries.
            m_emojiIdByLocation.Clear();
            foreach (var emojiBaseData in m_localEmojiAvailable)
            {
                if(m_emojiIdByLocation.ContainsKey(emojiBaseData.Value.EmojiSetLocation))
                {
                    m_emojiIdByLocation[emojiBaseData.Value.EmojiSetLocation].Add(emojiBaseData.Key);
                }
                else
                {
                    List<int> newList = new List<int>();
                    newList.Add(emojiBaseData.Key);
                    m_emojiIdByLocation.Add(emojiBaseData.Value.EmojiSetLocation, newList);
                }
            }
        }

        /// <summary>
        /// Repeats up to 200 times until a candidate passes the per-level limit. rollType only
        /// picks which table to roll: None, Common, CharacterCommon and Small_Gold use the common
        /// roll, and the rare types use the rare roll. That roll names the type actually drawn,
        /// which can differ from rollType.
        /// </summary>
        public EmojiBaseData PerformEmojiRandomRoll(EmojiTypeEnum rollType)
        {
            bool uniqueToThisLevel = true;// default to true since many times you may not have one at all.
            int badLoopProtection = 200;
            EmojiBaseData emojiBaseData = EmojiBaseData.GetDefault();
            do
            {
                badLoopProtection = badLoopProtection - 1;

                EmojiTypeEnum selectedEmojiType = EmojiTypeEnum.None;
                switch (rollType)
                {
                    case EmojiTypeEnum.None:
                    case EmojiTypeEnum.Common:
                    case EmojiTypeEnum.CharacterCommon:
                    case EmojiTypeEnum.Small_Gold:
                        selectedEmojiType = m_emojiData.GetTypeBasedOnCommonRandomRoll();
                        break;
                    case EmojiTypeEnum.Rare:
                    case EmojiTypeEnum.CharacterRare:
                    case EmojiTypeEnum.Large_Gold:
                    case EmojiTypeEnum.Small_Gem:
                    case EmojiTypeEnum.Heart:
                        selectedEmojiType = m_emojiData.GetTypeBasedOnRareRandomRoll();
                        break;
                    default:
                        Debug.LogError(this.GetType() + "::PerformEmojiRandomRoll() - Unsupported Emoji type.  Should be fixed.");
                        break;
                }
                // Common and character-common candidates are chosen by a rolled subtype, taking
                // the last pool entry with that subtype. The other types pick evenly with
                // Random.Range(0, Count), whose int upper bound is exclusive. An empty pool or an
                // unmatched subtype leaves the candidate as it was.
                switch (selectedEmojiType)
                {
                    case EmojiTypeEnum.CharacterCommon:
                        EmojiSubTypeEnum emojiSubType = m_emojiData.GetSubTypeForCharacterCommon();
                        if (m_characterCommonList.Count > 0)
                        {
                            for(int i = 0; i < m_characterCommonList.Count; i++)
                            {
                                if(m_characterCommonList[i].EmojiSubType == emojiSubType)
                                {
                                    emojiBaseData = EmojiBaseData.GetClone(m_characterCommonList[i]);
                                }
                            }
                        }
                        break;
                    case EmojiTypeEnum.CharacterRare:
                        if (m_characterRareList.Count > 0)
                        {
                            emojiBaseData = EmojiBaseData.GetClone(m_characterRareList[UnityEngine.Random.Range(0, m_characterRareList.Count)]);
                        }
                        break;
                    case EmojiTypeEnum.Common:
                        emojiSubType = m_emojiData.GetSubTypeForNonCharacterCommon();
                        if (m_commonList.Count > 0)
                        {
                            for (int i = 0; i < m_commonList.Count; i++)
                            {
                                if (m_commonList[i].EmojiSubType == emojiSubType)
                                {
                                    emojiBaseData = EmojiBaseData.GetClone(m_commonList[i]);
                                }
                            }
                        }
                        break;
                    case EmojiTypeEnum.Rare:
                        if (m_rareList.Count > 0)
                        {
                            emojiBaseData = EmojiBaseData.GetClone(m_rareList[UnityEngine.Random.Range(0, m_rareList.Count)]);
                        }
                        break;
                    case EmojiTypeEnum.Heart:
                        if (m_heartList.Count > 0)
                        {
                            emojiBaseData = EmojiBaseData.GetClone(m_heartList[UnityEngine.Random.Range(0, m_heartList.Count)]);
                        }
                        break;
                    case EmojiTypeEnum.Large_Gold:
                        if (m_largeGoldList.Count > 0)
                        {
                            emojiBaseData = EmojiBaseData.GetClone(m_largeGoldList[UnityEngine.Random.Range(0, m_largeGoldList.Count)]);
                        }
                        break;
                    case EmojiTypeEnum.Small_Gold:
                        if (m_smallGoldList.Count > 0)
                        {
                            emojiBaseData = EmojiBaseData.GetClone(m_smallGoldList[UnityEngine.Random.Range(0, m_smallGoldList.Count)]);
                        }
                        break;
                    case EmojiTypeEnum.Small_Gem:
                        if (m_smallGemList.Count > 0)
                        {
                            emojiBaseData = EmojiBaseData.GetClone(m_smallGemList[UnityEngine.Random.Range(0, m_smallGemList.Count)]);
                        }
                        break;
                }

                // Below the limit, any candidate is accepted and its id is recorded once. At the
                // limit, only ids already recorded pass. Example: with 7 ids recorded, a roll of
                // an eighth id sets uniqueToThisLevel false and the loop rolls again.
                if (emojiBaseData.EmojiType != EmojiTypeEnum.None)
                {
                    if (m_emojiTypesOnLevel.Count < MAX_EMOJI_TYPES_PER_LEVEL)
                    {
                        if (!m_emojiTypesOnLevel.Exists(e => e.Id == emojiBaseData.Id))
                        {
                            m_emojiTypesOnLevel.Add(EmojiBaseData.GetClone(emojiBaseData));
                        }
                        uniqueToThisLevel = true;
                    }
                    else
                    {
                        bool matchFound = false;
                        for (int i = 0; i < m_emojiTypesOnLevel.Count; i++)
                        {
                            if (m_emojiTypesOnLevel[i].Id == emojiBaseData.Id)
                            {
                                matchFound = true;
                                i = m_emojiTypesOnLevel.Count + 1; // force loop break
                            }
                        }
                        uniqueToThisLevel = matchFound;
                    }
                }
                else
                {
                    // A candidate of type None is rejected, and the loop rolls again until the 200
                    // tries run out.
                    uniqueToThisLevel = false;
                }
            } while (!uniqueToThisLevel && badLoopProtection > 0);

            // After the tries run out, the last candidate is returned anyway, even if it breaks
            // the per-level limit; an Id below zero is only logged.
            if(emojiBaseData.Id < 0)
            {
                Debug.LogError(this.GetType() + "::PerformEmojiRandomRoll() - Has returned default data.  This means something was not setup correctly.  Maybe SetupRandomList() was not called?");
            }

            return emojiBaseData;
        }

        /// <summary>
        /// Returns sprites built from the in-game textures (isSticker false) that LoadEmojiTexture
        /// returns directly. A missing texture gives a single sprite made from the fallback.
        /// </summary>
        public Sprite[] LoadInGameSprite(EmojiBaseData emojiInfo, Action<Sprite[]> setImage)
        {
            Texture2D[] textureArray = LoadEmojiTexture(emojiInfo, false, new Action<Texture2D[]>((texList) =>
            {
                setImage(CreateSpriteList(texList));
            }));
            return CreateSpriteList(textureArray);
        }

        public Sprite[] LoadInGameSprite(int id, Action<Sprite[]> setImage)
        {
            EmojiBaseData emojiInfo = GetEmojiData(id);
            return LoadInGameSprite(emojiInfo, setImage);
        }

        /// <summary>
        /// The sprite covers the whole texture with its pivot at the centre. A null texture gives a
        /// null sprite, so the array stays the same length as the textures.
        /// </summary>
        private Sprite TexToSprite(Texture2D tex)
        {
            if(tex != null)
            {
                return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        /// <summary>
        /// A null or empty texture array gives an empty sprite array, never null.
        /// </summary>
        private Sprite[] CreateSpriteList(Texture2D[] tex)
        {
            List<Sprite> spriteList = new List<Sprite>();
            if(tex != null && tex.Length > 0)
            {
                for (int i = 0; i < tex.Length; i++)
                {
                    spriteList.Add(TexToSprite(tex[i]));
                }

            }
            return spriteList.ToArray();
        }

        private void SendThisEmojiToTheKeyboard(int id)
        {
            EmojiBaseData emojiInfo = GetEmojiData(id);
            SendThisEmojiToTheKeyboard(emojiInfo);
        }

        /// <summary>
        /// Skips the free sticker and any image the keyboard already has. An animated sticker first
        /// tries the raw .apng file from StreamingAssets. Otherwise the first frame of the sticker
        /// texture is encoded as PNG, so an animated emoji without an .apng reaches the keyboard as
        /// a still image.
        /// </summary>
        private void SendThisEmojiToTheKeyboard(EmojiBaseData emojiInfo)
        {
            string stickerName = emojiInfo.StickerTextureName;

            if (stickerName != EmojiJSONData.FREE_EMOJI_STICKER && !KeyboardService.HasThisImage(stickerName, emojiInfo.IsAnimated, EmojiServiceLoader.IsRALRENOR))
            {
                bool hasSavedData = false;
                if (emojiInfo.IsAnimated)
                {
                    // The file is read whole into memory. If no file is there, the texture path
                    // below is used.
                    string path = Application.streamingAssetsPath + "/" + emojiInfo.StickerTextureName + ".apng";
                    if (System.IO.File.Exists(path))
                    {
                        SaveTextureToNativePlugin(System.IO.File.ReadAllBytes(path), stickerName, emojiInfo.IsAnimated);
                        hasSavedData = true;
                    }
                }

                if (!hasSavedData)
                {
                    // doNotUseDefault true makes a missing texture fall back to the Resources
                    // sticker placeholder rather than the serialized defaults. EncodeToPNG throws
                    // UnityException on a texture that is not readable, and the catch logs it.
                    Texture2D[] textureArray = LoadEmojiTexture(emojiInfo, true, new Action<Texture2D[]>((thisTexture) =>
                    {
                        SaveTextureToNativePlugin(thisTexture[0].EncodeToPNG(), stickerName, emojiInfo.IsAnimated);
                    }), true);
                    if (textureArray != null && textureArray.Length > 0)
                    {
                        try
                        {
                            SaveTextureToNativePlugin(textureArray[0].EncodeToPNG(), stickerName, emojiInfo.IsAnimated);
                        }
                        catch (UnityException)
                        {
                            Debug.LogError("Sticker texture is not read/write enabled. - " + stickerName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the bytes under the sticker name, then adds the name to the matching manifest
        /// once and resends the whole manifest. A UnityException from these keyboard calls is
        /// logged; if the write itself throws, the manifest is not updated.
        /// </summary>
        private void SaveTextureToNativePlugin(byte[] bytes, string stickerName, bool isAnimated)
        {
            try
            {
                KeyboardService.WriteImageToDefaults(bytes.Length, bytes, stickerName, isAnimated, EmojiServiceLoader.IsRALRENOR);
                if (isAnimated)
                {
                    if (!m_keyboardAnimatedManifestList.Contains(stickerName))
                    {
                        m_keyboardAnimatedManifestList.Add(stickerName);
                    }
                    KeyboardService.SetAnimatedManifestList(m_keyboardAnimatedManifestList, EmojiServiceLoader.IsRALRENOR);
                }
                else
                {
                    if (!m_keyboardManifestList.Contains(stickerName))
                    {
                        m_keyboardManifestList.Add(stickerName);
                    }
                    KeyboardService.SetManifestList(m_keyboardManifestList, EmojiServiceLoader.IsRALRENOR);
                }
            }
            catch (UnityException)
            {
                Debug.LogError("Sticker texture is not read/write enabled. - " + stickerName);
            }
        }

        /// <summary>
        /// Builds one Resources path per frame in the form Emojis/&lt;set location&gt;/&lt;texture
        /// name&gt;. Stickers use StickerTextureName and in-game images use InGameTextureName.
        /// Animated emojis append the 1-based frame number, formatted by
        /// StringTools.IntToPaddedString with width 3: the first pass of the loop asks for 1, the
        /// second for 2.
        /// </summary>
        public Texture2D[] LoadEmojiTexture(EmojiBaseData emojiInfo, bool isSticker, Action<Texture2D[]> setImage, bool doNotUseDefault = false)
        {
            List<Texture2D> textureArray = new List<Texture2D>();
            if (emojiInfo.Id < 0)
            {
                Debug.LogWarning("Emoji id < 0 does not exists.  Please check your data. - " + this.GetType() + "::LoadEmojiTexture(" + emojiInfo.ToString() + ")");
                return new Texture2D[] { m_defaultCommonTexture };
            }

            bool isAnimated = emojiInfo.IsAnimated;
            int totalFrameCount = emojiInfo.NumOfFrames;
            // A frame count of zero or less still loads one frame.
            if (totalFrameCount < 1)
            {
                totalFrameCount = 1;
            }

            for (int i = 0; i < totalFrameCount; i++)
            {
                string path = string.Empty;
                if (isSticker)
                {
                    if (isAnimated)
                    {
                        path = "Emojis/" + emojiInfo.EmojiSetLocation.ToString() + "/" + emojiInfo.StickerTextureName + StringTools.IntToPaddedString((i + 1), 3);
                    }
                    else
                    {
                        path = "Emojis/" + emojiInfo.EmojiSetLocation.ToString() + "/" + emojiInfo.StickerTextureName;
                    }
                }
                else
                {
                    if (isAnimated)
                    {
                        path = "Emojis/" + emojiInfo.EmojiSetLocation.ToString() + "/" + emojiInfo.InGameTextureName + StringTools.IntToPaddedString((i + 1), 3);
                    }
                    else
                    {
                        path = "Emojis/" + emojiInfo.EmojiSetLocation.ToString() + "/" + emojiInfo.InGameTextureName;
                    }
                }
                Texture2D selectedTexture = Resources.Load<Texture2D>(path);
                // Any missing frame ends the whole load and returns a single fallback texture,
                // dropping the frames already loaded. An animated emoji therefore gets either all
                // its frames or one image.
                if (selectedTexture == null)
                {
                    if (doNotUseDefault)
                    {
                        if (isSticker)
                        {
                            path = "Emojis/DefaultSticker";
                        }
                        else
                        {
                            path = "Emojis/DefaultInGame";
                        }
                        selectedTexture = Resources.Load<Texture2D>(path);
                        // The placeholder is not added to m_loadedTextures, so CleanUpResources
                        // does not unload it. It is null if that resource is absent.
                        return new Texture2D[] { selectedTexture };
                    }
                    if (emojiInfo.EmojiType == EmojiTypeEnum.Rare)
                    {
                        return new Texture2D[] { m_defaultRareTexture };
                    }
                    else
                    {
                        return new Texture2D[] { m_defaultCommonTexture };
                    }
                }
                // Each loaded texture is recorded once for later unloading.
                if (!m_loadedTextures.Contains(selectedTexture))
                {
                    m_loadedTextures.Add(selectedTexture);
                }
                textureArray.Add(selectedTexture);
            }

            return textureArray.ToArray();
        }

        public Texture2D[] LoadEmojiTexture(int id, bool isSticker, Action<Texture2D[]> setImage, bool doNotUseDefault = false)
        {
            EmojiBaseData emojiInfo = GetEmojiData(id);
            return LoadEmojiTexture(emojiInfo, isSticker, setImage, doNotUseDefault);
        }

        /// <summary>
        /// Stops this object's coroutines, including a WaitThenInit that has not finished, then
        /// unloads each tracked texture. The list is walked from the end so RemoveAt never shifts
        /// entries not yet visited. Textures still shown elsewhere are unloaded too.
        /// </summary>
        public void CleanUpResources()
        {
            StopAllCoroutines();

            if (m_loadedTextures.Count > 0)
            {
                for (int i = m_loadedTextures.Count - 1; i >= 0; i--)
                {
                    Texture2D temp = m_loadedTextures[i];
                    m_loadedTextures.RemoveAt(i);
                    if (temp != null)
                    {
                        Resources.UnloadAsset(temp);
                    }
                }
            }
            m_loadedTextures.Clear();
        }

        /// <summary>
        /// Drops the level's collected list. Progress already recorded by CollectEmojis stays and
        /// is saved again.
        /// </summary>
        public void FreeEmojisOnWorld()
        {
            m_internalCollectionArray.Clear();
            SaveUserData();
        }


        /// <summary>
        /// Character types ask the character service using the character mapped from the set
        /// location. Non-character collectibles ask by location. Currency and any other type need
        /// 0.
        /// </summary>
        public int GetCollectionRequirement(EmojiBaseData emojiInfo)
        {
            switch (emojiInfo.EmojiType)
            {
                case EmojiTypeEnum.CharacterCommon:
                case EmojiTypeEnum.CharacterRare:
                    return CharacterService.GetCharacterEmojiRequirement(EmojiLocationEnumHelpers.LocationToCharacterEnum(emojiInfo.EmojiSetLocation), emojiInfo.EmojiSubType);
                case EmojiTypeEnum.Common:
                case EmojiTypeEnum.Rare:
                    return CharacterService.GetLocationEmojiRequirement(emojiInfo.EmojiSetLocation, emojiInfo.EmojiSubType);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Currency types draw between their low and high bounds with the int Random.Range, whose
        /// high bound is exclusive: low 5 and high 10 give 5 to 9, and equal bounds give that
        /// value. Any other type gives 1.
        /// </summary>
        public int GetCollectionQuantity(EmojiTypeEnum emojiType)
        {
            int quantity = 1;
            switch(emojiType)
            {
                case EmojiTypeEnum.Heart:
                    quantity = UnityEngine.Random.Range(m_emojiData.RareBoxHeartRewardLow, m_emojiData.RareBoxHeartRewardHigh);
                    break;
                case EmojiTypeEnum.Small_Gold:
                    quantity = UnityEngine.Random.Range(m_emojiData.CommonBoxGoldRewardLow, m_emojiData.CommonBoxGoldRewardHigh);
                    break;
                case EmojiTypeEnum.Large_Gold:
                    quantity = UnityEngine.Random.Range(m_emojiData.RareBoxGoldRewardLow, m_emojiData.RareBoxGoldRewardHigh);
                    break;
                case EmojiTypeEnum.Small_Gem:
                    quantity = UnityEngine.Random.Range(m_emojiData.RareBoxGemsRewardLow, m_emojiData.RareBoxGemsRewardHigh);
                    break;
            }
            return quantity;
        }

        /// <summary>
        /// Returns clones in index order. An unknown location, or a call before LoadUserData builds
        /// the index, gives an empty list.
        /// </summary>
        public List<EmojiBaseData> GetAllEmojisBaseDataAtLocation(EmojiLocationEnum location)
        {
            List<EmojiBaseData> returnArray = new List<EmojiBaseData>();
            if(m_emojiIdByLocation.ContainsKey(location))
            {
                for(int i = 0; i < m_emojiIdByLocation[location].Count; i++)
                {
                    if (m_localEmojiAvailable.ContainsKey(m_emojiIdByLocation[location][i]))
                    {
                        returnArray.Add(EmojiBaseData.GetClone(m_localEmojiAvailable[m_emojiIdByLocation[location][i]]));
                    }
                }
            }
            return returnArray;
        }

        /// <summary>
        /// Only ids with progress entries are included, so the result can be shorter than the
        /// base-data list for the same location.
        /// </summary>
        public List<EmojiRescueData> GetAllEmojisRescueDataAtLocation(EmojiLocationEnum location)
        {
            List<EmojiRescueData> returnArray = new List<EmojiRescueData>();
            if (m_emojiIdByLocation.ContainsKey(location))
            {
                for (int i = 0; i < m_emojiIdByLocation[location].Count; i++)
                {
                    if (m_localEmojiRescued.ContainsKey(m_emojiIdByLocation[location][i]))
                    {
                        returnArray.Add(EmojiRescueData.GetClone(m_localEmojiRescued[m_emojiIdByLocation[location][i]]));
                    }
                }
            }
            return returnArray;
        }

        /// <summary>
        /// Only the eight listed sets are checked; any other location is logged and returns false.
        /// A set with no progress entries gives an empty list and counts as complete.
        /// </summary>
        public bool IsSetComplete(EmojiLocationEnum location)
        {
            bool dataOk = false;
            switch (location)
            {
                case EmojiLocationEnum.HiFive:
                case EmojiLocationEnum.Gene:
                case EmojiLocationEnum.JailBreak:
                case EmojiLocationEnum.Textopolis:
                case EmojiLocationEnum.Animals:
                case EmojiLocationEnum.Food:
                case EmojiLocationEnum.Technology:
                case EmojiLocationEnum.Music:
                    dataOk = true;
                    break;
                default:
                    dataOk = false;
                    break;
            }
            if (dataOk)
            {
                bool completed = true;
                List<EmojiRescueData> rescueInfo = GetAllEmojisRescueDataAtLocation(location);
                for(int i = 0; i < rescueInfo.Count; i++)
                {
                    if(!rescueInfo[i].IsUnlocked)
                    {
                        completed = false;
                    }
                }
                return completed;
            }
            Debug.LogError(this.GetType()+ "::IsSetComplete(" + location + ") - Set is not supported by this function.");
            return false;
        }

        /// <summary>
        /// Goodies, HiFive and Textopolis are always unlocked. The four ordered sets unlock by
        /// their position against the active location: if the active location's index is 2, any of
        /// them at index 0 to 2 is unlocked. Gene needs player level 5 and JailBreak needs level
        /// 11. Any other location is logged and returns false.
        /// </summary>
        public bool IsSetUnlocked(EmojiLocationEnum location)
        {
            int locationIndexToTest = EmojiLocationEnumHelpers.GetIndexOfLocationEmojiSetsOnly(location);
            int currentLocationIndex = EmojiLocationEnumHelpers.GetIndexOfLocationEmojiSetsOnly(SaveService.Instance.playerData.activeLocation);
            switch(location)
            {
                case EmojiLocationEnum.Goodies:
                case EmojiLocationEnum.HiFive:
                case EmojiLocationEnum.Textopolis:
                    return true;
                case EmojiLocationEnum.Animals:
                case EmojiLocationEnum.Food:
                case EmojiLocationEnum.Technology:
                case EmojiLocationEnum.Music:
                    if(locationIndexToTest <= currentLocationIndex)
                    {
                        return true;
                    }
                    return false;
                case EmojiLocationEnum.Gene:
                    if(SaveService.Instance.playerData.playerLevel >= 5)
                    {
                        return true;
                    }
                    return false;
                case EmojiLocationEnum.JailBreak:
                    if (SaveService.Instance.playerData.playerLevel >= 11)
                    {
                        return true;
                    }
                    return false;
            }
            Debug.LogError(this.GetType() + "::IsSetUnlocked(" + location + ") - Set is not supported by this function.");
            return false;
        }

        /// <summary>
        /// Sets each progress entry in the set to its unlock amount and to unlocked, then saves.
        /// EmojiUnlockedEvent is not raised and no stickers are sent to the keyboard.
        /// </summary>
        public void DebugFillAll(EmojiLocationEnum location)
        {
            List<EmojiBaseData> array = GetAllEmojisBaseDataAtLocation(location);
            for (int i = 0; i < array.Count;i++)
            {
                if(m_localEmojiRescued.ContainsKey(array[i].Id))
                {
                    EmojiRescueData temp = m_localEmojiRescued[array[i].Id];
                    int unlockAmount = m_localEmojiAvailable[array[i].Id].GetUnlockAmount();
                    temp.AmountRescued = unlockAmount;
                    temp.ProgressBar = unlockAmount;
                    temp.IsUnlocked = true;
                    m_localEmojiRescued[array[i].Id] = temp;
                }
            }
            SaveUserData();
        }

        /// <summary>
        /// Clears the progress of each emoji in the set except its id, then saves.
        /// </summary>
        public void ResetEmojiSetUserProgress(EmojiLocationEnum location)
        {
            List<EmojiBaseData> array = GetAllEmojisBaseDataAtLocation(location);
            for (int i = 0; i < array.Count; i++)
            {
                if (m_localEmojiRescued.ContainsKey(array[i].Id))
                {
                    EmojiRescueData temp = m_localEmojiRescued[array[i].Id];
                    temp.ResetDataButNotId();
                    m_localEmojiRescued[array[i].Id] = temp;
                }
            }
            SaveUserData();
        }

        /// <summary>
        /// Picks the active location from the saved completed index and fills the roll pools from
        /// it, from Goodies and from the character sets. It writes activeLocation back into player
        /// data, so it changes saved state as well as the pools.
        /// </summary>
        private void SetupRandomList()
        {
            int locationIndex = 0;
            locationIndex = SaveService.Instance.playerData.completedLocationIndex;
            // Clamps the completed index to the unlock order. Example: with four entries in the
            // order, an index of 6 becomes 3 and a negative index becomes 0.
            if (locationIndex > EmojiLocationEnumHelpers.GetLocationUnlockOrder.Length -1)
            {
                SaveService.Instance.playerData.activeLocation = EmojiLocationEnumHelpers.GetLocationUnlockOrder[EmojiLocationEnumHelpers.GetLocationUnlockOrder.Length - 1];
                locationIndex = EmojiLocationEnumHelpers.GetLocationUnlockOrder.Length - 1;
            }
            else if (locationIndex < 0)
            {
                SaveService.Instance.playerData.activeLocation = EmojiLocationEnumHelpers.GetLocationUnlockOrder[0];
                locationIndex = 0;
            }
            else
            {
                SaveService.Instance.playerData.activeLocation = EmojiLocationEnumHelpers.GetLocationUnlockOrder[locationIndex];
            }

            //Collect data
            if (GetAllEmojisBaseDataAtLocation(SaveService.Instance.playerData.activeLocation).Count <= 0)
            {
                // If the chosen set has no available emojis, steps back through the unlock order
                // to the nearest earlier set that has some. Example: index 3 empty, 2 empty and 1
                // with emojis gives order[1]. Reaching index 0 stops there even if that set is
                // empty too.
                bool keepTesting = true;
                do
                {
                    locationIndex--;
                    if (locationIndex < 0)
                    {
                        locationIndex = 0;
                        keepTesting = false;
                    }
                    SaveService.Instance.playerData.activeLocation = EmojiLocationEnumHelpers.GetLocationUnlockOrder[locationIndex];
                    int testCount = GetAllEmojisBaseDataAtLocation(SaveService.Instance.playerData.activeLocation).Count;
                    if(testCount > 0)
                    {
                        keepTesting = false;
                    }
                }
                while (keepTesting);
            }
            // Locations whose emojis may be rolled: Goodies, the active location, and the set of
            // each active character whose level is 0 or higher. A location may be listed twice,
            // which only repeats a match test.
            List<EmojiLocationEnum> locationToBeIncluded = new List<EmojiLocationEnum>();
            locationToBeIncluded.Add(EmojiLocationEnum.Goodies);
            locationToBeIncluded.Add(SaveService.Instance.playerData.activeLocation);
            for (int i = 0; i < CharacterEnumHelpers.AllActiveCharacters.Length; i++)
            {
                if(CharacterService.GetCharacterLevel(CharacterEnumHelpers.AllActiveCharacters[i]) >= 0)
                {
                    locationToBeIncluded.Add(EmojiLocationEnumHelpers.CharacterToLocation(CharacterEnumHelpers.AllActiveCharacters[i]));
                }
            }
            m_commonList.Clear();
            m_rareList.Clear();
            m_characterCommonList.Clear();
            m_characterRareList.Clear();
            m_smallGoldList.Clear();
            m_largeGoldList.Clear();
            m_smallGemList.Clear();
            m_heartList.Clear();

            for (int i = 0; i < m_emojiData.EmojisData.Length; i++)
            {
                if (m_emojiData.EmojisData[i].IsActive)
                {
                    bool isInValidLocation = false;
                    for(int j = 0; j < locationToBeIncluded.Count; j++)
                    {
                        if(m_emojiData.EmojisData[i].EmojiSetLocation == locationToBeIncluded[j])
                        {
                            isInValidLocation = true;
                        }
                    }
                    if (isInValidLocation)
                    {
                        // Character-common and character-rare emojis join only when their set maps
                        // to the active character, so the included sets of other characters add no
                        // character types. Plain and currency types join from any included
                        // location.
                        switch (m_emojiData.EmojisData[i].EmojiType)
                        {
                            case EmojiTypeEnum.CharacterCommon:
                                if(EmojiLocationEnumHelpers.LocationToCharacterEnum(m_emojiData.EmojisData[i].EmojiSetLocation) == SaveService.Instance.playerData.activeCharacter)
                                {
                                    m_characterCommonList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                }
                                break;
                            case EmojiTypeEnum.CharacterRare:
                                if (EmojiLocationEnumHelpers.LocationToCharacterEnum(m_emojiData.EmojisData[i].EmojiSetLocation) == SaveService.Instance.playerData.activeCharacter)
                                {
                                    m_characterRareList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                }
                                break;
                            case EmojiTypeEnum.Common:
                                m_commonList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                break;
                            case EmojiTypeEnum.Rare:
                                m_rareList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                break;
                            case EmojiTypeEnum.Heart:
                                m_heartList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                break;
                            case EmojiTypeEnum.Small_Gold:
                                m_smallGoldList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                break;
                            case EmojiTypeEnum.Large_Gold:
                                m_largeGoldList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                break;
                            case EmojiTypeEnum.Small_Gem:
                                m_smallGemList.Add(EmojiBaseData.GetClone(m_emojiData.EmojisData[i]));
                                break;
                        }
                    }
                }
            }

            // Each empty pool logs an error; setting debugList to true also prints the contents of
            // the pools that are not empty.
            bool debugList = false;
            if (m_commonList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - Common list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Common list ****");
                for (int i = 0; i < m_commonList.Count; i++)
                {
                    Debug.Log(m_commonList[i].ToString());
                }
            }

            if (m_rareList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - Rare list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Rare list ****");
                for (int i = 0; i < m_rareList.Count; i++)
                {
                    Debug.Log(m_rareList[i].ToString());
                }
            }

            if (m_characterCommonList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - Character Common list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Character Common list ****");
                for (int i = 0; i < m_characterCommonList.Count; i++)
                {
                    Debug.Log(m_characterCommonList[i].ToString());
                }
            }

            if (m_characterRareList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - Character Rare list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Character Rare list ****");
                for (int i = 0; i < m_characterRareList.Count; i++)
                {
                    Debug.Log(m_characterRareList[i].ToString());
                }
            }


            if (m_smallGoldList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - small gold list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Small Gold list ****");
                for (int i = 0; i < m_smallGoldList.Count; i++)
                {
                    Debug.Log(m_smallGoldList[i].ToString());
                }
            }

            if (m_largeGoldList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - large gold list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Large Gold list ****");
                for (int i = 0; i < m_largeGoldList.Count; i++)
                {
                    Debug.Log(m_largeGoldList[i].ToString());
                }
            }

            if (m_smallGemList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - Gem list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Small Gem list ****");
                for (int i = 0; i < m_smallGemList.Count; i++)
                {
                    Debug.Log(m_smallGemList[i].ToString());
                }
            }

            if (m_heartList.Count <= 0)
            {
                Debug.LogError(this.GetType() + "::SetupRandomList() - Hearts list is empty.");
            }
            else if (debugList)
            {
                Debug.Log("**** " + this.GetType() + "::SetupRandomList() - Heart list ****");
                for (int i = 0; i < m_heartList.Count; i++)
                {
                    Debug.Log(m_heartList[i].ToString());
                }
            }
        }

        /// <summary>
        /// Lazily fetched in the same way as DownloadService. Every keyboard write and image check
        /// goes through this property.
        /// </summary>
        private ICustomKeyboard KeyboardService
        {
            get
            {
                if(m_keyBoardService == null)
                {
                    m_keyBoardService = BaseServiceLoader.Get.GetService<ICustomKeyboard>();
                }
                return m_keyBoardService;
            }
        }

        /// <summary>
        /// Supplies the requirements for GetCollectionRequirement and the character levels for
        /// SetupRandomList.
        /// </summary>
        private EmojiCharacterService CharacterService
        {
            get
            {
                if(m_characterService == null)
                {
                    m_characterService = BaseServiceLoader.Get.GetService<EmojiCharacterService>();
                }
                return m_characterService;

            }
        }
    }
}
