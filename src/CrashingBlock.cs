/*
 * An obstacle driven by a looping animation. Each frame it reads how far through the current cycle
 * it is. In the middle of the cycle it drifts toward the player. Near the end it spawns dust,
 * plays the crash sound and shrinks by 0.2, and it destroys itself once its x scale is 0.9 or
 * less. With a scale of 1, Start raises it to 1.2, so it lands twice. Its trigger crashes the
 * player at most once, and only late in the cycle.
 */
using UnityEngine;

public class CrashingBlock : MonoBehaviour {

	public GameObject dustParticle;
	public AudioClip crashSound;

	private Animator blockAnimator;
	private float time;

	/// <summary>
	/// Starting as true means no dust appears until the first cycle has passed below 0.2.
	/// </summary>
	private bool particlesCreated = true;
	private bool alreadyHit = false;

	void Start () {
		blockAnimator = GetComponentInChildren<Animator> ();
		transform.localScale += Vector3.one * 0.2f;
		if (crashSound) {
			AudioCenter.PrepareClip (crashSound);
		}
	}
	
	// Update is called once per frame
	void Update () {
		PlayerController p = PlayerController.current;
		time = blockAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime % 1.0f;
		if (time > 0.85f && !particlesCreated) {
			GameObject particle = Instantiate (dustParticle, transform.position, transform.localRotation);
			particle.transform.parent = GameLogic.current.transform;
			if (crashSound) {
				AudioCenter.PlayClipAtPoint (crashSound, transform.position);
			}
			particlesCreated = true;
			transform.localScale -= Vector3.one * 0.2f;
			if (transform.localScale.x <= 0.9f) {
				Destroy (gameObject);
			}
		} else if (time < 0.2f) {
			particlesCreated = false;
		}
		if (time < 0.2f || time > 0.7f)
			return;
		if (p) {
			// Each frame closes 8 * deltaTime of the gap to the player, and only while the cycle
			// is between 0.2 and 0.7.
			transform.position += (p.transform.position - transform.position) * Time.deltaTime * 8.0f;
		}
	}

	void OnTriggerStay(Collider hit) {
		if (hit.gameObject.tag == "GameController" ){
			if (time > 0.82f) {
				// alreadyHit is never cleared, so one block crashes the player at most once.
				if (!alreadyHit) {
					hit.GetComponent<PlayerController> ().CrashByBlock ();
					alreadyHit = true;
				}
			}
		}
	}

	public void KillBlock() {
		GameObject particle = Instantiate (dustParticle, transform.position, transform.localRotation);
		particle.transform.parent = GameLogic.current.transform;
		if (crashSound) {
			AudioCenter.PlayClipAtPoint (crashSound, transform.position);
		}
		Destroy (gameObject);
	}
}
