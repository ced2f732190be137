// Stand-in for the Simple Android Notifications plug-in: scheduled notifications are kept in a list, and
// cancelling clears it.
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		public static List<string> scheduled = new List<string>();

		public static void CancelAll() { scheduled.Clear(); }
	}
}
