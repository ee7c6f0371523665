/*
 * Shows one world card with its name and image plus exactly one status element: a price button, a
 * rule text or an unlocked/locked label.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class WorldDisplay : MonoBehaviour {

	public Text titleText;
	public Image worldImage;
	public Button coinsButton;
	public Text priceText;
	public Text ruleText;
	public Text unlockText;

	private int worldPrice;
	/// <summary>
	/// Run by Buy; stored together with the price in SetPrice.
	/// </summary>
	private Action callback;

	public void SetWorld(string name, Sprite sprite) {
		titleText.text = name;
		worldImage.sprite = sprite;
	}

	public void Unlock() {
		coinsButton.gameObject.SetActive(false);
		ruleText.gameObject.SetActive(false);
		unlockText.gameObject.SetActive(true);

		unlockText.text = LocalizationSupport.dictionary["UNLOCKED"];
	}

	/// <summary>
	/// Same layout as Unlock; only the label text differs.
	/// </summary>
	public void Lock() {
		coinsButton.gameObject.SetActive(false);
		ruleText.gameObject.SetActive(false);
		unlockText.gameObject.SetActive(true);

		unlockText.text = LocalizationSupport.dictionary["LOCKED"];
	}

	public void SetPrice(int price, Action cb) {
		this.worldPrice = price;

		coinsButton.gameObject.SetActive(true);
		ruleText.gameObject.SetActive(false);
		unlockText.gameObject.SetActive(false);

		// Shows the price as X-prefixed text, e.g. X500 for a price of 500.
		priceText.text = "X"+price;
		callback = cb;
	}

	public void SetRule(string rule) {
		coinsButton.gameObject.SetActive(false);
		ruleText.gameObject.SetActive(true);
		unlockText.gameObject.SetActive(false);

		ruleText.text = rule;
	}

	public void Buy() {
		// Ignored unless SetPrice gave a positive price and a callback.
		if (worldPrice > 0 && callback != null) {
			callback();
		}
	}
}
