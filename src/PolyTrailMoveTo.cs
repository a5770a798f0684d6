using UnityEngine;

/// <summary>
/// Flies its object (a trail effect) to a target: it waits until the start time, then eases from
/// where it is to the target over duration seconds and stays there.
/// </summary>
public class PolyTrailMoveTo : MonoBehaviour {
	
	public float duration = 0.5f;
	
	Vector3 from;
	Vector3 target;
	float startTime;
	bool waiting;
	bool moving;
	
	public void SetTarget(Vector3 target, float startTime) {
		this.target = target;
		this.startTime = startTime;
		waiting = true;
		moving = false;
	}
	
	void Update() {
		if (waiting && Time.time >= startTime) {
			waiting = false;
			moving = true;
			from = transform.position;
		}
		if (!moving) return;
		// A start time already past counts from that time, so the trail is met partway along.
		float t = Mathf.Clamp01((Time.time - startTime) / duration);
		transform.position = Vector3.Lerp(from, target, t * t * (3f - 2f * t));
		if (t >= 1f) moving = false;
	}
}
