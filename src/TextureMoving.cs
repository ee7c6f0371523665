using UnityEngine;

/// <summary>
/// Scrolls the renderer's texture by speed every frame, as flowing water does.
/// </summary>
public class TextureMoving : MonoBehaviour {

	public float speed = 0.5f;

	private Material material;

	void Start () {
		material = GetComponent<Renderer>().material;
	}

	void Update () {
		material.mainTextureOffset += Vector2.right * speed * Time.deltaTime;
	}

	public void ChangeSpeed(float newSpeed) {
		speed = newSpeed;
	}
}
