/*
 * Spiked bubble that pops instead of dropping and sends plain colored shots that touch it back
 * out.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
	public class SpikeyBubble : BaseBubble, IHandleBubbleTouchBeforeActivation
	{
		[SerializeField] private GameObject artPrefab;

		public override void OnSpawn ()
		{
			base.OnSpawn ();
			SetArt(artPrefab, artPlacement);
		}
		
		public override void PopBySuper (int whichSuper, bool isMagicBubbleTrigger)
		{
			// Zeroing m_lockCount first means the base super pop sees no locks on this bubble.
			m_lockCount = 0;
			base.PopBySuper (whichSuper, isMagicBubbleTrigger);
		}
		
		public override void Drop ()
		{
			// Dropping is turned into a pop.
			Pop();
		}

		// Pops if we touch it.
		public virtual void OnBubbleTouchBeforeActivation (IBubble bubble)
		{
			if (bubble.isPopped || bubble.isScheduledToPop)
			{
			    return;
			}

			// The types are matched exactly, so subclasses of these two are not sent back.
			if (!ReferenceEquals(bubble.GetType(), typeof(PacColoredBubble)) && 
			    !ReferenceEquals(bubble.GetType(), typeof(ColoredBubble)))
			{
			    return;
			}

            // Pachinko: play the reverse sound if we're hitting this
            if (PacAudioManager.PacInstance != null)
            {
                AudioManager.instance.PlaySoundEffect(PacAudioManager.PacInstance.AudioDB.GetAudioClip("BubbleHitBad"));
            }
            
            // The touching shot is launched again and popped 0.1 s later.
            bubble.Launch();
            bubble.SchedulePop(0.1f, true);
		}
	}
}
