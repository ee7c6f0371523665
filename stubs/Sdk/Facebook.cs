// Stand-in for the Facebook SDK (Facebook.Unity): FB.Init calls back on a later frame; app events and
// purchases are logged with their parameters (key=value, in insertion order) instead of being sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {
	public delegate void InitDelegate ();

	public static class FB {
		public static void Init (InitDelegate onInitComplete) {
			Engine.Later(() => { if (onInitComplete != null) onInitComplete(); });
		}

		public static void LogAppEvent (string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) {
			Debug.Log("facebook event " + logEvent + (valueToSum.HasValue ? " " + Text(valueToSum.Value) : "") + " " + Text(parameters ?? new Dictionary<string, object>()));
		}

		public static void LogPurchase (float logPurchase, string currency = null, Dictionary<string, object> parameters = null) {
			Debug.Log("facebook purchase " + Text(logPurchase) + (string.IsNullOrEmpty(currency) ? "" : " " + currency) + " " + Text(parameters ?? new Dictionary<string, object>()));
		}

		static string Text (object value) {
			if (value == null) return "null";
			IEnumerable<KeyValuePair<string, object>> pairs = value as IEnumerable<KeyValuePair<string, object>>;
			if (pairs != null) return "{" + string.Join(", ", pairs.Select(kv => kv.Key + "=" + Text(kv.Value))) + "}";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
