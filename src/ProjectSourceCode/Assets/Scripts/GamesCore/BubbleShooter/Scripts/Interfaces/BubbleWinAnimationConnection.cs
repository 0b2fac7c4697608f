using UnityEngine;

namespace QuameVio.Emoji
{
    // Drives the launcher's win animation: "Win" while it plays, "BubblesLeft" for the bubbles still in the queue.
    public class BubbleWinAnimationConnection : MonoBehaviour
    {
        [SerializeField]
        private Animator m_animator;

        public void AnimationStart(int bubblesLeft)
        {
            m_animator.SetInteger("BubblesLeft", bubblesLeft);
            m_animator.SetBool("Win", true);
        }

        public void AnimationEnd()
        {
            m_animator.SetBool("Win", false);
        }
    }
}
