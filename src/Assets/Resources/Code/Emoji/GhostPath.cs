/*
 * While startMoving is set, moves the object each frame along a Bezier curve, wrapping t from 1
 * back to 0.
 */
using UnityEngine;

namespace QuameVio.Emoji
{
	public class GhostPath : MonoBehaviour
	{
		[SerializeField]
		private BezierCurve curve;

		private float t;

		[SerializeField]
		private bool startMoving = false;

		[SerializeField]
		private float speed = 10f;

		private void Update()
		{
			if (startMoving)
			{
				var pos = curve.GetPointAt(t);
				transform.position = pos;
				// The step is per frame, not per second: speed 10 adds 0.01, so one lap takes
				// about 100 frames.
				t += 0.001f*speed;

				if (t>1f)
				{
					t = 0f;
				}
			}
		}
	}
}
