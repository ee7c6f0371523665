/*
 * Swaps an Image between on and off sprites. SetState may run before Start; the state is stored
 * and applied once Start finds the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnOffButton : MonoBehaviour {

	public Sprite onStateSprite;
	public Sprite offStateSprite;

	private Image image;
	private bool current = true;

	void Start () {
		image = GetComponent<Image>();
		SetState(current);
	}

	public void SetState(bool state) {
		this.current = state;
		if (this.image == null) {
			return;
		}

		if (state) {
			this.image.sprite = onStateSprite;
		} else {
			this.image.sprite = offStateSprite;
		}
	}
}
