/*
 * A social login contract: log in and out, check the login state, and hear of connection success,
 * failure with a string, or a status change.
 */
using System;

namespace QuameVio.ServerService
{
    public interface ISocialService
    {
        event Action ConnectionSuccessfulEvent;
        event Action<string> ConnectionFailedEvent;
        event Action ConnectionStatusChangedEvent;
        bool IsLoggedIn { get; }
        void Login();
        void LogOut();
    }
}
