/*
 * Wraps the Fyber ad SDK as a persistent singleton that fetches and shows interstitials and
 * rewarded videos. A request stores a callback, which OnAdAvailable fires once an ad arrives. The
 * Show methods start a ready ad and store the callbacks that OnAdFinished invokes and then clears.
 * A started ad is dropped, so each ad plays once and a new one must be requested.
 */
using FyberPlugin;
using System;
using UnityEngine;

public class FyberController : MonoBehaviour
{
	public string androidAppId;
	public string iosAppId;
	public int interstitialRate;
	public string androidSecurityToken;
	public string iosSecurityToken;

	public static FyberController instance;

	Ad interstitialAd;
	Ad rewardedVideoAd;

	Action onVideoLoaded;
	Action onVideoCompleted;
	Action onVideoError;

	Action onInterstitialLoaded;
	Action onInterstitialClosed;

	int interstitialCount = 0;

	void Awake ()
	{
		if (instance == null)
		{
			// Only the Android app id and token are passed to the SDK here.
			string appId = androidAppId;

			Fyber.With(appId)
				.WithSecurityToken(androidSecurityToken)
				.Start();
			FyberCallback.NativeError += HandleError;
			FyberCallback.AdAvailable += OnAdAvailable;
			FyberCallback.RequestFail += OnRequestFail;
			FyberCallback.AdStarted += OnAdStarted;
			FyberCallback.AdFinished += OnAdFinished;

			FyberAdColonyFix.AndroidInitializePlugin();
			Debug.Log("Fyber initialized");

			DontDestroyOnLoad(this.gameObject);
			instance = this;
		} else {
			// Later copies destroy their whole GameObject, leaving the first instance in charge.
			Destroy(this.gameObject);
		}
	}

	public static void Stop()
	{

	}

	public void HandleError(string message) {
		Debug.LogError(message);
	}

	void OnAdAvailable(Ad ad)
	{
		switch (ad.AdFormat)
		{
		case AdFormat.INTERSTITIAL:
			interstitialAd = ad;
			if (onInterstitialLoaded != null) {
				onInterstitialLoaded();
			}
			break;

		case AdFormat.REWARDED_VIDEO:
			rewardedVideoAd = ad;
			if (onVideoLoaded != null) {
				onVideoLoaded();
			}
			break;
		}
	}

	void OnAdNotAvailable(Ad ad) {
		switch (ad.AdFormat)
		{
		case AdFormat.INTERSTITIAL:
			interstitialAd = null;
			break;

		case AdFormat.REWARDED_VIDEO:
			rewardedVideoAd = null;
			break;
		}
	}

	/// <summary>
	/// Clears the stored ad once playback starts, so the readiness checks report false until
	/// another ad arrives.
	/// </summary>
	void OnAdStarted(Ad ad) {
		switch (ad.AdFormat)
		{
		case AdFormat.INTERSTITIAL:
			interstitialAd = null;
			break;

		case AdFormat.REWARDED_VIDEO:
			rewardedVideoAd = null;
			break;
		}
	}

	void OnAdFinished(AdResult result)
	{
		switch (result.AdFormat)
		{
		case AdFormat.INTERSTITIAL:
			Debug.Log("Interstitial closed with result: " + result.Status + "and message: " + result.Message);
			if (onInterstitialClosed != null) {
				onInterstitialClosed();
				onInterstitialClosed = null;
			}
			break;

		case AdFormat.REWARDED_VIDEO:
			Debug.Log("rewarded video closed with result: " + result.Status + "and message: " + result.Message);
			// Only a CLOSE_FINISHED message counts as completion; any other result calls the error
			// callback when one is set.
			if (result.Message=="CLOSE_FINISHED" && onVideoCompleted!=null) {
				onVideoCompleted();
			} else if (onVideoError!=null) {
				onVideoError();
			}
			onVideoCompleted = null;
			onVideoError = null;
			break;
		}
	}

	public static void RequestInterstitial(Action callback) {
		if (instance != null) {
			// Counts requests and acts only on every interstitialRate-th one. With a rate of 3,
			// the first two calls do nothing. The third either runs the callback at once or
			// requests an ad and runs the callback when the ad arrives. The count then resets to
			// 0.
			instance.interstitialCount += 1;
			if (instance.interstitialCount >= instance.interstitialRate) {
				if (IsInterstitialReady()) {
					callback();
					instance.onInterstitialLoaded = null;
				} else {
					InterstitialRequester.Create().Request();
					instance.onInterstitialLoaded = callback;
				}
				instance.interstitialCount = 0;
			}
		}
	}

	public static void RequestRewardedVideo(Action callback) {
		if (instance != null) {
			if (IsVideoReady()) {
				callback();
				instance.onVideoLoaded = null;
			} else {
				RewardedVideoRequester.Create().Request();
				instance.onVideoLoaded = callback;
			}
		}
	}

	public static bool IsVideoReady() {
		return instance != null && instance.rewardedVideoAd != null;
	}

	public static bool IsInterstitialReady()
	{
		return instance != null && instance.interstitialAd != null;
	}

	/// <summary>
	/// Does nothing when no interstitial is ready, and the callback is then never called.
	/// </summary>
	public static void ShowInterstitial(Action callback) {
		if (IsInterstitialReady()) {
			instance.onInterstitialClosed = callback;
			instance.interstitialAd.Start();
			instance.interstitialAd = null;
		}
	}

	public static void ShowVideo(Action callback, Action error) {
		// As with interstitials, a call without a ready video is ignored and neither callback
		// runs.
		if (IsVideoReady()) {
			instance.onVideoCompleted = callback;
			instance.onVideoError = error;
			instance.rewardedVideoAd.Start();
			instance.rewardedVideoAd = null;
		}
	}

	void OnRequestFail (RequestError error)
	{
		Debug.Log("OnRequestError: " + error.Description);
	}
}
