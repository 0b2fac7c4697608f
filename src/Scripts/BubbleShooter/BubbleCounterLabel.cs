/*
 * Shows the BubbleQueue's remaining bubble count in a UI Text and/or a TextMesh found among the
 * children, and updates it on BubbleCountChangeEvent. For an infinite queue it blanks the text and
 * shows infinitySymbol instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    public class BubbleCounterLabel : MonoBehaviour {

        [SerializeField]
        protected BubbleQueue bubbleQueue;
        [SerializeField]
        TextMesh textMesh;
        [SerializeField]
        Text textUI;
        [SerializeField]
        GameObject infinitySymbol;

        void Start()
        {
            // These child lookups replace whatever was assigned in the inspector, and either
            // result may be null.
            textMesh = GetComponentInChildren<TextMesh>();
            textUI = GetComponentInChildren<Text>();

            string text = string.Empty + bubbleQueue.bubbleCount;
            if (textUI != null)
            {
                textUI.text = text;
            }
            if (textMesh != null)
            {
                textMesh.text = text;
            }

            if (bubbleQueue.isBubbleInfinite)
            {
                if (textUI != null)
                    textUI.text = string.Empty;
                if (textMesh != null)
                    textMesh.text = string.Empty;
                infinitySymbol.SetActive(true);
            }
        }

        /// <summary>
        /// OnEnable runs before Start, so the subscription exists before the first text is written;
        /// the check skips an unassigned queue.
        /// </summary>
        void OnEnable()
        {
            if (bubbleQueue)
                bubbleQueue.BubbleCountChangeEvent += OnBubbleCountChanged;
        }

        void OnDisable()
        {
            if (bubbleQueue)
                bubbleQueue.BubbleCountChangeEvent -= OnBubbleCountChanged;
        }

        protected virtual void OnBubbleCountChanged(int bubbleCount)
        {
            // An infinite queue keeps the blank text set in Start.
            if (bubbleQueue.isBubbleInfinite)
                return;

            if (textUI != null)
            {
                textUI.text = string.Empty + bubbleCount;
            }
            if (textMesh != null)
            {
                textMesh.text = string.Empty + bubbleCount;
            }
        }
    }
}
