using System.Collections;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter.Actions;
using QuameVio.PacPop;

namespace QuameVio.BubbleShooter
{
    // A bubble shooter whose turns are run by the PlayMakerFSM on its GameObject.
    public abstract class PlaymakerBubbleShooter : BubbleShooter
    {
        public const string ForceBoardScrollEvent = "ForceBoardScroll";
        public const string GameWonEvent = "GAME WON";

        // Builds the turn loop; the FSM starts on its next frame.
        public override void StartGame()
        {
            PlayMakerFSM playMakerFsm = GetComponent<PlayMakerFSM>();
            if (playMakerFsm == null)
            {
                playMakerFsm = gameObject.AddComponent<PlayMakerFSM>();
            }
            Fsm fsm = playMakerFsm.Fsm;
            fsm.Name = "Bubble Shooter";
            fsm.AddState("Intro", new BubbleShooterIntro(), new PacBubbleShooterShowIntroPopup());
            fsm.AddState("Next Bubble", new PacBubbleShooterGenerateNextBubble(), new PacBubbleShooterScrollToFitScreen());
            fsm.AddState("Start Turn", new BubbleShooterStartTurn());
            fsm.AddState("Wait For Shot", new BubbleShooterWaitForShot());
            fsm.AddState("End Turn", new BubbleShooterEndTurn());
            fsm.AddState("Check Game Over", new BubbleShooterCheckGameOver { wonEvent = FsmEvent.GetFsmEvent(GameWonEvent) });
            fsm.AddState("Game Won");
            fsm.AddState("Scroll", new PacBubbleShooterScrollToFitScreen());
            fsm.AddTransition("Intro", "FINISHED", "Next Bubble");
            fsm.AddTransition("Next Bubble", "FINISHED", "Start Turn");
            fsm.AddTransition("Start Turn", "FINISHED", "Wait For Shot");
            fsm.AddTransition("Wait For Shot", "FINISHED", "End Turn");
            fsm.AddTransition("End Turn", "FINISHED", "Check Game Over");
            fsm.AddTransition("Check Game Over", "FINISHED", "Next Bubble");
            fsm.AddTransition("Check Game Over", GameWonEvent, "Game Won");
            fsm.AddTransition("Scroll", "FINISHED", "Start Turn");
            fsm.AddTransition("Game Won", ForceBoardScrollEvent, "Game Won");
            fsm.AddGlobalTransition(ForceBoardScrollEvent, "Scroll");
        }

        protected override IEnumerator IntroSequence()
        {
            BubbleShooterScrollIntroAnimation introScroll = GetComponentInChildren<BubbleShooterScrollIntroAnimation>();
            if (introScroll != null)
            {
                yield return StartCoroutine(introScroll.Play(board));
            }
        }
    }
}
