/*
 * Round-trips an object's state through a string: ToSaveString out, Load back in.
 */
namespace QuameVio.BubbleShooter
{
    public interface ISaveable
    {
        string ToSaveString();
        void Load(string serializedString);
    }
}
