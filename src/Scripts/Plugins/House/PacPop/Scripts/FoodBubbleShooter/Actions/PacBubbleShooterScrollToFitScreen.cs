/*
 * Scrolls the bubble container up by the amount the board computes for maxRowsOnScreen, either at
 * once or at a fixed speed, and finishes when it reaches the target.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using UnityEngine;
using DG.Tweening;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	[ActionCategory("Pac Bubble Shooter")]
	public class PacBubbleShooterScrollToFitScreen : PacBubbleShooterAction
	{
		public bool instant;

		public float speed = 5;

		public int maxRowsOnScreen = 10;
		
		private Vector3 targetPosition;

        private Vector3 direction;

		public override void OnEnter ()
		{
			base.OnEnter ();

			if(this.pacBubbleShooter.IsBonusModeEnabled)
			{
				this.Finish();

				return;
			}

			// The offset goes along Vector3.up, so a negative amount moves the board down.
			float scrollAmount = this.bubbleShooter.board.GetScrollAmount(this.maxRowsOnScreen, true);

            this.targetPosition = this.bubbleShooter.board.bubbleContainer.position + (Vector3.up * scrollAmount);

            // Normalizing makes speed a distance per second; a zero offset gives the zero vector.
            this.direction = (this.targetPosition - this.bubbleShooter.board.bubbleContainer.position).normalized;

            // An instant scroll jumps straight to the target and ends the action in OnEnter.
            if (this.instant)
            {
                this.bubbleShooter.board.bubbleContainer.position = this.targetPosition;
                this.Finish();
            }
		}

		public override void OnUpdate ()
		{
			// The static flag is set on every frame of the scroll.
			BoardOnScreenDetector.moving = true;
			base.OnUpdate ();

			float distance = (this.targetPosition - this.bubbleShooter.board.bubbleContainer.position).magnitude;

			Vector3 scrollDelta = this.direction * this.speed * Time.deltaTime;

			// A zero direction, from a zero scroll amount, gives a zero step, so the action ends
			// without moving.
			if(scrollDelta.magnitude <= float.Epsilon)
			{
				this.Finish();

				return;
			}

			// Clamping stops overshoot: with distance 0.03, speed 5 and deltaTime 0.016, the step
			// is 0.08, cut to 0.03, which lands exactly on the target.
			if(scrollDelta.magnitude >= distance)
			{
				scrollDelta = Vector3.ClampMagnitude(scrollDelta, distance);

				this.bubbleShooter.board.bubbleContainer.position += scrollDelta;
				
				this.Finish();

				return;
			}
			else
			{
				this.bubbleShooter.board.bubbleContainer.position += scrollDelta;
			}
		}
	}
}
