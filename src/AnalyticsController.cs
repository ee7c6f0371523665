/*
 * Fans analytics calls out to every extension passed to Register, so game code logs once through
 * the instance that Start creates. DeltaDNAAnalytics and FacebookAnalytics register themselves
 * once their SDKs are started.
 */
using System.Collections.Generic;
using UnityEngine;


public class AnalyticsController : AnalyticsExtension {

	public static AnalyticsController instance = null;

	/// <summary>
	/// A list, so an extension registered twice receives each call twice.
	/// </summary>
	static List<AnalyticsExtension> exts = new List<AnalyticsExtension>();

	public static void Start()
	{
		if (instance == null)
		{
			instance = new AnalyticsController();
		}
	}

	public static void Register(AnalyticsExtension ext)
	{
		exts.Add(ext);
	}

	public void LogEvent(string eventName)
	{
		foreach (AnalyticsExtension ext in exts)
		{
			ext.LogEvent(eventName);
		}
	}

	public void LogEvent(string eventName, Dictionary<string, object> parameters)
	{
		foreach (AnalyticsExtension ext in exts)
		{
			ext.LogEvent(eventName, parameters);
		}
	}

	public void LogPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
	{
		foreach (AnalyticsExtension ext in exts)
		{
			ext.LogPurchase(args);
		}
	}
}
