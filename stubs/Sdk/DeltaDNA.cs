// Stand-in for the DeltaDNA analytics SDK (DeltaDNA): DDNA.Instance records each event or
// transaction by logging it with its parameters (key=value, in insertion order) instead of sending it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace DeltaDNA {
	public class DDNA {
		static DDNA instance;

		public static DDNA Instance { get { return instance ?? (instance = new DDNA()); } }

		public string ClientVersion { get; set; }

		/// <summary>
		/// envKey, collectURL and engageURL are ignored here; the real SDK uses them to reach its
		/// collect and engage services.
		/// </summary>
		public void StartSDK (string envKey, string collectURL, string engageURL, string userID = null) {
			Debug.Log("deltadna started " + (userID == null ? "without user" : "for user " + userID) + ", client " + ClientVersion);
		}

		public void RecordEvent (GameEvent gameEvent) {
			Debug.Log("deltadna " + gameEvent.Kind + " " + gameEvent.Name + " " + Text(gameEvent.parameters));
		}

		static string Text (object value) {
			if (value == null) return "null";
			if (value is Product) return Text(((Product)value).values);
			IEnumerable<KeyValuePair<string, object>> pairs = value as IEnumerable<KeyValuePair<string, object>>;
			if (pairs != null) return "{" + string.Join(", ", pairs.Select(kv => kv.Key + "=" + Text(kv.Value))) + "}";
			if (value is IList) return "[" + string.Join(", ", ((IList)value).Cast<object>().Select(Text)) + "]";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public class GameEvent {
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public string Name { get; private set; }
		internal virtual string Kind { get { return "event"; } }

		public GameEvent (string name) { Name = name; }

		public GameEvent AddParam (string key, object value) { parameters[key] = value; return this; }
	}

	public class Transaction : GameEvent {
		internal override string Kind { get { return "transaction"; } }

		public Transaction (string name, string type, Product productsReceived, Product productsSpent) : base(name) {
			parameters["transactionType"] = type;
			parameters["productsReceived"] = productsReceived;
			parameters["productsSpent"] = productsSpent;
		}

		public Transaction SetTransactionId (string id) { parameters["transactionID"] = id; return this; }
		public Transaction SetProductId (string id) { parameters["productID"] = id; return this; }
		public Transaction SetServer (string server) { parameters["transactionServer"] = server; return this; }
		public Transaction SetReceipt (string receipt) { parameters["transactionReceipt"] = receipt; return this; }
	}

	public class Product {
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly List<object> items = new List<object>();

		public Product AddItem (string name, string type, int amount) {
			values["items"] = items;
			items.Add(new Dictionary<string, object> { { "name", name }, { "type", type }, { "amount", amount } });
			return this;
		}

		public Product SetRealCurrency (string type, int amount) {
			values["realCurrency"] = new Dictionary<string, object> { { "type", type }, { "amount", amount } };
			return this;
		}
	}
}
