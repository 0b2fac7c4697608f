/*
 * Contract with two hooks: a board change starting and visuals being restored.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandlePacSuperSpecialCase
    {
        void SuperBoardChangeStart();
        void SuperRestoreVisuals();
    }
}
