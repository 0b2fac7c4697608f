using UnityEngine;

using QuameVio.Frameworks.Localization;
using UnityEngine.UI;

namespace QuameVio.Emoji
{
	public class PacPopTextLocalizer : BaseLocalizer
	{
		private Text m_text;

		// Only get the text object when we need it, because some of the text objects
		// are dynamically created and aren't available right away.
		private UnityEngine.UI.Text text
		{
			get
			{
				// Retried on every access until a Text is found, so a later-added component is
				// still picked up.
				if (m_text == null)
				{
					m_text = GetComponent<Text>();
				}
				if (m_text == null)
				{
					Debug.LogError("PacPopTextLocalizer is on this game object but it has no text component - " + gameObject.name);
				}
				return m_text;
			}
		}

		protected override void RefreshText()
		{
            // Shows the localized string for id as is, without formatting.
            text.text = Localization.GetText(id);
		}
	}
}
