// Stand-in for Simple Android Notifications' NotificationIcon (the plug-in's older namespace
// Assets.SimpleAndroidNotifications, which StateHolder imports). Notifications are not rebuilt here.
namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Event
    }
}
