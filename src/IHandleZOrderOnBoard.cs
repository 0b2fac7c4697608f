/*
 * Implementers set their own draw order on the board when HandleZOrderingOnBoard is called.
 */
namespace QuameVio.BubbleShooter
{
    public interface IHandleZOrderOnBoard
    {
        void HandleZOrderingOnBoard();
    }
}
