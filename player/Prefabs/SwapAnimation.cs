// Stands in for the launcher's swap animation, which plays as the queue swaps its bubbles: starts the Swap one-shot.
using QuameVio.BubbleShooter;
using UnityEngine;

public class SwapAnimation : MonoBehaviour
{
    public AnimatorOneShotAnimation swap;

    void Start()
    {
        GetComponent<BubbleQueue>().BubbleSwapEvent += swap.Play;
    }
}
