using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves a candy through its waypoints in turn, from its start time on, at least at its base speed
/// (a cell every 0.1 s), and stops at the last one.
/// </summary>
public class TranslateCandy : MonoBehaviour {
	
	public float speed = 1.1f;
	public List<Vector3> waypoints = new List<Vector3>();
	
	Vector3 velocity = Vector3.zero;
	float startTime;
	
	/// <summary>Takes over another candy's remaining path and its velocity.</summary>
	public void CopyWaypoints(TranslateCandy other) {
		waypoints = other ? new List<Vector3>(other.waypoints) : new List<Vector3>();
		velocity = other ? other.velocity : Vector3.zero;
	}
	
	public Vector3 GetVelocity() {
		return velocity;
	}
	
	/// <summary>The velocity becomes keep times the present one plus v (keep 0 sets it to v).</summary>
	public void AddVelocity(Vector3 v, float keep) {
		velocity = velocity * keep + v;
	}
	
	public void SetStartTime(float t) {
		startTime = t;
	}
	
	/// <summary>Replaces the path with this one point.</summary>
	public void SetTargetPosition(Vector3 target) {
		waypoints.Clear();
		waypoints.Add(target);
	}
	
	void Update() {
		if (Time.time < startTime || waypoints.Count == 0) return;
		Vector3 to = waypoints[0] - transform.position;
		float step = Mathf.Max(speed, velocity.magnitude) * Time.deltaTime;
		if (to.magnitude <= step) {
			transform.position = waypoints[0];
			waypoints.RemoveAt(0);
			if (waypoints.Count == 0) velocity = Vector3.zero;
		} else {
			velocity = to * (Mathf.Max(speed, velocity.magnitude) / to.magnitude);
			transform.position += velocity * Time.deltaTime;
		}
	}
}
