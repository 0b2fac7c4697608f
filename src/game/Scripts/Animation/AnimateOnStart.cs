/*
 * Turns on the assigned Animator once, in Start, if one is set.
 */
using UnityEngine;

public class AnimateOnStart : MonoBehaviour
{
	public Animator animator;

	private void Start () 
	{
		if( animator != null ) 
		{
			animator.enabled = true;
		}
	}
}
