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
            // The queue is filled as the intro starts (once the mode's intro has set out the board), so that a level's script
            // (the tutorial) finds its active bubble; a test level's bubbles take their place a frame later: its queue fills after the intro.
            fsm.AddState("Intro", new BubbleShooterIntro(), new PacBubbleShooterShowIntroPopup(), new PacBubbleShooterGenerateNextBubble());
            fsm.AddState("Wait For Bubble Queue", new PacBubbleShooterWaitForBubbleQueue());
            fsm.AddState("Next Bubble", new PacBubbleShooterGenerateNextBubble(), new PacBubbleShooterScrollToFitScreen());
            fsm.AddState("Start Turn", new BubbleShooterStartTurn());
            fsm.AddState("Wait For Shot", new BubbleShooterWaitForShot());
            fsm.AddState("Wait For Super", new PacBubbleShooterListenForSuperActivatedDone());
            fsm.AddState("End Turn", new BubbleShooterEndTurn());
            fsm.AddState("Check Game Over", new BubbleShooterCheckGameOver { wonEvent = FsmEvent.GetFsmEvent(GameWonEvent) });
            // A won game pops what is left, waits for those pops, launches the remaining shots as fireworks, waits for them, and ends.
            fsm.AddState("Pop All Bubbles", new PacBubbleShooterPopAllBubbles());
            fsm.AddState("Ready For Fireworks", new PacBubbleShooterReadyForFireworks());
            fsm.AddState("Trigger Win Sequence", new PacBubbleShooterTriggerWinSequence());
            fsm.AddState("Wait For Fireworks", new PacFireworkLauncherWaitForPoppingToEnd());
            fsm.AddState("Game Won", new BubbleShooterWin());
            fsm.AddState("Game Over");
            fsm.AddState("Scroll", new PacBubbleShooterScrollToFitScreen());
            fsm.AddTransition("Intro", "FINISHED", "Wait For Bubble Queue");
            fsm.AddTransition("Wait For Bubble Queue", "FINISHED", "Next Bubble");
            fsm.AddTransition("Next Bubble", "FINISHED", "Start Turn");
            fsm.AddTransition("Start Turn", "FINISHED", "Wait For Shot");
            fsm.AddTransition("Wait For Shot", "FINISHED", "Wait For Super");
            fsm.AddTransition("Wait For Super", "FINISHED", "End Turn");
            fsm.AddTransition("End Turn", "FINISHED", "Check Game Over");
            fsm.AddTransition("Check Game Over", "FINISHED", "Wait For Bubble Queue");
            fsm.AddTransition("Check Game Over", GameWonEvent, "Pop All Bubbles");
            fsm.AddTransition("Pop All Bubbles", "FINISHED", "Ready For Fireworks");
            fsm.AddTransition("Ready For Fireworks", "FINISHED", "Trigger Win Sequence");
            fsm.AddTransition("Trigger Win Sequence", "FINISHED", "Wait For Fireworks");
            fsm.AddTransition("Wait For Fireworks", "FINISHED", "Game Won");
            fsm.AddTransition("Game Won", "FINISHED", "Game Over");
            fsm.AddTransition("Scroll", "FINISHED", "Start Turn");
            // A late board scroll (a turn's end checks it a second later) leaves a wait for the queue or a won game as it is.
            foreach (string waitingState in new[] { "Wait For Bubble Queue", "Ready For Fireworks", "Wait For Fireworks", "Game Over" })
            {
                fsm.AddTransition(waitingState, ForceBoardScrollEvent, waitingState);
            }
            fsm.AddGlobalTransition(ForceBoardScrollEvent, "Scroll");
            if (this is ChampionshipBubbleShooter)
            {
                // A cleared segment (not the last: that one wins) pops what is left and loads the next.
                fsm.AddState("Is Segment Clear", new ChampionshipBubbleShooterIsSegmentClear { yesEvent = FsmEvent.GetFsmEvent("YES"), noEvent = FsmEvent.GetFsmEvent("NO") });
                fsm.AddState("Load Next Segment", new ChampionshipBubbleShooterLoadNextSegment());
                fsm.AddTransition("Check Game Over", "FINISHED", "Is Segment Clear");
                fsm.AddTransition("Is Segment Clear", "YES", "Load Next Segment");
                fsm.AddTransition("Is Segment Clear", "NO", "Wait For Bubble Queue");
                fsm.AddTransition("Load Next Segment", "FINISHED", "Wait For Bubble Queue");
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
