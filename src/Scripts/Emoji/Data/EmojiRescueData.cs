/*
 * Tracks a player's progress on one emoji, keyed by the same Id as its EmojiBaseData: how many
 * were rescued, a progress value and two flags that only ever go from false to true here. Records
 * come from CreateBasedOffBaseData or GetInstance, and IsThisBetterThanMe merges two records field
 * by field.
 */
using UnityEngine;
using System;

namespace QuameVio.Emoji
{
	[Serializable]
    public struct EmojiRescueData
    {
        public int Id;
        public int AmountRescued;
        public int ProgressBar;
        public bool IsUnlocked;
        public bool DidPlayCollectionAnimation;
 
        public static EmojiRescueData GetDefault()
        {
            return GetInstance(0, 0, 0, false, false);
        }
 
        public static EmojiRescueData GetClone(EmojiRescueData myClone)
        {
            return GetInstance(myClone.Id, myClone.AmountRescued, myClone.ProgressBar, myClone.IsUnlocked, myClone.DidPlayCollectionAnimation);
        }
 
 
        public static EmojiRescueData GetInstance(int myId, int amountRescued, int progressBar, bool isUnlocked, bool didPlayCollectionAnimation)
        {
            EmojiRescueData instance = new EmojiRescueData();
 
            instance.Id = myId;
            instance.AmountRescued = amountRescued;
            instance.ProgressBar = progressBar;
            instance.IsUnlocked = isUnlocked;
            instance.DidPlayCollectionAnimation = didPlayCollectionAnimation;
 
            return instance;
        }
 
        public static EmojiRescueData CreateBasedOffBaseData(EmojiBaseData baseData )
        {
            return GetInstance(baseData.Id, 0, 0, false, false );
        }
 
 
        /// <summary>
        /// Keeps Id so the record still points at the same emoji, while all progress returns to the
        /// starting values used by CreateBasedOffBaseData.
        /// </summary>
        public void ResetDataButNotId()
        {
            this.AmountRescued = 0;
            this.ProgressBar = 0;
            this.IsUnlocked = false;
            this.DidPlayCollectionAnimation = false; 
        }

        /// <summary>
        /// Returns true if any incoming field is ahead: a larger count or progress value, or a flag
        /// that is set there but clear here. With replaceLocal it also copies just those fields, so
        /// each field ends as the larger of the two. For example, local 3 rescued, progress 5,
        /// locked, against incoming 2, 7, unlocked, gives true and leaves 3, 7, unlocked. Because
        /// this is a struct, the copied values persist only when called on a variable or array
        /// element, not on a returned copy. With ignoreId false and different Ids, it logs an error
        /// and returns false.
        /// </summary>
        public bool IsThisBetterThanMe( EmojiRescueData incoming, bool replaceLocal, bool ignoreId )
        {
            bool isBetter = false;

            if ( ignoreId || ( !ignoreId && this.Id == incoming.Id )  )
            {
                if ( incoming.AmountRescued > this.AmountRescued )
                {
                    isBetter = true;
                    if (replaceLocal)
                    {
                        this.AmountRescued = incoming.AmountRescued;
                    }
                }

                if (incoming.ProgressBar > this.ProgressBar)
                {
                    isBetter = true;
                    if (replaceLocal)
                    {
                        this.ProgressBar = incoming.ProgressBar;
                    }
                }

                if (incoming.IsUnlocked && !this.IsUnlocked)
                {
                    isBetter = true;
                    if (replaceLocal)
                    {
                        this.IsUnlocked = true;
                    }
                }

                if (incoming.DidPlayCollectionAnimation && !this.DidPlayCollectionAnimation)
                {
                    isBetter = true;
                    if (replaceLocal)
                    {
                        this.DidPlayCollectionAnimation = true;
                    }
                }
            }
            else
            {
                LogIt.Error(this, "IsThisBetterThanMe() - Trying to compare 2 types without the same Id.");
            }
             
            return isBetter;
        }

		public override string ToString ()
		{
			return string.Format ("[EmojiRescueData: Id={0}, AmountRescued={1}, ProgressBar={2}, IsUnlocked={3}, DidPlayCollectionAnimation={4}]",
			                      Id, AmountRescued, ProgressBar, IsUnlocked, DidPlayCollectionAnimation);
		}
    }
}
