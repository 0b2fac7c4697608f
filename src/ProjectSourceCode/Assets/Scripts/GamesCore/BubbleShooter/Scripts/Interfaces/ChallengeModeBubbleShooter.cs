using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Bubble shooter that only count for the original bubbles of the level as food count.
    /// </summary>
    public class ChallengeModeBubbleShooter : FoodBubbleShooter
    {
        /// <summary>
        /// Each tracked bubble is held once. FoodCount and FoodCountMax are both set to its size,
        /// so the maximum shrinks as bubbles leave.
        /// </summary>
        List<IBubble> m_bubblesOnBoard = new List<IBubble>();

        List<IBubble> m_objectiveBubblesAffectedBySuper = new List<IBubble>();

        /// <summary>
        /// Load the specified levelData.
        /// </summary>
        /// <param name="levelData">Level data.</param>
        public override void Load(QuameVio.BubbleShooter.ILevelData levelData)
        {
            base.Load(levelData);
        }

        /// <summary>
        /// This is game win only when all original bubbles are popped or dropped
        /// </summary>
        /// <returns>The game won.</returns>
        public override bool IsGameWon()
        {
            // Checking the win has a side effect: once food reaches 0 or below, throwing is
            // disabled.
            if (FoodCount <= 0)
                BubblesCanBeThrown = false;

            return FoodCount <= 0;
        }

        /// <summary>
        /// Tracks colored, kitty litter and match cloud bubbles as food and updates FoodCount.
        /// </summary>
        /// <param name="bubble">Bubble.</param>
        protected override void AddFoodIfFood(IBubble bubble, bool useDisplay = true)
        {
            // Only colored, kitty litter and match cloud bubbles count toward winning.
            if ((bubble is PacColoredBubble || bubble is KittyLitterBubble || bubble is MatchCloudBubble) == false)
                return;

            if (!m_bubblesOnBoard.Contains(bubble))
            {
                m_bubblesOnBoard.Add(bubble);
                // The maximum follows the list, so 30 added and then 5 popped gives 25 of 25.
                FoodCountMax = m_bubblesOnBoard.Count;
                FoodCount = m_bubblesOnBoard.Count;
            }
        }

        /// <summary>
        /// Removes a tracked bubble and updates FoodCount.
        /// </summary>
        /// <param name="bubble">Bubble.</param>
        void ChallengeModeRemoveBubble(IBubble bubble)
        {
            //	Check if it exists before substracting. Constantly popping side bubbles will not have been added before so shouldn't remove
            if (m_bubblesOnBoard.Contains(bubble))
            {
                m_bubblesOnBoard.Remove(bubble);
                FoodCountMax = m_bubblesOnBoard.Count;
                FoodCount = m_bubblesOnBoard.Count;
            }
        }

        protected override void OnBubblePopped(IBubble bubble)
        {
            base.OnBubblePopped(bubble);
            // Base handling runs first, then tracking is removed. A bubble that was never added
            // leaves the counts unchanged.
            ChallengeModeRemoveBubble(bubble);
        }

        protected override void OnBubbleDropped(IBubble bubble)
        {
            base.OnBubbleDropped(bubble);
            // Dropped bubbles leave the tracked set just like popped ones.
            ChallengeModeRemoveBubble(bubble);
        }

        protected override IEnumerator WinSequence()
        {
            BubbleWinAnimationConnection winani = bubbleLauncher.GetComponent<BubbleWinAnimationConnection>();

            winani.AnimationStart(bubbleQueue.bubbleCount);

            // Waits one frame between starting and ending the win animation.
            yield return null;

            winani.AnimationEnd();

            //	Wait for explosion and gem to appear.
            yield return new WaitForSeconds(1.0f);

            yield return base.WinSequence();
        }
    }
}
