/*
 * Swings the object sinusoidally about its local Y axis and pulses its scale at twice that
 * frequency through UI.VertexScale.
 */
using UnityEngine;

public class FortuneCookieGlowAnimation : MonoBehaviour {
	public float frequency = 10.0f;
	public float amplitude = 15.0f;
	float lastScale = 1;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float y = amplitude * Mathf.Sin(Time.time * frequency);
		float s = amplitude * Mathf.Sin(Time.time * frequency * 2.0f);
		transform.localRotation = Quaternion.Euler(0, y, 0);
		
		// Dividing by last frame's scale gives a per-frame ratio, so the product of all ratios
		// equals the current scale 1 + s*0.02.
		float newScale = (1 + s * 0.02f) / lastScale;
		Vector3 m = new Vector3(newScale, newScale, newScale);
		lastScale = 1 + s * 0.02f;
		UI.VertexScale(transform, m);
		
	}
}
