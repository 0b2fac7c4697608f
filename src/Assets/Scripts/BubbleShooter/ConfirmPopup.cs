/*
 * An animated popup that raises ConfirmEvent when its optional confirm button is clicked, and a
 * forced close also raises ConfirmEvent. The listener exists only between OnEnable and OnDisable,
 * so overrides of either must call the base version.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuameVio;

namespace QuameVio.BubbleShooter
{
	public class ConfirmPopup : AnimatorPopup
	{
		[SerializeField]
		private Button confirmButton;

		public event Action ConfirmEvent;

		public override void DispatchForcedCloseEvent()
		{
			OnConfirmClicked();
		}

		protected virtual void OnEnable()
		{
			if (confirmButton != null)
			{
				confirmButton.onClick.AddListener(OnConfirmClicked);
			}
		}

		protected virtual void OnDisable()
		{
			if (confirmButton != null)
			{
				confirmButton.onClick.RemoveListener(OnConfirmClicked);
			}
		}

		protected virtual void OnConfirmClicked()
		{
			if (ConfirmEvent != null)
			{
				ConfirmEvent();
			}
		}
	}
}
