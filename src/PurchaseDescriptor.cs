/*
 * Holds one store product's ids, type, events and price label. The purchase controller supplies
 * its buy action and price. Buy calls the action and shows localized loading text, and ResetPrice
 * puts back the last price set.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchaseDescriptor : MonoBehaviour {

	public string productId;
	public string googleProductId;
	public string appleProductId;
	public ProductType productType;
	public UnityEvent onPurchaseCompleted;
	public UnityEvent onPurchaseFailed;

	public Text priceText;

	private Action<String> buyAction;
	/// <summary>
	/// When true, productId is used for every store; otherwise separate Apple and Google ids are
	/// registered.
	/// </summary>
	public bool usesSameId = true;

	/// <summary>
	/// Stays empty until SetPrice runs, so an earlier ResetPrice blanks the label.
	/// </summary>
	private string prevPrice = string.Empty;

	public void Buy() {
		if (buyAction != null) {
			buyAction (productId);
			priceText.text = LocalizationSupport.dictionary ["LOADING"];
		} else {
			Debug.Log ("Product " + productId + " purchase action is not defined");
		}
	}

	public void SetAction(Action<String> action){
		this.buyAction = action;
	}

	public void SetPrice(String price) {
		priceText.text = price;
		prevPrice = price;
	}

	public void ResetPrice() {
		Debug.Log ("Setting price to: " + prevPrice);
		priceText.text = prevPrice;
	}
}
