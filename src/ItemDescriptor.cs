/*
 * A pickup that grows from zero size, then on touching the player reports its type to the game
 * logic, plays its sound, leaves particles and destroys itself.
 */
using UnityEngine;

public class ItemDescriptor : MonoBehaviour {

	public enum UsableItem {SlowDown, Fly, Flip, None};

	public enum ItemType {Usable, Coin, Hourglass, BadLuck};

	public AudioClip itemSound;
	public GameObject particles;

	public ItemType itemType = ItemType.Coin;

	private float scaleSeconds = 0.5f;


	void Start () {
		transform.localScale = Vector3.zero;
		if (itemSound) {
			AudioCenter.PrepareClip (itemSound);
		}
	}

	void Update() {
		if (scaleSeconds > 0) {
			// Grows 2 units per second for 0.5 seconds up to a scale of 1; with frames of 0.3 and
			// 0.2 seconds it adds 0.6 and then 0.4.
			transform.localScale += Vector3.one * 2.0f * Mathf.Min (Time.deltaTime, scaleSeconds);
			scaleSeconds -= Time.deltaTime;
		}
	}

	void OnTriggerEnter(Collider hit) {
		if (hit.gameObject.tag == "GameController") {
			GameLogic.current.GetItem(itemType);
			AudioCenter.PlayClipAtPoint (itemSound, transform.position);
			if (particles) {
				GameObject particle = Instantiate (particles, transform.position, transform.rotation);
				// The particles are put under the item's parent so they remain after the item is
				// destroyed.
				particle.transform.SetParent(transform.parent);
			}
			Destroy (gameObject);
		}
	}
}
