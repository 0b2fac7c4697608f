/*
 * Loads the next championship segment, plays a looping transition sound, and finishes when the
 * shooter reports the segment loaded.
 */
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter;
using DG.Tweening;
using QuameVio.Emoji;

namespace QuameVio.PacPop
{
	[ActionCategory("Championship Bubble Shooter")]
	public class ChampionshipBubbleShooterLoadNextSegment : ChampionshipBubbleShooterAction
	{
		/// <summary>
		/// Holds the sound ID, with -1 meaning no sound is playing, so the sound starts once and
		/// stops once.
		/// </summary>
		private int scrollSFXID = -1;

		public override void OnEnter ()
		{
			base.OnEnter ();

			// In bonus mode no segment is loaded, so the action ends at once.
			if((this.bubbleShooter as FoodBubbleShooter).IsBonusModeEnabled)
			{
				this.Finish();
				return;
			}

			// The handler is attached before the load starts, so a load that completes during the
			// call still reaches it.
			this.championshipBubbleShooter.SegmentLoadedEvent += OnSegmentLoadedEvent;

			this.championshipBubbleShooter.LoadNextSegment();

			if(this.scrollSFXID < 0)
			{

            this.scrollSFXID = AudioManager.instance.PlaySoundEffect(this.championshipBubbleShooter.m_audioDatabase.GetAudioClip("levelTransition"), 1f, true);
				
			}
		}

		private void OnSegmentLoadedEvent()
		{
			if(this.scrollSFXID >= 0)
			{
				AudioManager.instance.StopSoundEffect(this.scrollSFXID);
				this.scrollSFXID = -1;
			}

			// Detaching the handler stops later segment loads from finishing this action again and
			// stops handlers piling up each time it is entered.
			this.championshipBubbleShooter.SegmentLoadedEvent -= OnSegmentLoadedEvent;

			this.Finish();
		}
	}
}
