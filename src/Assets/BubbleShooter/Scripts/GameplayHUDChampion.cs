/*
 * Extends the shared gameplay HUD for championship play. Init requires a championship shooter and
 * attaches a handler that sets the Animator's Sweep flag when the shooter raises its HUD wipe
 * signal, and UnBind detaches that handler before the base cleanup.
 */
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Emoji
{
    public class GameplayHUDChampion : GameplayHUDCommon
    {
        [SerializeField] private Animator m_championSwipe;

        public override void Init(Camera uiCamera, QuameVio.BubbleShooter.BubbleShooter bubbleShooter)
        {
            base.Init(uiCamera, bubbleShooter);

            (bubbleShooter as ChampionshipBubbleShooter).TriggerHUDWipeSequence += PlayChampionshipWipe;
        }
        
        protected override void UnBind()
        {
            // The as-cast yields null for other shooter types, so unbinding is skipped instead of
            // throwing.
            ChampionshipBubbleShooter championShooter = bubbleShooter as ChampionshipBubbleShooter;
            if(championShooter != null)
            {
                championShooter.TriggerHUDWipeSequence -= PlayChampionshipWipe;
            }
            base.UnBind();
        }
        
        void PlayChampionshipWipe()
        {
            m_championSwipe.SetBool("Sweep",true);
        }
    }
}
