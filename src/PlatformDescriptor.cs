/*
 * Holds one platform tile's gameplay properties and animates how it leaves or enters play: a shake
 * followed by a tumbling fall, a fast sink when discarded, or a flip about the x axis. Update
 * checks these states in a fixed priority (discarding, then falling, then positive or negative
 * flippingTime), so only one animation runs per frame. Speed changes scale every child Animator
 * and TextureMoving together and record the factor in speed, which RestoreSpeed divides back out.
 * An attached item sinks with a discarded platform, shrinks while it falls, and is destroyed with
 * it.
 */
using UnityEngine;

[System.Serializable]
public class PlatformDescriptor : MonoBehaviour {
	public enum TerrainType {Grass, Mud, Ice, Water, Quicksand, Lava, Neutral, NoTime, Any};
	public enum WorldType {Grass, Desert, Snow, Fire, Beach, Plumber, Underwater, Any};
	public enum BreakType {Always, SomeCharacters, Never};
	public enum CorrectionBehaviour {Enable, Disable};
	public enum DirectionBehaviour {Maintain, Change, None};
	public TerrainType terrain;
	public float height;
	public bool maintainPreviousDirection;
	public bool safe = true;
	public bool rotable = true;
	public bool stoppable;
	public DirectionBehaviour directionBehaviour = DirectionBehaviour.None;
	public BreakType breakType = BreakType.Never;
	public CorrectionBehaviour correctionBehaviour;
	public AudioClip stepFx;
	public WorldType[] worlds;
	public GameObject[] nextPlatform;
	public GameObject particles;

	public int number;


	bool falling;
	bool discarding;
	float flippingTime;
	Vector3 rotationVector;
	float startTime;
	GameObject attachedItem;
	float speed = 1.0f;

	// Use this for initialization
	void Start () {
		// Each axis gets an integer from 0 to 4, because the int overload of Random.Range excludes
		// its maximum; this vector is both the tumble axis and the per-frame tumble amount while
		// falling.
		rotationVector.x = Random.Range(0, 5);
		rotationVector.y = Random.Range(0, 5);
		rotationVector.z = Random.Range(0, 5);
		if (stepFx)
			AudioCenter.PrepareClip(stepFx);
	}
	
	// Update is called once per frame
	public void Update () {
		if (discarding) {
			transform.Translate(Vector3.down * Time.deltaTime * 30.0f);
			if (attachedItem)
				attachedItem.transform.Translate(Vector3.down * Time.deltaTime * 30.0f);
		} else 
		if (falling) {
			// For the first 0.8 seconds after startTime the platform wobbles; after that it drops
			// 0.3 units and tumbles on every frame, regardless of frame time. A negative extraTime
			// in Shake moves startTime earlier, so Shake(-0.1f) leaves a 0.7-second wobble and the
			// default Shake() gives 1.6 seconds.
			if (Time.time > startTime + 0.8f) {
				transform.Translate(Vector3.down * 0.3f, Space.World);
				transform.Rotate(rotationVector, Space.Self);
				if (attachedItem) {
					if (attachedItem.transform.localScale.x > 0.0f)
						attachedItem.transform.localScale -= Vector3.one * 0.1f;
				}
			} else {
				// Cosine of elapsed time times 40 swings between -1 and 1, so the platform rocks
				// back and forth while drifting down 0.005 units per frame with a bob of up to
				// 0.04 either way.
				float deltaY = Mathf.Cos((Time.time - startTime) * 40);
				transform.Rotate(rotationVector * deltaY * 0.3f, Space.Self);
				transform.Translate(Vector3.down * (0.005f + 0.04f * deltaY), Space.World);
			}
		} else if (flippingTime > 0.0f) {
			// Positive flippingTime means flipping out: the platform spins at 1080 degrees per
			// second and is destroyed when the timer runs out.
			transform.Rotate(Vector3.right * Time.deltaTime * 360.0f * 3);
			flippingTime -= Time.deltaTime;
			if (flippingTime <= 0.0f) {
				Destroy(this.gameObject);
				flippingTime = 0.0f;
			}
		} else if (flippingTime < 0.0f) {
				// Negative flippingTime means flipping in, and the timer counts up to zero. The
				// overshoot past zero is rotated back, so the spin totals exactly 540 degrees;
				// together with the -180 from FlipIn, that is one full turn back to the start
				// orientation.
				transform.Rotate(Vector3.right * Time.deltaTime * 360.0f * 3);
				flippingTime += Time.deltaTime;
				if (flippingTime >= 0.0f) {
					transform.Rotate(-Vector3.right * flippingTime * 360 * 3);
					flippingTime = 0.0f;
				}
		}
	}

	/// <summary>
	/// Starts the fall with no extra wobble delay unless the platform is already falling, and in
	/// either case schedules destruction 3 seconds later.
	/// </summary>
	public void MarkToDestroy() {
		if (!falling) {
			falling = true;
			startTime = Time.time;
		}
		Invoke("DestroyPlatform", 3.0f);	
	}

	public void Shake() {
		Shake(0.8f);
	}

	/// <summary>
	/// Only the first call sets startTime, and later calls while falling change nothing. Unlike
	/// MarkToDestroy, this schedules no destruction.
	/// </summary>
	public void Shake(float extraTime) {
		if (!falling) {
			falling = true;
			startTime = Time.time + extraTime;
		}
		
	}

	void DestroyPlatform() {
		Destroy(this.gameObject);
		if (attachedItem)
			Destroy(attachedItem);
	}

	/// <summary>
	/// The check against speed 0.5 keeps repeated calls from halving the animations again.
	/// </summary>
	public void StopPlatform() {
		if (speed == 0.5f)
			return;
		Animator[] allAnimators = GetComponentsInChildren<Animator>();
		foreach (Animator a in allAnimators)
			a.speed *= 0.5f;

		TextureMoving[] allMovings = GetComponentsInChildren<TextureMoving>();
		foreach (TextureMoving tm in allMovings)
			tm.ChangeSpeed(tm.speed * 0.5f);

		speed = 0.5f;
	}

	/// <summary>
	/// Example: an animator at 1.0 runs at 0.2 afterwards, and the guard keeps a second call from
	/// taking it to 0.04.
	/// </summary>
	public void ReduceSpeed() {
		if (speed == 0.2f)
			return;
		Animator[] allAnimators = GetComponentsInChildren<Animator>();
		foreach (Animator a in allAnimators)
			a.speed *= 0.2f;

		TextureMoving[] tm = GetComponentsInChildren<TextureMoving>();
		foreach (TextureMoving tmi in tm)
			tmi.ChangeSpeed(tmi.speed * 0.2f);
		speed = 0.2f;
	}


	/// <summary>
	/// Divides by the current state's factor, which undoes either StopPlatform or ReduceSpeed.
	/// </summary>
	public void RestoreSpeed() {
		// Example: after ReduceSpeed, an animator at 0.2 divided by speed 0.2 returns to 1.0.
		if (speed == 1.0f)
			return;
		Animator[] allAnimators = GetComponentsInChildren<Animator>();
		foreach (Animator a in allAnimators)
			a.speed /= speed;

		TextureMoving[] tm = GetComponentsInChildren<TextureMoving>();
		foreach (TextureMoving tmi in tm)
			tmi.ChangeSpeed(tmi.speed / speed);

		speed = 1.0f;
	}

	public float GetSpeed() {
		return speed;
	}

	/// <summary>
	/// Drops the platform half a unit and starts the 0.5-second flip-out that Update ends by
	/// destroying it.
	/// </summary>
	public void FlipOut() {
		flippingTime = 0.5f;
		transform.Translate(Vector3.down * 0.5f);
	}

	public void FlipIn() {
		transform.Rotate(Vector3.right * -180.0f);
		flippingTime = -0.5f;
	}


	/// <summary>
	/// Discarding takes priority over every other animation in Update and sinks the platform 30
	/// units per second until destruction 2 seconds later.
	/// </summary>
	public void Discard() {
		discarding = true;
		Invoke("DestroyPlatform", 2.0f);
	}

	public void AttachItem(GameObject item) {
		attachedItem = item;
	}

	/// <summary>
	/// Hands the item to another platform, so this platform's destruction no longer takes the item
	/// with it.
	/// </summary>
	public void ReattachItemTo(PlatformDescriptor pd) {
		pd.attachedItem = this.attachedItem;
		this.attachedItem = null;
	}


	public bool IsFalling() {
		return falling;
	}
}
