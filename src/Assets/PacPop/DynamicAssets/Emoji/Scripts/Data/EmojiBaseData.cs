/*
 * Describes one collectible item's fixed definition (id, type and subtype, texture names, set
 * location, animation frame count and active flag) as a serializable value type. GetDefault and
 * GetClone both build their result through GetInstance. The unlock threshold is not stored here;
 * GetUnlockAmount asks the emoji rescue service for it on demand.
 */
namespace QuameVio.Emoji
{
	[System.Serializable]
	public struct EmojiBaseData
	{
		public int Id;
		public string Name;
		public EmojiTypeEnum EmojiType;
		public EmojiSubTypeEnum EmojiSubType;
		public string InGameTextureName;
		public string StickerTextureName;
		public EmojiLocationEnum EmojiSetLocation;
		public bool IsAnimated;
		public int NumOfFrames;
		public bool IsActive;
		
        /// <summary>
        /// Id -1 marks the placeholder. EmojiSpriteObject.Init skips any data whose Id is below
        /// zero, so this default never loads sprites.
        /// </summary>
        public static EmojiBaseData GetDefault()
        {
            return GetInstance(-1, "Default", EmojiTypeEnum.None, EmojiSubTypeEnum.None, "DefaultInGame", "DefaultSticker", EmojiLocationEnum.None, false, 0, true);
        }
		
        public static EmojiBaseData GetClone(EmojiBaseData myClone)
        {
            return GetInstance(myClone.Id, myClone.Name, myClone.EmojiType, myClone.EmojiSubType, myClone.InGameTextureName, myClone.StickerTextureName, myClone.EmojiSetLocation, myClone.IsAnimated, myClone.NumOfFrames, myClone.IsActive);
        }
		
		
        public static EmojiBaseData GetInstance(int myId, string name, EmojiTypeEnum myType, EmojiSubTypeEnum mySubType, string inGameTextureName, string stickerTextureName, 
		                                        EmojiLocationEnum setName, bool isAniamted, int numOfFrames, bool isActive)
        {
            EmojiBaseData instance = new EmojiBaseData();
			
            instance.Id = myId;
            instance.Name = name;
            instance.EmojiType = myType;
            instance.EmojiSubType = mySubType;
            instance.InGameTextureName = inGameTextureName;
            instance.StickerTextureName = stickerTextureName;
            instance.EmojiSetLocation = setName;
            instance.IsAnimated = isAniamted;
            instance.NumOfFrames = numOfFrames;
            instance.IsActive = isActive;
			
            return instance;
        }
		
        /// <summary>
        /// Looks up the service through the singleton loader on every call and passes a copy of
        /// this struct, so the result follows whatever collection rules the service holds at that
        /// moment.
        /// </summary>
        public int GetUnlockAmount()
        {
			return Utils.MBSingleton<QuameVio.ServerService.BaseServiceLoader>.Get.GetService<IEmojiRescueService>().GetCollectionRequirement(this);
        }

		public override string ToString ()
		{
			return string.Format ("[EmojiBaseData: Id={0}, Name={1}, EmojiType={2}, EmojiSubType={3}, InGameTextureName={4}, StickerTextureName={5}, EmojiSetName={6}, IsAnimated={7}, NumOfFrames={8}, IsActive={9}]", Id, Name, EmojiType, EmojiSubType, InGameTextureName, StickerTextureName, EmojiSetLocation, IsAnimated, NumOfFrames, IsActive );
		}
	}
}
