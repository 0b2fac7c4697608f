using System.Collections;
using HutongGames.PlayMaker;
using QuameVio.BubbleShooter.Actions;
using QuameVio.Emoji;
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
            // The shooter that plays (Championship's Load, which skips the base one, would leave it unset).
            instance = this;
            PacAnimBubbleShooterExtension pacAnim = GetComponent<PacAnimBubbleShooterExtension>();
            if (pacAnim != null)
            {
                pacAnim.Init(bubbleLauncher as PacBubbleLauncher);
            }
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
            if (this is ChampionshipBubbleShooter)
            {
                // A cleared segment (not the last: that one wins) pops what is left and loads the next.
                fsm.AddState("Is Segment Clear", new ChampionshipBubbleShooterIsSegmentClear { yesEvent = FsmEvent.GetFsmEvent("YES"), noEvent = FsmEvent.GetFsmEvent("NO") });
                fsm.AddState("Load Next Segment", new ChampionshipBubbleShooterLoadNextSegment());
                fsm.AddTransition("Check Game Over", "FINISHED", "Is Segment Clear");
                fsm.AddTransition("Is Segment Clear", "YES", "Load Next Segment");
                fsm.AddTransition("Is Segment Clear", "NO", "Next Bubble");
                fsm.AddTransition("Load Next Segment", "FINISHED", "Next Bubble");
            }
            if (this is GhostAttackBubbleShooter)
            {
                // Once the board stops rotating, what is left hanging drops.
                fsm.AddState("Is Done Rotating", new GhostAttackBubbleShooterIsDoneRotating());
                fsm.AddTransition("End Turn", "FINISHED", "Is Done Rotating");
                fsm.AddTransition("Is Done Rotating", "FINISHED", "Check Game Over");
            }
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
