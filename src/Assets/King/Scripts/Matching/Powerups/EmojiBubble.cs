/*
 * Bubble carrying EmojiBaseData that picks common or rare placeholder art from the emoji type. It
 * pops when touched by a plain colored bubble and pops instead of dropping. On pop it requests a
 * fly-to target and callback, then spawns an EmojiFlyToEffect showing its emoji. The data passes
 * through EmojiBaseData.GetClone both when it is stored and when it is read.
 */
using System;
using System.Collections;
using UnityEngine;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    public class EmojiBubble : BaseBubble, IHandleBubbleTouchAfterActivation
    {
        public event Action<EmojiBubble> RequestFlyToPositionEmoji;

        [SerializeField]
        protected GameObject m_commonPlaceholderArt;

        [SerializeField]
        protected GameObject m_rarePlaceholderArt;

        [SerializeField]
        protected GameObject FlyToEffectPrefabEmoji;

        protected EmojiBaseData m_emojiBubbleData;

        private Action m_flyToCallback;

        /// <summary>
        /// Initial sentinel; PopAnimationSequence overwrites it with the origin before raising its
        /// event.
        /// </summary>
        private Vector3 m_flyToPosition = new Vector3(-1000f, -1000f, -1000f);

        public void Init(EmojiBaseData bubbleData)
        {
            // Clears any previous art first, so an unsupported type logs an error and leaves the
            // bubble without art.
            this.SetArt(null, this.artPlacement);
            this.m_emojiBubbleData = EmojiBaseData.GetClone(bubbleData);

            // For example, Small_Gold gets common art, while Small_Gem and Heart get rare art.
            switch (this.m_emojiBubbleData.EmojiType)
            {
                case EmojiTypeEnum.Common:
                case EmojiTypeEnum.CharacterCommon:
                case EmojiTypeEnum.Small_Gold:
                    this.SetArt(this.m_commonPlaceholderArt, this.artPlacement);
                    break;
                case EmojiTypeEnum.Rare:
                case EmojiTypeEnum.CharacterRare:
                case EmojiTypeEnum.Large_Gold:
                case EmojiTypeEnum.Small_Gem:
                case EmojiTypeEnum.Heart:
                    this.SetArt(this.m_rarePlaceholderArt, this.artPlacement);
                    break;
                default:
                    Debug.LogError(GetType() + "::Init() - EmojiType is not supported. - " + this.m_emojiBubbleData.EmojiType);
                    break;
            }
        }

        public EmojiBaseData GetEmojiBubbleData
        {
            get
            {
                // Each read returns a new GetClone result rather than the stored field.
                return EmojiBaseData.GetClone(this.m_emojiBubbleData);
            }
        }


        public virtual void OnBubbleTouchAfterActivation(IBubble bubble)
        {
            // Exact runtime type match: only PacColoredBubble or ColoredBubble itself passes.
            // Subclasses, including CopyBubble which derives from ColoredBubble, are ignored.
            if (!ReferenceEquals(bubble.GetType(), typeof(PacColoredBubble)) &&
                !ReferenceEquals(bubble.GetType(), typeof(ColoredBubble)))
                return;

            // Skips bubbles already popped or already scheduled, so repeated touches schedule at
            // most one pop.
            if (!this.isPopped && !this.isScheduledToPop)
            {
                this.SchedulePop(0.1f);
            }
        }

        public override void Drop()
        {
            Pop();
        }

        public override void Pop()
        {
            base.Pop();
        }

        protected override IEnumerator PopAnimationSequence()
        {
            // Target starts at the origin. The wait below checks only FlyToCallback, so a handler
            // that sets a callback but no position sends the effect to the origin.
            this.FlyToPosition = new Vector3(0f, 0f, 0f);

            if (this.RequestFlyToPositionEmoji != null)
            {
                this.RequestFlyToPositionEmoji(this);
            }

            // Waits at least one frame and at most 120 end-of-frame ticks for a callback.
            int crashGuard = 120;
            do
            {
                yield return new WaitForEndOfFrame();
                crashGuard--;
            } while (this.FlyToCallback == null && crashGuard > 0);

            if (crashGuard < 0)
            {
                UnityEngine.Debug.LogWarning("Crash guard has triggered.  This could be a problem.");
            }

            // The effect is instantiated rather than pooled, and it gets the emoji art before Init
            // supplies the target and callback.
            GameObject newEffect = UnityEngine.Object.Instantiate<GameObject>(this.FlyToEffectPrefabEmoji);
            newEffect.transform.position = this.transform.position;
            
            EmojiFlyToEffect effectAsPacFriend = newEffect.GetComponentInChildren<EmojiFlyToEffect>();
            effectAsPacFriend.SetEmojiArt(m_emojiBubbleData, true);
            effectAsPacFriend.Init(this.FlyToPosition, this.FlyToCallback);
            yield return base.PopAnimationSequence();
            yield break;
        }

        public Vector3 FlyToPosition
        {
            get
            {
                return this.m_flyToPosition;
            }
            set
            {
                this.m_flyToPosition = value;
            }
        }

        public Action FlyToCallback
        {
            get
            {
                return this.m_flyToCallback;
            }
            set
            {
                this.m_flyToCallback = value;
            }
        }
    }
}
