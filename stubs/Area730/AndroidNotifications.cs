// Stand-in for the Area730 Android local notifications plugin: scheduled notifications are recorded in
// AndroidNotifications.Scheduled (see DESIGN.md).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id;
        public string Title;
        public string Body;
        public TimeSpan Delay;
        public bool AutoCancel;
    }

    public class NotificationBuilder
    {
        private readonly Notification m_notification;

        public NotificationBuilder(int id, string title, string body)
        {
            m_notification = new Notification { Id = id, Title = title, Body = body };
        }

        public NotificationBuilder setDelay(TimeSpan delay)
        {
            m_notification.Delay = delay;
            return this;
        }

        public NotificationBuilder setAutoCancel(bool autoCancel)
        {
            m_notification.AutoCancel = autoCancel;
            return this;
        }

        public NotificationBuilder setId(int id)
        {
            m_notification.Id = id;
            return this;
        }

        public Notification build()
        {
            return m_notification;
        }
    }

    public static class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();

        /// <summary>
        /// Only adds the notification to Scheduled and logs it, unlike the Area730 plugin, which
        /// schedules a real Android system notification.
        /// </summary>
        public static void scheduleNotification(Notification notification)
        {
            Scheduled.Add(notification);
            Debug.Log("AndroidNotifications: scheduled " + notification.Id + " in " + notification.Delay + ": " + notification.Body);
        }

        public static void cancelNotification(int id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
        }
    }
}
