/*
 * Decides when a full-screen ad may appear and shows it through Unity Ads. The death count and
 * last show time are static, so they persist across scene reloads and are shared by every
 * instance. Callers count a death first, then ask ShouldShowAd. ShowFullScreenAd resets both
 * values whenever it starts an ad.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour {
	static int _numberOfDeathsSinceLastAd = 0;
	static float _lastAdShowTime = 0;

	public int MinIntervalBetweenAds = 5 * 60; //Minimum 5 minutes between ads
	public int MinDeathsBetweenAds = 3;
	public int MaxDeathsBetweenAds = 10;
	
	public bool ShowFullScreenAd(Action<ShowResult> resultCallback) {
		if(Advertisement.isInitialized && Advertisement.IsReady()) {
			var so = new ShowOptions();
			so.resultCallback = resultCallback;
			
			Advertisement.Show(null, so);

			_lastAdShowTime = Time.time;
			_numberOfDeathsSinceLastAd = 0;
			return true;
		}
		return false;
	}

	public void IncrementDeathCount() {
		_numberOfDeathsSinceLastAd++;
	}

	public bool ShouldShowAd() {
		if(Advertisement.isInitialized && Advertisement.IsReady()) {
			// An ad is due after the minimum deaths plus the minimum interval, or after the
			// maximum deaths at any time. With defaults and no earlier ad: 3 deaths at Time.time
			// 240 gives 300 <= 240, so false; a 10th death gives true.
			if((_numberOfDeathsSinceLastAd >= MinDeathsBetweenAds && _lastAdShowTime + MinIntervalBetweenAds <= Time.time) || _numberOfDeathsSinceLastAd >= MaxDeathsBetweenAds) {
				return true;
			}
		}
		return false;
	}
}
