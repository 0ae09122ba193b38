/*
 * Schedules one local notification under a fixed Id for the coming local midnight and cancels it
 * by that same Id. Nothing is scheduled while the options' notifications flag is false.
 */
using System;
using Assets.SimpleAndroidNotifications;

/// <summary>
/// Red hearts refill on the next calendar day; a local notification tells the player.
/// </summary>
public static class RedShop
{
    const int notificationHeartsRestoredId = 1;

    public static void ScheduleNotificationHeartsRestored()
    {
        if (!StaticData.OptionsData.notifications)
            return;
        NotificationParams notification = new NotificationParams();
        notification.Id = notificationHeartsRestoredId;
        // This is the time left until the next local midnight: at 22:30 it is 1 day minus 22 h 30
        // min, so 1 h 30 min.
        notification.Delay = DateTime.Today.AddDays(1) - DateTime.Now;
        notification.Title = AutoLocalizingText.GetString("Notification.HeartsRestored.Title");
        notification.Message = AutoLocalizingText.GetString("Notification.HeartsRestored.Message");
        notification.SmallIcon = NotificationIcon.Heart;
        NotificationManager.SendCustom(notification);
    }

    public static void CancelNotificationHeartsRestored()
    {
        NotificationManager.Cancel(notificationHeartsRestoredId);
    }
}
