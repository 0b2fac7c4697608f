/*
 * Contract every board bubble meets: it is a grid cell that can be saved, and it exposes its
 * GameObject, art, collider, hex position, type and colour mask. It raises events as it is
 * scheduled, popped, dropped, locked, unlocked and activated, and offers the matching actions,
 * including pops triggered by a super.
 */
using System;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public interface IBubble : IGridCell, ISaveable
    {
        event Action<IBubble> PopEvent;
        event Action<IBubble> PopScheduledEvent;
        event Action<IBubble> LockEvent;
        event Action<IBubble> UnlockEvent;
        event Action<IBubble> DropEvent;
        event Action<IBubble> PopEndEvent;
        event Action<IBubble> DropEndEvent;
        event Action<IBubble> ActivateEvent;

        GameObject gameObject { get; }
        int layer { get; }
        VectorHex Position { get; }
        Board board { get; set; }
        int bubbleType { get; set; }
        /// <summary>
        /// Settable: WildcardBubble copies a neighbour's single-colour mask into it.
        /// </summary>
        BubbleColorMask bubbleColorMask { get; set; }
        GameObject bubbleArt { get; }
        Collider2D collider2d { get; }
        int MiscId { get; set; }
        bool isAnchor { get; set; }
        bool isFloating { get; }
        bool isPoppable { get; }
        bool isScheduledToPop { get; }
        bool isPopped { get; }
        bool isDropped { get; }
        int popScore { get; }
        int dropScore { get; }

        /// <summary>
        /// Defaults are a delay of 0 and no activation on pop.
        /// </summary>
        void SchedulePop(float delay = 0f, bool activateUponPop = false);
        void SchedulePopBySuper(float delay, bool activateUponPop, int whichSuper, bool isMagicBubbleTrigger);
        void Pop();
        void PopBySuper(int whichSuper, bool isMagicBubbleTrigger);
        void Drop();
        void Activate();
        void AddLock();
        void RemoveLock(bool removeAll = false);
        void Launch();
        void OnLayerChange(int layer);
    }
}
