/*
 * Shows a rating prompt that raises RateEvent when its rate button is clicked; the listener is
 * added on enable and removed on disable. ratingsCount is set through SetRating and cleared to
 * zero each time the intro starts.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using QuameVio.BubbleShooter;

namespace QuameVio.Emoji{
	public class PacRateAppPopup : ClosePopup {
		// MEMBERS
		[SerializeField] Button rateButton = null;
		[HideInInspector] public int ratingsCount = 0;
		public event Action RateEvent;

		protected override void OnIntroStart ()
		{
			base.OnIntroStart ();
			ResetRating ();
		}
		
		// NON-OVERRIDE METHODS
		protected override void OnEnable()
		{
			base.OnEnable();
			rateButton.onClick.AddListener(OnRateClicked);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			if(rateButton)
			{
				rateButton.onClick.RemoveListener(OnRateClicked);
			}
		}

		void OnRateClicked()
		{
			if(RateEvent != null)
			{
				RateEvent();
			}
		}

		public void SetRating(int count){
			ResetRating ();
			ratingsCount = count;
		}
		private void ResetRating(){
			ratingsCount = 0;
		}
	}
}
