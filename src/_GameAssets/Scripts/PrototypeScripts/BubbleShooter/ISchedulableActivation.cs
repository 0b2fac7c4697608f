/*
 * Lets an activation be scheduled with a given time value.
 */
namespace QuameVio.BubbleShooter
{
    public interface ISchedulableActivation
    {
        void ScheduleActivate(float howMuchTime);
    }
}
