using QuameVio.BubbleShooter;

namespace Spin.DataAccess
{
    // Level data of the MessageCollect example editor: the placeholder level format.
    public class LevelData_mc : PlaceholderLevelData
    {
    }
}
