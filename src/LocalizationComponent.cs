/*
 * Replaces a Text's content, used as a key, with its translation once, then removes this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationComponent : MonoBehaviour {

	void Start () {
		Text t = GetComponent<Text>();

		t.text = LocalizationSupport.dictionary[t.text];

		Destroy(this);
	}
}
