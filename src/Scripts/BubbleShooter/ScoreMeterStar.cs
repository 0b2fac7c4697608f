/*
 * A meter star that fires its animator trigger the first time it is activated; later Activate
 * calls do nothing.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class ScoreMeterStar : MonoBehaviour
	{
		public string activeParameter;
		public Animator animator;
		public bool isActive { get; private set;}

		public void Activate()
		{
			if (isActive)
			{
				return;
			}
			isActive = true;
			animator.SetTrigger(activeParameter);
		}
	}
}
