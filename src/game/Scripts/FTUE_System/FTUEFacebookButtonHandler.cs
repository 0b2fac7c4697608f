/*
 * On each click of its Button, sets FTUEPlayButton.FacebookHold and subscribes
 * FTUEManager.FacebookConnectionSuccess to the sibling FacebookButton's success event.
 */
using UnityEngine;
using UnityEngine.UI;

public class FTUEFacebookButtonHandler : MonoBehaviour 
{
	private FacebookButton facebookButton;

	void Start () 
	{
		facebookButton = GetComponent<FacebookButton>();

		Button button = GetComponent<Button>();
		button.onClick.AddListener( OnfacbookButtonClicked );
	}

	protected virtual void OnfacbookButtonClicked()
	{
		FTUEPlayButton.FacebookHold = true;
		facebookButton.ConnectionSuccessEvent += QuameVio.Emoji.FTUEManager.FacebookConnectionSuccess;
	}
}
