/*
 * Drives the first-time tutorial end to end through PlayerProcess, reading the FTUEText lines from
 * each screen dump in order. A missing or partial profile starts the tutorial, while playerLevel 2
 * skips it. Other tests check the music layer switch near the round's end and the swap and pop
 * sounds.
 */
using Xunit;

public class TutorialTests
{
    private const string Gate = "wait 2; tap Key1; tap Key8; tap CloseButton; wait 1; ";

    // A new player: the title's step, the first scripted round's steps one after another, the missions step on the map after it.
    [Fact]
    public void NewPlayerIsTaughtStepByStep()
    {
        // With no profile written, the player starts as new, so both the age gate and the tutorial
        // appear.
        using var player = new PlayerProcess();
        // Each touch and release, shot and wait moves the tutorial one step. The screen dumps land
        // in steps[1] to steps[9] in the order they appear in the asserts below.
        string[] steps = player.Run(Gate + "screen; tap FTUEPlayButton; wait 1; screen; tap HighFivePlayButton; wait 8; screen; touch 0 0; wait 1; screen; "
            + "release; wait 2; screen; shoot 3.5 0; wait 2; screen; shoot -3 0; wait 16; screen; touch 0 0; release; wait 16; screen; board; "
            + "shoot 1 1; wait 14; tap ConfirmButton; wait 5; screen").Split("scene: ");

        Assert.Contains("FTUEText: Hi-5 needs your help to rescue the emojis! Tap Play to start.", steps[1]);
        Assert.Contains("FTUEText: This is Hi-5!", steps[2]);
        Assert.Contains("FTUEText: Touch and drag to aim.", steps[3]);
        Assert.Contains("FTUEText: Let go to shoot!", steps[4]);
        Assert.Contains("FTUEText: Hit a bomb to blast the bubbles around it!", steps[5]);
        Assert.Contains("FTUEText: Bombs next to each other go off together!", steps[6]);
        Assert.Contains("FTUEText: Popping Hi-5's colour fills his super meter.", steps[7]);
        // The board printed after the super step is expected to show the super at the head of the
        // queue.
        Assert.Contains("queue S ", steps[8]);
        Assert.Contains("FTUEText: These are your missions.", steps[9]);
        // The one round just played counts as 1 of the 2 rounds the mission requires.
        Assert.Contains("Mission1Count: 1/2", steps[9]);
    }

    // The second scripted round's steps, then the map's: the level reward, the Collection button, and the collection's last
    // step, which one tap anywhere closes.
    [Fact]
    public void SecondRoundLeadsToTheCollectionStepsTheLastClosedByATapAnywhere()
    {
        // The profile has an age but no playerLevel, and a round-count mission at 1 of 2, so the
        // run starts at the second scripted round.
        using var player = new PlayerProcess().Write("playerData.json",
            "{\"playerAge\":18,\"currentMissions\":[{\"missionId\":\"Play {0} rounds\",\"cohort\":1,\"totalRequired\":2,\"progress\":1}]}");
        string[] steps = player.Run("wait 2; tap FTUEPlayButton; wait 9; shoot 0 0; wait 10; shoot 2 0; wait 20; touch 0 0; release; wait 40; screen; "
            + "touch 0 0; release; wait 40; screen; touch 0 0; release; wait 1; tap ConfirmButton; wait 13; screen; tap CollectionButton; wait 1; screen; "
            + "touch 0 0; release; screen").Split("scene: ");

        Assert.Contains("FTUEText: FRENZY!", steps[1]);
        Assert.Contains("FTUEText: Your score and the emojis you rescued.", steps[2]);
        Assert.Contains("FTUEText: The emojis you rescue join your collection.", steps[3]);
        Assert.Contains("FTUEText: Rescue a whole set of emojis to win its reward!", steps[4]);
        // The last touch and release closes the collection's final step, so no FTUEText remains on
        // the screen.
        Assert.DoesNotContain("FTUEText", steps[5]);
    }

    [Fact]
    public void PlayerWhoFinishedTheTutorialSeesNoneOfIt()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"hearts\":10}");
        string output = player.Run(Gate + "screen; tap StartButton; wait 3; screen; tap PlayGameButton; wait 1; tap ConfirmButton; wait 8; screen");

        Assert.DoesNotContain("FTUE", output);
        // At 8 seconds into the script the timer still reads 60.00. StartTests reads 59.00 one
        // second later.
        Assert.Contains("TimerText: Time Left: 60.00", output);
    }

    [Fact]
    public void MusicSwitchesToTheFrenzyLayerAndBack()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"hearts\":10,\"playerAge\":18}");
        string[] steps = player.Run("wait 2; tap StartButton; wait 3; tap PlayGameButton; wait 1; tap ConfirmButton; wait 8; screen; wait 52; screen; wait 12; screen")
            .Split("scene: ");

        Assert.Contains("playing: Music0", steps[1]);
        // After the earlier 8 second wait the timer reads 60.00, and 52 more seconds leave 60 - 52
        // = 8.00, where the Frenzy layer is expected.
        Assert.Contains("TimerText: Time Left: 8.00\n", steps[2]);
        Assert.Contains("playing: Frenzy0", steps[2]);
        Assert.Contains("playing: Music0", steps[3]);
    }

    // A swap plays the launcher's swap sound from the PacAudioManager's database; a match plays the pop notes one after another.
    [Fact]
    public void SwapAndMatchPlayTheirSounds()
    {
        using var player = new PlayerProcess().Write("playerData.json", "{\"playerLevel\":2,\"hearts\":10,\"playerAge\":18}");
        // Touching at 2 -7.3 and releasing swaps the launcher's bubbles. Two more swaps follow
        // before the shot, so that the shot makes a match.
        string[] steps = player.Run("wait 2; tap StartButton; wait 3; tap PlayGameButton; wait 1; tap ConfirmButton; wait 9; touch 2 -7.3; release; wait 0.1; screen; "
            + "touch 2 -7.3; release; touch 2 -7.3; release; wait 0.1; shoot 0 0; wait 0.5; screen").Split("scene: ");

        Assert.Contains("BubbleSwap", steps[1]);
        // The pattern requires PopSFX1, PopSFX2 and PopSFX3 in that order on the playing line.
        Assert.Matches("playing: .*PopSFX1, .*PopSFX2, .*PopSFX3", steps[2]);
    }
}
