// Stand-in for Simple Android Notifications' NotificationManager (the plug-in's newer namespace
// SimpleAndroidNotifications, which Constants imports). Notifications are not rebuilt here: nothing is
// shown; what is scheduled is recorded in Scheduled until cancelled, for tests.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

namespace SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        // Stand-in only: the notifications scheduled and not cancelled, oldest first.
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        private static int s_LastId;

        static NotificationManager()
        {
            Engine.Resetting += () =>
            {
                Scheduled.Clear();
                s_LastId = 0;
            };
        }

        // Returns the notification's id.
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            Scheduled.Add(new ScheduledNotification { Delay = delay, Title = title, Message = message });
            return ++s_LastId;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }

    // Stand-in only: one recorded notification.
    public class ScheduledNotification
    {
        public TimeSpan Delay;
        public string Title;
        public string Message;
    }
}
