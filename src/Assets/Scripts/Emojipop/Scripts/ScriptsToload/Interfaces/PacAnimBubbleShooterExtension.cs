using System;
using UnityEngine;

namespace QuameVio.Emoji
{
    /// <summary>
    /// Ext extension for animation and timeout.
    /// </summary>
    public class PacAnimBubbleShooterExtension : MonoBehaviour
    {
        #region Class Properties
        /// <summary>
        /// Connected Launcher Property
        /// </summary>
        PacBubbleLauncher BubbleLauncher { get; set; }
        #endregion

        #region Constants
        /// <summary>
        /// Thresholds are compared with &gt;= from the largest down, so only one match animation
        /// plays per turn; for example, 15 gives Match_Med. They must stay ascending.
        /// </summary>
        const int SMALL_MATCH_ANIM_THRESHOLD = 7;
		const int MEDIUM_MATCH_ANIM_THRESHOLD = 14;
		const int LARGE_MATCH_ANIM_THRESHOLD = 20;
		/// <summary>
		/// Remaining-bubble bands: 1 or fewer is very panic, 2 to 4 is panic, and 5 or more is
		/// idle. The very-panic value must stay below the panic value because it is tested first.
		/// </summary>
		const int PAC_MAN_PANIC_BUBBLE_COUNT = 4;
		const int PAC_MAN_VERY_PANIC_BUBBLE_COUNT = 1;
        #endregion

        #region Private Data Members
        /// <summary>
		/// Pac-man pop large bubble group events for sad and happy idle details
		/// </summary>
		int m_pacManWowBubbleCount = 0;
        #endregion

        #region Public Interface
        /// <summary>
        /// Used to hide Pacman
        /// </summary>
        /// <param name="hidden">If set to <c>true</c> hide Pacman.</param>
        public void Hide(bool hidden)
        {
            // BubbleLauncher is only set by Init, so every forwarding call here needs Init to have
            // run first.
            BubbleLauncher.Hide(hidden);
        }
        
        /// <summary>
        /// Initialize with specified bubble launcher.
        /// </summary>
        /// <param name="bubbleLauncher">Bubble launcher.</param>
        public void Init(PacBubbleLauncher bubbleLauncher)
        {
            BubbleLauncher = bubbleLauncher;
        }
        
        /// <summary>
        /// Play a PacMan animation
        /// </summary>
        /// <param name="newState">New animation state.</param>
		/// <param name="callbackOnDone">Called when animation state is done, might return the same state if not previously played.</param>
        public void PlayPacManAnimation(PacManAnimStates newState, System.Action<PacManAnimStates> callbackOnDone = null)
        {
            BubbleLauncher.PlayPacManAnimation(newState, callbackOnDone);
        }

		/// <summary>
		/// Play a PacMan animation if current state is already specified
		/// </summary>
		/// <returns><c>true</c>, if pac man animation if state is was played, <c>false</c> otherwise.</returns>
		/// <param name="newState">New state to play.</param>
		/// <param name="triggerStates">State needed to interrupt then play the new state.</param>
		/// <param name="queueIfNot">If set to <c>true</c> queue the new state to play after finished.</param>
		/// <param name="callbackOnDone">Called when animation state is done.</param>
		public bool PlayPacManAnimationIfStateIs(PacManAnimStates newState, PacManAnimStates[] triggerStates, bool queueIfNot = false, System.Action<PacManAnimStates> callbackOnDone = null)
        {
            return BubbleLauncher.PlayPacManAnimationIfStateIs(newState, triggerStates, queueIfNot, callbackOnDone);
        }
        
        /// <summary>
        /// Run the PacMan Animation Bubbles left check.
        /// </summary>
        /// <param name="bubbleCount">Bubble count.</param>
		/// <param name="forceIdle">Forces PacMan to go into idle state.</param>
        public void RunPacManAnimationBubblesLeftCheck(int bubbleCount, bool forceIdle = false)
        {
            // Zero and negative counts also fall into this band.
            if (bubbleCount <= PAC_MAN_VERY_PANIC_BUBBLE_COUNT)
            {
                if (forceIdle)
                {
                    PlayPacManAnimation(PacManAnimStates.Idle_One_Left);
                }
                else
                {
					// The sound needs an exact match, so it plays when the count reaches 1 and
					// stays silent at 0. It is skipped when no audio manager instance exists.
					if(PacAudioManager.PacInstance != null && bubbleCount == PAC_MAN_VERY_PANIC_BUBBLE_COUNT)
					{
						PacAudioManager.PacInstance.PlaySoundEffect(PacAudioManager.PacInstance.AudioDB.GetAudioClip("VeryPanic"));
					}

                    // This interrupts only Idle or Idle_Ten_Left. From any other state it is
                    // queued and plays after the current animation.
                    PlayPacManAnimationIfStateIs(PacManAnimStates.Idle_One_Left, 
				                                 new PacManAnimStates[] { PacManAnimStates.Idle, 
					                                                      PacManAnimStates.Idle_Ten_Left }, 
				                                 true);
                }
            }
            else if (bubbleCount <= PAC_MAN_PANIC_BUBBLE_COUNT)
            {
                if (forceIdle)
                {
                    PlayPacManAnimation(PacManAnimStates.Idle_Ten_Left);
                }
                else
                {
					// The sound plays only at exactly 4, so counts of 3 and 2 stay silent.
					if(PacAudioManager.PacInstance != null && bubbleCount == PAC_MAN_PANIC_BUBBLE_COUNT)
					{
						PacAudioManager.PacInstance.PlaySoundEffect(PacAudioManager.PacInstance.AudioDB.GetAudioClip("Panic"));
					}

                    PlayPacManAnimationIfStateIs(PacManAnimStates.Idle_Ten_Left, 
				                                 new PacManAnimStates[] { PacManAnimStates.Idle, 
					                                                      PacManAnimStates.Idle_One_Left }, 
				                                 true);
                }
            }
            else
            {
                if (forceIdle)
                {
                    PlayPacManAnimation(PacManAnimStates.Idle);
                }
                else
                {
                    // Not queued, so going back to Idle is dropped if Pac-Man is in some other
                    // animation.
                    PlayPacManAnimationIfStateIs(PacManAnimStates.Idle, 
				                                 new PacManAnimStates[] { PacManAnimStates.Idle_One_Left, 
					                                                      PacManAnimStates.Idle_Ten_Left });
                }
            }
        }
        
        /// <summary>
        /// Pac-man pop large bubble group events for sad and happy idle details
        /// </summary>
        public int PacManWowBubbleCount
        {
            get { return m_pacManWowBubbleCount; }
            set { m_pacManWowBubbleCount = value; }
        }
        
        /// <summary>
        /// End of turn check
        /// </summary>
        public void EndOfTurnMatchAnimCheck()
        {
            if(PacManWowBubbleCount >= LARGE_MATCH_ANIM_THRESHOLD)
			{
				// Match animations interrupt only the idle states and are not queued, so a busy
				// Pac-Man skips them.
				PlayPacManAnimationIfStateIs(PacManAnimStates.Match_Large, new PacManAnimStates[] { PacManAnimStates.Idle,
					                                                      PacManAnimStates.Idle_One_Left, 
					                                                      PacManAnimStates.Idle_Ten_Left });
			}
			else if(PacManWowBubbleCount >= MEDIUM_MATCH_ANIM_THRESHOLD)
			{
				PlayPacManAnimationIfStateIs(PacManAnimStates.Match_Med, new PacManAnimStates[] { PacManAnimStates.Idle,
					                                                      PacManAnimStates.Idle_One_Left, 
					                                                      PacManAnimStates.Idle_Ten_Left });
			}
			else if(PacManWowBubbleCount >= SMALL_MATCH_ANIM_THRESHOLD)
			{
				PlayPacManAnimationIfStateIs(PacManAnimStates.Match_Small, new PacManAnimStates[] { PacManAnimStates.Idle,
					                                                      PacManAnimStates.Idle_One_Left, 
					                                                      PacManAnimStates.Idle_Ten_Left });
			}

            // The reset always runs, even below the small threshold, so popped counts never carry
            // into the next turn.
            PacManWowBubbleCount = 0;
        }
        
        /// <summary>
        /// Enables the pac timeout.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        public void EnabledPacTimeout(bool enabled)
        {

        }
        
        /// <summary>
        /// PacAnim action to call "SuperEndOfTurn" in PacShotFinished
        /// </summary>
        public void SuperEndOfTurn()
        {
            BubbleLauncher.SuperEndOfTurn();
        }
        #endregion
    }
}
