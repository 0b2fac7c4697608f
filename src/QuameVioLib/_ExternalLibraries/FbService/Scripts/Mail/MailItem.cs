/*
 * Displays one incoming social mail entry, either a heart request or a received heart from a
 * friend, with the friend's picture and an action button. Setting friendName rebuilds the message
 * and requests the friend's profile picture, so mailMessageType and friendUserId must be set
 * before it. The button calls AcceptMail, which hands the mail id to MailAccepted listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Social
{
	public class MailItem : MonoBehaviour {
		[SerializeField] private Text m_messageText = null;
		[SerializeField] private Image m_profileImage = null;
		[SerializeField] private Text m_buttonText = null;
		
		private string m_friendName;

		const string youGotHeartFromLocalizationKey = "YouGotHeart_Text";
		const string sendOneBackLocalizationKey = "SendHeart_Text";
		const string gaveYouHeartLocalizationKey = "GaveHeart_Text";
		const string askHeartLocalizationKey = "AskHeart_Text";
		
		public event Action<string> MailAccepted;
		
		public string friendName {
			get { return m_friendName; }
			set {
				m_friendName = value;
				UpdateMessage();
			}
		}

		public string mailId {
			get; internal set;
		}
		
		public string mailType {
			get; internal set;
		}
		
		public FbService.MessageType mailMessageType {
			get; internal set;
		}
		
		public Sprite profilePic {
			get { return m_profileImage.sprite; }
			set { m_profileImage.sprite = value; }
		}
		
		public string friendUserId {
			get; internal set;
		}
		
		public void AcceptMail() {
			LogIt.Garth(this, "AcceptMail is running. We detected the button click.");
			if (MailAccepted == null) {
				LogIt.Error(this, "No one heard that MailAccepted");
			} else {
				// An empty id is logged but still passed on to the listeners.
				if (string.IsNullOrEmpty(mailId)) {
					LogIt.Error(this, "null mailId");
				}
				MailAccepted(mailId);
			}
		}
		
		public void UpdateButtonText(string buttonText) {
			m_buttonText.text = buttonText;
		}
		
		/// <summary>
		/// RequestLife gets a Send button and the ask text. Every other type gets the gave-heart
		/// text plus the send-one-back text, and only SentLife relabels the button to Accept. The
		/// friend's name is prefixed directly to the localized text with no separator.
		/// </summary>
		private void UpdateMessage() {
			string finalMessage = string.Empty;
			
			if (mailMessageType == FbService.MessageType.SentLife) {
				UpdateButtonText (Localization.GetText("Accept"));
			}
			
			if (mailMessageType == FbService.MessageType.RequestLife) {
				UpdateButtonText (Localization.GetText("Send"));
				finalMessage = friendName + Localization.GetText (askHeartLocalizationKey);
			} else {
				finalMessage =friendName + Localization.GetText (gaveYouHeartLocalizationKey) + " " + Localization.GetText (sendOneBackLocalizationKey);
			}
			
			m_messageText.text = finalMessage;
			FbService.instance.GetProfilePicture(friendUserId, DisplayProfilePic);
			
			
		}
		
		/// <summary>
		/// Callback for the picture request. A reply for any id other than the current friendUserId
		/// is ignored; a matching texture is wrapped in a sprite that covers the whole texture.
		/// </summary>
		internal void DisplayProfilePic (string fbUserId, Texture2D fbProfilePic) {
			Sprite friendProfilePic = null;
			
			if (friendUserId == fbUserId) {
				if (friendProfilePic == null) {
					var rect = new Rect(0, 0, fbProfilePic.width, fbProfilePic.height);
					friendProfilePic = Sprite.Create (fbProfilePic, rect, rect.center);
				}
				
				profilePic = friendProfilePic;
			}
		}
	}
}
