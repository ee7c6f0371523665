using System.Collections.Generic;

/// <summary>
/// One analytics backend; AnalyticsController hands every event and purchase to each registered one.
/// </summary>
public interface AnalyticsExtension {
	void LogEvent(string eventName);
	void LogEvent(string eventName, Dictionary<string, object> parameters);
	void LogPurchase(UnityEngine.Purchasing.PurchaseEventArgs args);
}
