/*
 * Holds one audio clip on a FullInspector behaviour; it has no logic.
 */
using UnityEngine;
using QuameVio;

namespace QuameVio.BubbleShooter
{
	public class AttachButtonSounds : FullInspector.BaseBehavior
	{
		public AudioClip sfx;
	}
}
