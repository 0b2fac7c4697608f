/*
 * Gives animator events an AnimationEvent_Triggered method that takes an integer id.
 */
using UnityEngine;

public class PacManAnimationEventHandler : MonoBehaviour 
{
	public void AnimationEvent_Triggered(int eventID)
	{
	}
}
