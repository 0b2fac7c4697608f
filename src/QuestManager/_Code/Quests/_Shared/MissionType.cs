/*
 * Kinds of mission goal, from popping or dropping bubbles to collecting emoji.
 */
namespace QuameVio.Emoji
{
    public enum MissionType
    {
        PopColorBubbles,
        DropColorBubbles,
        ActivatePowerup,
        UseSuper,
        ReachTargetScores,
        EnterFrenzy,
        GetNewHighScore,
        PlayRounds,
        CollectEmoji,
        CollectEmojiCharacter
    }
}
