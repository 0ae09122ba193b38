// Stands in for the Simple Android Notifications plug-in: scheduled notifications are kept in Scheduled and printed.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public static List<NotificationParams> Scheduled = new List<NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            // A notification never fires here; it stays in Scheduled until it is cancelled or
            // replaced by one with the same Id.
            Scheduled.RemoveAll(n => n.Id == notificationParams.Id);
            Scheduled.Add(notificationParams);
            Console.WriteLine("[Notification] scheduled " + notificationParams.Id + " in " + notificationParams.Delay + ": " + notificationParams.Title + " - " + notificationParams.Message);
        }

        public static void Cancel(int id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
            Console.WriteLine("[Notification] cancelled " + id);
        }
    }
}
