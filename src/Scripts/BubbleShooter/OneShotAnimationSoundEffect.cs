/*
 * Plays a clip through the audio manager whenever the sibling IOneShotAnimation starts, listening
 * only while enabled. OnEnable assumes Awake found that component.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class OneShotAnimationSoundEffect : MonoBehaviour
	{
		[SerializeField]
		private AudioClip sfx;

		private IOneShotAnimation anim;

		private void Awake()
		{
			anim = GetComponent<IOneShotAnimation>();
		}

		private void OnEnable()
		{
			anim.StartEvent += OnStart;
		}

		private void OnDisable()
		{
			anim.StartEvent -= OnStart;
		}

		void OnStart(IOneShotAnimation x)
		{
			if (sfx)
			{
				AudioManager.instance.PlaySoundEffect(sfx);
			}
		}
	}
}
