/*
 * An optional qualifier on a mission, such as needing a character.
 */
namespace QuameVio.Emoji
{
    public enum MissionModifier
    {
        None,
        WithCharacter
    }
}
