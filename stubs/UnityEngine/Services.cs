// Stand-in for the services the game reaches through the engine: analytics (each event is logged), ads (never
// ready, so the game's no-ad path runs), the social platform (no player is signed in: authentication reports
// failure) and the video namespace (no video is played).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>
		/// Only logs the name and returns Ok, where Unity Analytics sends the event to its service.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			Debug.Log("Analytics: " + customEventName);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Debug.Log("Analytics: transaction " + productId);
			return AnalyticsResult.Ok;
		}
	}

	public static class AnalyticsEvent
	{
		public static AnalyticsResult LevelStart(int levelIndex, IDictionary<string, object> eventData = null)
		{
			Debug.Log("Analytics: level start " + levelIndex);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult LevelComplete(int levelIndex, IDictionary<string, object> eventData = null)
		{
			Debug.Log("Analytics: level complete " + levelIndex);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized { get { return false; } }
		public static bool IsReady(string placementId) { return false; }
		/// <summary>
		/// Shows nothing and calls back with Failed at once, where Unity Ads plays the ad first.
		/// </summary>
		public static void Show(string placementId, ShowOptions showOptions) { showOptions?.resultCallback?.Invoke(ShowResult.Failed); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	internal class SignedOutUser : ILocalUser
	{
		public void Authenticate(Action<bool> callback) { callback(false); }
		public bool authenticated { get { return false; } }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ILocalUser localUser { get; } = new SignedOutUser();
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public static void ShowAchievementsUI() { }
	}
}

namespace UnityEngine.Video
{
	internal class VideoNamespace { }
}
