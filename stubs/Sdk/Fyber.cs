// Stand-in for the Fyber ad SDK (FyberPlugin) and its FyberAdColonyFix Android helper: a request is
// answered on a later frame with an available ad of its format; a started ad reports started, then a
// frame later finished with message CLOSE_FINISHED. Each step is logged; no ad is shown.
using System;
using UnityEngine;

namespace FyberPlugin {
	public enum AdFormat { INTERSTITIAL, REWARDED_VIDEO }
	public enum AdStatus { OK }

	public class Settings { }

	public class Fyber {
		readonly string appId;
		string securityToken;

		Fyber (string appId) { this.appId = appId; }

		public static Fyber With (string appId) { return new Fyber(appId); }

		public Fyber WithSecurityToken (string token) { securityToken = token; return this; }

		public Settings Start () {
			// Nothing is registered here; the real SDK uses appId to start a session with its ad
			// service.
			Debug.Log("fyber: started app " + appId + (string.IsNullOrEmpty(securityToken) ? " without" : " with") + " security token");
			return new Settings();
		}

		internal static string Describe (AdFormat format) { return format == AdFormat.INTERSTITIAL ? "interstitial" : "rewarded video"; }
	}

	public static class FyberCallback {
		// The stand-in never fails, so NativeError and RequestFail are never raised.
#pragma warning disable 0067
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;
#pragma warning restore 0067

		internal static void Available (Ad ad) { if (AdAvailable != null) AdAvailable(ad); }
		internal static void Started (Ad ad) { if (AdStarted != null) AdStarted(ad); }
		internal static void Finished (AdResult result) { if (AdFinished != null) AdFinished(result); }
	}

	public class RequestError {
		public string Description { get; private set; }
	}

	public class AdResult {
		public AdFormat AdFormat { get; private set; }
		public AdStatus Status { get; private set; }
		public string Message { get; private set; }
		internal AdResult (AdFormat format, AdStatus status, string message) { AdFormat = format; Status = status; Message = message; }
	}

	public class Ad {
		public AdFormat AdFormat { get; private set; }

		internal Ad (AdFormat format) { AdFormat = format; }

		public void Start () {
			string what = Fyber.Describe(AdFormat);
			Engine.Later(() => {
				Debug.Log("fyber: " + what + " started");
				FyberCallback.Started(this);
				Engine.Later(() => {
					Debug.Log("fyber: " + what + " finished");
					FyberCallback.Finished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
				});
			});
		}
	}

	public abstract class Requester {
		readonly AdFormat format;

		protected Requester (AdFormat format) { this.format = format; }

		public void Request () {
			string what = Fyber.Describe(format);
			Debug.Log("fyber: " + what + " requested");
			Engine.Later(() => {
				Debug.Log("fyber: " + what + " available");
				FyberCallback.Available(new Ad(format));
			});
		}
	}

	public class InterstitialRequester : Requester {
		InterstitialRequester () : base(AdFormat.INTERSTITIAL) { }
		public static InterstitialRequester Create () { return new InterstitialRequester(); }
	}

	public class RewardedVideoRequester : Requester {
		RewardedVideoRequester () : base(AdFormat.REWARDED_VIDEO) { }
		public static RewardedVideoRequester Create () { return new RewardedVideoRequester(); }
	}
}

public static class FyberAdColonyFix {
	public static void AndroidInitializePlugin () { Debug.Log("ad sdk plugin initialized"); }
	public static void AndroidPause () { Debug.Log("ad sdk paused"); }
	public static void AndroidResume () { Debug.Log("ad sdk resumed"); }
}
