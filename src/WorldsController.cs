/*
 * Builds the worlds screen as a two-column grid of world cards, one per name, each showing an
 * unlocked, rule, price or locked state. Unlock rules are copied from WorldRuleBehaviour
 * components into a static table shared across instances. Buying a priced world deducts coins,
 * unlocks it, rebuilds the grid and lets the menu show popups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldsController : MonoBehaviour {

	public Sprite[] worldSprites;
	public string[] worldNames;
	public GameObject content;
	public GameObject baseWorldComponent;
	public MainMenu menu;

	public static Dictionary<PlatformDescriptor.WorldType, WorldRuleBehaviour.WorldRule> rules = new Dictionary<PlatformDescriptor.WorldType, WorldRuleBehaviour.WorldRule>();

	void Awake() {
		// Filled once, because Dictionary.Add would throw on a duplicate world if a later instance
		// added the rules again.
		if (rules.Count == 0) {
			foreach (WorldRuleBehaviour behaviour in GetComponents<WorldRuleBehaviour>()) {
				rules.Add(behaviour.world, behaviour.GetRule());
			}
		}

		// Hiding here defers Start, and so LoadWorlds, until the screen is next activated.
		gameObject.SetActive(false);
	}

	void Start() {
		LoadWorlds();
	}

	public void LoadWorlds() {
		foreach (Transform child in this.content.GetComponentsInChildren<Transform>()) {
			// GetComponentsInChildren includes content itself, which must survive.
			if (child != content.transform) {
				GameObject.Destroy(child.gameObject);
			}
		}

		float w = content.GetComponent<RectTransform>().rect.width;

		for (int i = 0; i < this.worldNames.Length; i++) {
			GameObject worldObject = Instantiate(this.baseWorldComponent, this.baseWorldComponent.transform.position, this.baseWorldComponent.transform.rotation);

			worldObject.transform.SetParent(content.transform, false);

			RectTransform rectTransform = worldObject.GetComponent<RectTransform>();

			rectTransform.anchorMin = rectTransform.anchorMax = rectTransform.pivot = new Vector2(i % 2, 1);
			// For card 3: column 3 % 2 = 1 and row 3 / 2 = 1, so x = w - 70 and y = -420.
			rectTransform.localPosition = new Vector3(70f + (i % 2) * (w - 140f), (-60) - 360 * (i / 2), -0.0001f);

			WorldDisplay display = worldObject.GetComponent<WorldDisplay>();

			display.SetWorld(LocalizationSupport.dictionary[this.worldNames[i]], this.worldSprites[i]);

			// The card index is cast to WorldType, so worldNames order must match the enum.
			PlatformDescriptor.WorldType wt = (PlatformDescriptor.WorldType)i;

			if (UserState.current.IsWorldUnlocked(wt)) {
				display.Unlock();
			} else if (rules.ContainsKey(wt)) {
				if(rules[wt].ruleType == WorldRuleBehaviour.RuleType.Level) {
					display.SetRule(String.Format(LocalizationSupport.dictionary["W_REACH_LEVEL"], rules[wt].amount));
				} else if (rules[wt].ruleType == WorldRuleBehaviour.RuleType.Platforms) {
					display.SetRule(String.Format(LocalizationSupport.dictionary["W_JUMP_PLATFORMS"], rules[wt].amount));
				} else {
					// Each closure captures its own wt and rereads the price when tapped.
					display.SetPrice(rules[wt].amount, delegate () {
						if (UserState.current.coins >= rules[wt].amount) {
							UserState.current.coins -= rules[wt].amount;
							UserState.current.UnlockWorld(wt, true);

							this.LoadWorlds();
							this.menu.CheckPopUps();
						} else {
							menu.ShowNotEnoughCoins();
						}
					});
				}
			} else {
				display.Lock();
			}
		}
	}
}
