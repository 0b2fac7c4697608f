/*
 * An animated popup that raises CloseEvent when its optional close button is clicked or when a
 * forced close is dispatched. The click listener is added in OnEnable and removed in OnDisable, so
 * subclasses that override either must call the base version.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuameVio;

namespace QuameVio.BubbleShooter
{
	public class ClosePopup : AnimatorPopup
	{
		[SerializeField]
		private Button closeButton;

		public event Action CloseEvent;

		public override void DispatchForcedCloseEvent()
		{
			OnCloseClicked();
		}


		protected virtual void OnEnable()
		{
			if (closeButton)
			{
				closeButton.onClick.AddListener(OnCloseClicked);
			}
		}

		protected virtual void OnDisable()
		{
			if (closeButton)
			{
				closeButton.onClick.RemoveListener(OnCloseClicked);
			}
		}

		protected virtual void OnCloseClicked()
		{
			if (CloseEvent != null)
			{
				CloseEvent();
			}
		}
	}
}
