/*
 * A UI toggle for a left/right direction. Either a left or a right mouse click flips isRight. The
 * setter raises DirectionChangedEvent with the new value only when it actually changes, and it
 * mirrors the image horizontally to match.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter.LevelEditor
{
    public class LeftRightButton : MonoBehaviour, IPointerClickHandler
    {
        public event Action<bool> DirectionChangedEvent;

        private bool m_isRight;
        public bool isRight 
        { 
            get
            {
                return m_isRight;
            }
            set
            {
                bool prevIsRight = m_isRight;
                m_isRight = value;

                // Assigning the current value raises no event, but the scale below is still
                // reapplied.
                if (prevIsRight != m_isRight)
                {
                    if (DirectionChangedEvent != null)
                    {
                        DirectionChangedEvent(m_isRight);
                    }
                }

                // The image is mirrored through the sign of its x scale while its magnitude is
                // kept. For example, an x scale of 2 becomes -2 when isRight is false, and stays
                // -2 if false is assigned again, because Abs is taken first.
                float sign = m_isRight ? 1f : -1f;
                image.rectTransform.localScale = new Vector3(Mathf.Abs(image.rectTransform.localScale.x) * sign, image.rectTransform.localScale.y, image.rectTransform.localScale.z);
            }
        }

        public Image image;

        void OnLeftClick(PointerEventData eventData)
        {
            // Left and right clicks do the same thing here: each flips the direction.
            isRight = !isRight;
        }

        void OnRightClick(PointerEventData eventData)
        {
            isRight = !isRight;
        }

        /// <summary>
        /// Implements the IPointerClickHandler interface for detecting left and right clicks.
        /// </summary>
        /// <param name="eventData"></param>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Clicks from any other button, such as the middle button, are ignored.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnLeftClick(eventData);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnRightClick(eventData);
            }
        }

    }
}
