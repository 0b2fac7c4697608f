/*
 * The service contract for collecting emojis. It covers emoji data and user progress looked up by
 * id, an internal collection list that can be reset and read, collecting and progressing emojis
 * from a list, random rolls by emoji type, and sprite loading through a callback. It also covers
 * per-location set queries and resets, and extends IService.
 */
using System;
using System.Collections.Generic;
using QuameVio.ServerService;
using UnityEngine;

namespace QuameVio.Emoji
{
    public interface IEmojiRescueService : IService
    {
        List<EmojiBaseData> AvailableEmojis { get; }
        EmojiBaseData GetEmojiData(int id);
        EmojiRescueData GetUserEmojiProgress(int id);
        void ResetInternalCollectionArray();
        List<EmojiBaseData> GetInternalCollectionArray();
        void CollectEmojis(List<EmojiBaseData> emojiInfoList);
        void ProgressEmojis(List<EmojiBaseData> emojiInfoList);
        void CapOffCollectedEmojis(int emojiId);
        void PlayedCollectionAnimation(int id);
        EmojiBaseData PerformEmojiRandomRoll(EmojiTypeEnum rollType);
        Sprite[] LoadInGameSprite(EmojiBaseData emojiInfo, Action<Sprite[]> setImage);
        void CleanUpResources();
        void FreeEmojisOnWorld();
        int GetCollectionRequirement(EmojiBaseData emojiInfo);
        List<EmojiBaseData> GetAllEmojisBaseDataAtLocation(EmojiLocationEnum location);
        bool IsSetComplete(EmojiLocationEnum location);
        bool IsSetUnlocked(EmojiLocationEnum location);
        void ResetEmojiSetUserProgress(EmojiLocationEnum location);
    }
}
