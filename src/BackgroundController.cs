using UnityEngine;
using UnityEngine.UI;

public class BackgroundController : MonoBehaviour {

	public Image back;
	public Image front;

	void Start () {
	
	}

	void Update () {
	
	}

	/// <summary>
	/// Only tints the back image; the sprite is unchanged.
	/// </summary>
	public void ChangeBackgroundTo(Color color, float duration) {
		back.CrossFadeColor(color, duration, false, false);
	}

	public void ChangeBackgroundTo(Sprite sprite, Color color, float duration) {
		// Copies the current look to the front so it can fade out over the new back image.
		front.color = back.color;
		front.sprite = back.sprite;
		back.color = color;
		back.sprite = sprite;
		// The previous fade left the front's renderer alpha at 0; it starts opaque again.
		front.canvasRenderer.SetAlpha(1.0f);
		front.CrossFadeAlpha(0, duration, false);
	}
}
