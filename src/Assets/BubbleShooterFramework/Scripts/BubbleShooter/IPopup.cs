/*
 * PopupManager drives popups through this contract: it sets isOn and listens for the ends of
 * intros and outros.
 */
using System;

namespace QuameVio.BubbleShooter
{
    public interface IPopup
    {
        event Action<IPopup> IntroStartEvent;
        event Action<IPopup> IntroEndEvent;
        event Action<IPopup> OutroStartEvent;
        event Action<IPopup> OutroEndEvent;

        bool isOn { get; set; }

        void DispatchForcedCloseEvent();
    }
}
