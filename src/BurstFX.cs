using UnityEngine;

/// <summary>
/// The burst of a board bomb's model when its cell is blown off the board: the model leaves the
/// cell for the board (mainState), so that rebuilding the cell does not cut it short, plays its
/// particles and is gone when they end.
/// </summary>
public class BurstFX : MonoBehaviour {
	
	public Match3 mainState;
	public float duration = 1f;
	
	public void Play() {
		transform.parent = mainState.transform;
		float time = duration;
		if (particleSystem) {
			particleSystem.Play();
			time = Mathf.Max(time, particleSystem.startDelay + particleSystem.duration);
		}
		Destroy(gameObject, time);
	}
}
