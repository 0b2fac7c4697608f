/*
 * Relays a UI button's click as ClickEvent, carrying the world id set in the inspector, so
 * listeners learn which world was picked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
	public class AppButton : MonoBehaviour
	{
		public event Action<int> ClickEvent;

		[SerializeField]
		private Button m_button;

		[SerializeField]
		private int m_worldId;

		protected virtual void OnEnable()
		{
			m_button.onClick.AddListener(OnButtonClicked);
		}

		protected virtual void OnDisable()
		{
			// The button may already be destroyed during teardown, so the Unity null check guards
			// the listener removal.
			if (m_button)
			{
				m_button.onClick.RemoveListener(OnButtonClicked);
			}
		}

		private void OnButtonClicked()
		{
			if (ClickEvent != null)
			{
				ClickEvent(m_worldId);
			}
		}
	}
}
