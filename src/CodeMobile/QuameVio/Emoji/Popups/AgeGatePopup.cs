/*
 * Collects a player age of up to two digits from number-key presses and shows the digits as typed.
 * On close it stores the age in the saved player data, the compliance age setting and the
 * analytics user properties, then lets the base popup close; closing is ignored while no digit has
 * been entered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.BubbleShooter;
using System;

namespace QuameVio.Emoji
{
	public class AgeGatePopup : ClosePopup
	{
		[SerializeField]
		private AudioClip openSFX;        
		[SerializeField]
		private AudioClip closeSFX;
		[SerializeField]
		private Button buttonClear;
		[SerializeField]
		private Text ageText;

		/// <summary>
		/// Entered digits in order, at most two; the first one is never zero.
		/// </summary>
		private List<int> age = new List<int>();

		public event Action<bool> SfxToggleEvent;
		public event Action<bool> BgmToggleEvent;

		public void NumKeyPressed(int value)
		{
			if (age.Count < 2)
			{
				// A zero is rejected as the first digit but accepted as the second, so pressing 0
				// then 5 leaves just 5.
				if (age.Count > 0 || value > 0)
				{
					age.Add(value);
				}
			}
		    UpdateText();
		}

		public void ClearAge()
		{
			age.Clear();
			UpdateText();
		}

        public void UpdateText()
        {
            ageText.text = string.Empty;

            for (int i = 0; i < age.Count; i++)
            {
                ageText.text += age[i];
            }
        }

		protected override void OnEnable()
		{
			base.OnEnable();
			buttonClear.onClick.AddListener(ClearAge);
		}

		protected override void OnIntroStart()
		{
			AudioManager.instance.PlaySoundEffect(openSFX);
			base.OnIntroStart();
		}

		protected override void OnOutroStart()
		{
			base.OnOutroStart();
			AudioManager.instance.PlaySoundEffect(closeSFX);
		}

		protected override void OnCloseClicked()
		{
			if (age.Count == 0)
			{
			    return;
			}

		    // Digits combine as tens then units: [2,5] gives 25, and a lone [7] gives 7.
		    int playerAge = age[0];

		    if (age.Count > 1)
		    {
		        playerAge *= 10;
		        playerAge += age[1];
		    }
            SaveService.Instance.playerData.playerAge = playerAge;
            CoppaCompliance.CurrentAge = playerAge;
            Sony.Analytics.UpdateUserProperties(null, playerAge, 0);
            base.OnCloseClicked();
		}

	}
}
