/*
 * Contract for receiving a throw's trajectory as a list of 2D points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public interface IHandleThrownVector
    {
        void HandleThrow(List<Vector2> trajectory);
    }
}
