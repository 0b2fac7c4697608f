/*
 * Plays one clip when a sibling Toggle turns on and another when it turns off, through the audio
 * manager. Either clip may be left unassigned. OnEnable expects Awake to have found the Toggle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
	public class ToggleSoundEffects : MonoBehaviour
	{
		Toggle toggle;
		public AudioClip onSfx;
		public AudioClip offSfx;

		void Awake()
		{
			toggle = GetComponent<Toggle>();
		}

		void OnEnable()
		{
			toggle.onValueChanged.AddListener(OnClick);
		}

		void OnDisable()
		{
			if (toggle)
			{
				toggle.onValueChanged.RemoveListener(OnClick);
			}
		}

		void OnClick( bool isOn )
		{
			if( isOn )
			{
				if (onSfx)
				{
					AudioManager.instance.PlaySoundEffect(onSfx);
				}
			}
			else
			{
				if (offSfx)
				{
					AudioManager.instance.PlaySoundEffect(offSfx);
				}
			}
		}
	}
}
