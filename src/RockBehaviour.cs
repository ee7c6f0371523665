/*
 * Break plays the rock sound, leaves particles under the rock's parent so they outlive it, and
 * destroys the rock.
 */
using UnityEngine;

public class RockBehaviour : MonoBehaviour {

	public AudioClip rockSound;
	public GameObject particles;

	void Start () {
	
	}

	public void Break() {
		AudioCenter.PlayClipAtPoint (rockSound, transform.position);
		if (particles) {
			GameObject particle = Instantiate (particles, transform.position, transform.rotation);
			particle.transform.SetParent (transform.parent);
		}
		Destroy (gameObject);
	}
}
