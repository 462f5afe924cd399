// Stand-in for the Unity Ads service: always initialised, ready unless the host says not, and a shown ad reports it finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized => true;
		public static bool IsReady() => Host.AdsReady;

		public static void Show(string placementId, ShowOptions options)
		{
			Console.WriteLine("[Ad] a video ad played");
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
