/*
 * Named animation states, from idle and match sizes through win, lose and exit, valued from 0.
 */
namespace QuameVio.Emoji
{
    public enum PacManAnimStates
    {
        Idle,
        Idle_One_Left,
        Idle_Ten_Left,
        Match_Small,
        Match_Med,
        Match_Large,
        Duck_And_Cover,
        Win,
        Win_Idle,
        Lose,
        Lose_Idle,
        Exit
    }
}
