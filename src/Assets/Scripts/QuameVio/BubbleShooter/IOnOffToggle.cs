/*
 * A readable and writable on/off flag for anything that can be toggled.
 */
namespace QuameVio.BubbleShooter
{
    public interface IOnOffToggle
    {
        bool isOn { get; set; }
    }
}
