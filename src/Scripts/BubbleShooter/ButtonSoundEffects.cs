/*
 * Plays the click clip through the audio manager when the pointer goes down on this object, so it
 * sounds on press rather than on release of the button. Nothing plays if no clip is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuameVio.BubbleShooter
{
	public class ButtonSoundEffects : MonoBehaviour, IPointerDownHandler
	{
		Button button;
		public AudioClip clickSfx;

		void Awake()
		{
			button = GetComponent<Button>();
		}

		void OnEnable()
		{
			if (button)
			{
				button.onClick.AddListener(OnClick);
			}
		}

		void OnDisable()
		{
			if (button)
			{
				button.onClick.RemoveListener(OnClick);
			}
		}

		private void OnClick()
		{
		}

		public void OnPointerDown(PointerEventData ped)
		{
			if (clickSfx)
			{
				AudioManager.instance.PlaySoundEffect(clickSfx);
			}
		}
	}
}
