using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    // Level intro: scrolls the board from its top rows down to the rows in play, over m_duration seconds.
    public class BubbleShooterScrollIntroAnimation : MonoBehaviour
    {
        public float m_duration = 1.5f;
        public float m_timer;

        public IEnumerator Play(Board board)
        {
            Transform container = board.bubbleContainer;
            Vector3 start = container.position;
            Vector3 end = start + Vector3.up * board.GetScrollAmount(board.maxRowsOnScreen, true);
            // Sorts the board into rows on and off screen where it starts, so the rows scrolled into view are then shown.
            BoardOnScreenDetector.moving = true;
            for (m_timer = 0f; m_timer < m_duration; m_timer += Time.deltaTime)
            {
                container.position = Vector3.Lerp(start, end, m_timer / m_duration);
                yield return null;
            }
            m_timer = m_duration;
            container.position = end;
        }
    }
}
