/*
 * Adds an optional close button to the confirm popup that raises CancelEvent, and a forced close
 * counts as a cancel rather than a confirm. Both button listeners are attached in OnEnable and
 * detached in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuameVio;

namespace QuameVio.BubbleShooter
{
	public class ConfirmCancelPopup : ConfirmPopup
	{
		[SerializeField]
		private Button closeButton;

		public event Action CancelEvent;

		public override void DispatchForcedCloseEvent()
		{
			OnCloseClicked();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (closeButton)
			{
				closeButton.onClick.AddListener(OnCloseClicked);
			}
		}

		protected override void OnDisable()
		{
			if (closeButton)
			{
				closeButton.onClick.RemoveListener(OnCloseClicked);
			}
			base.OnDisable();
		}

		protected virtual void OnCloseClicked()
		{
			if (CancelEvent != null)
			{
				CancelEvent();
			}
		}
	}
}
