/*
 * StartShake does nothing while a shake runs, so a second call cannot take a shaken position as
 * its origin. Each frame the object sits at the origin plus a random offset of up to m_magnitude
 * in X and Y. At the end it returns to the origin.
 */
using System.Collections;
using UnityEngine;

namespace QuameVio.Emoji
{
    // Shakes this object (the game camera) around its resting position for a moment.
    public class CameraShake : MonoBehaviour
    {
        [SerializeField]
        private float m_duration = 0.3f;
        [SerializeField]
        private float m_magnitude = 0.15f;

        public bool ShakeActive { get; private set; }

        public void StartShake()
        {
            if (!ShakeActive)
            {
                StartCoroutine(Shake());
            }
        }

        private IEnumerator Shake()
        {
            ShakeActive = true;
            // Anything else that moves this transform during the shake is overwritten every frame.
            Vector3 origin = transform.localPosition;
            for (float timer = 0f; timer < m_duration; timer += Time.deltaTime)
            {
                transform.localPosition = origin + (Vector3)(Random.insideUnitCircle * m_magnitude);
                yield return null;
            }
            transform.localPosition = origin;
            ShakeActive = false;
        }
    }
}
