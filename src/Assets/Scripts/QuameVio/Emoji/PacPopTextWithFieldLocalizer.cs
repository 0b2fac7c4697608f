using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Emoji
{
	public class PacPopTextWithFieldLocalizer : BaseLocalizer
	{
		/// <summary>
		/// Values fill the {0}, {1}... placeholders of the localized string; one slot by default.
		/// </summary>
		public string[] fields = new string[1];

		private Text m_text;

		// Only get the text object when we need it, because some of the text objects
		// are dynamically created and aren't available right away.
		private UnityEngine.UI.Text text
		{
			get
			{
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

		/// <summary>
		/// Lets callers redraw the text after changing fields.
		/// </summary>
		public void PushRefresh()
		{
			RefreshText();
		}

		protected override void RefreshText ()
		{
			// string.Format throws if the text uses a placeholder index at or beyond
			// fields.Length.
			text.text = string.Format(Localization.GetText(id), fields);
		}
	}
}
