/*
 * Lets a caller give an object the position it should fly to.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public interface IFlyToTouchLocation
    {
        Vector3 EndPosition { set; }
    }
}
