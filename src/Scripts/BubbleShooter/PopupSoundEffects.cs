/*
 * Plays a separate optional clip at each of the four stages of a sibling popup's animation: intro
 * start, intro end, outro start and outro end. Handlers are attached only while enabled, and only
 * if Awake found an IPopup on the same object. Each handler is virtual so subclasses can decide
 * when a sound plays.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class PopupSoundEffects : MonoBehaviour
	{
		[SerializeField]
		private AudioClip introStartSfx;
		[SerializeField]
		private AudioClip introEndSfx;
		[SerializeField]
		private AudioClip outroStartSfx;
		[SerializeField]
		private AudioClip outroEndSfx;

		private IPopup popup;

		private void Awake()
		{
			popup = GetComponent<IPopup>();
		}

		private void OnEnable()
		{
			if (popup != null)
			{
				popup.IntroStartEvent += OnIntroStart;
				popup.IntroEndEvent += OnIntroEnd;
				popup.OutroStartEvent += OutroStart;
				popup.OutroEndEvent += OutroEnd;
			}
		}

		private void OnDisable()
		{
			if (popup != null)
			{
				popup.IntroStartEvent -= OnIntroStart;
				popup.IntroEndEvent -= OnIntroEnd;
				popup.OutroStartEvent -= OutroStart;
				popup.OutroEndEvent -= OutroEnd;
			}
		}

		/// <summary>
		/// An unassigned clip leaves this stage silent; the other stages still play their own
		/// clips.
		/// </summary>
		protected virtual void OnIntroStart(IPopup popup)
		{
			if (introStartSfx)
			{
				AudioManager.instance.PlaySoundEffect(introStartSfx);
			}
		}

		protected virtual void OnIntroEnd(IPopup popup)
		{
			if (introEndSfx)
			{
				AudioManager.instance.PlaySoundEffect(introEndSfx);
			}
		}

		protected virtual void OutroStart(IPopup popup)
		{
			if (outroStartSfx)
			{
				AudioManager.instance.PlaySoundEffect(outroStartSfx);
			}
		}

		protected virtual void OutroEnd(IPopup popup)
		{
			if (outroEndSfx)
			{
				AudioManager.instance.PlaySoundEffect(outroEndSfx);
			}
		}
	}
}
