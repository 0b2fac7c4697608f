/*
 * Plays the character's reactions by setting the Animator trigger that matches each enum value.
 * The Animator is found in the object's children on Init or on first use. ForceSortingForTally
 * switches the character to the tally sorting layer, adding a SortingLayer component if the object
 * has none.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
    // The playable emoji character: each reaction is a trigger of the same name on its Animator.
    public class EmojiCharacterSpineAnimController : MonoBehaviour
    {
        /// <summary>
        /// Each value's name is passed as the trigger string, so renaming a value changes which
        /// trigger it fires.
        /// </summary>
        public enum AnimationTriggers
        {
            Intro,
            Win,
            SecondChance,
            MissedShot,
            TimeExtended,
            BubblePopped,
            SuperHit,
            SuperCharged
        }

        [SerializeField]
        private string m_tallySortingLayer = "UI";

        private Animator m_animator;

        public void Init(PacBubbleLauncher launcher)
        {
            m_animator = GetComponentInChildren<Animator>();
        }

        public void PlayAnimation(AnimationTriggers trigger)
        {
            if (m_animator == null)
            {
                // Covers calls made before Init; if no Animator is found in the children, the
                // trigger is skipped.
                m_animator = GetComponentInChildren<Animator>();
            }
            if (m_animator != null)
            {
                m_animator.SetTrigger(trigger.ToString());
            }
        }

        // Draws the character over the win popup.
        public void ForceSortingForTally()
        {
            QuameVio.BubbleShooter.SortingLayer sorting = GetComponent<QuameVio.BubbleShooter.SortingLayer>();
            if (sorting == null)
            {
                sorting = gameObject.AddComponent<QuameVio.BubbleShooter.SortingLayer>();
            }
            sorting.sortingLayerName = m_tallySortingLayer;
        }
    }
}
