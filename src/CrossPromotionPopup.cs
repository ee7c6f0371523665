/*
 * Shows the cross-promotion image once per run: each frame it waits until games are ready, then
 * shows the image's parent, loads a random image and keeps its link for Click.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionPopup : MonoBehaviour {

	public RawImage crossPromotionImage;
	private string url;

	private bool done = false;

	void Start() {
		if (CrossPromotion.showed) {
			// Destroy(this) removes only this component, not the popup object.
			Destroy (this);
		}
	}

	void Update () {
		if (!CrossPromotion.showed && CrossPromotion.IsReady()) {
			crossPromotionImage.transform.parent.gameObject.SetActive (true);
			url = CrossPromotion.UpdateImage (crossPromotionImage);
			CrossPromotion.showed = true;
		}
	}

	public void Click() {
		// url stays null until the image has been shown, so earlier clicks do nothing.
		if (url != null) {
			Application.OpenURL (url);
			crossPromotionImage.transform.parent.gameObject.SetActive (false);
		}
	}
}
