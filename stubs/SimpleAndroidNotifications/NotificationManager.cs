// Stand-in for the Simple Android Notifications plug-in: nothing here schedules a notification, so cancelling
// them all has nothing to clear.
namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		public static void CancelAll() { }
	}
}
