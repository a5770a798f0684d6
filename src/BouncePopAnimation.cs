using UnityEngine;

/// <summary>
/// Pops a popup element in and out by scaling its mesh about its centre: StartAnimation activates
/// the object and springs it from nothing to full size with a small overshoot; AnimateHide shrinks
/// it away and deactivates it. An object that is not active stays hidden.
/// </summary>
public class BouncePopAnimation : MonoBehaviour
{
	public float showDuration = 0.35f;
	public float hideDuration = 0.15f;
	
	float startTime;
	bool hiding;
	bool playing;
	
	Vector3[] vertices;
	Vector3 meanPos;
	
	public void StartAnimation()
	{
		hiding = false;
		playing = true;
		startTime = Time.time;
		gameObject.SetActive(true);
		enabled = true;
		ApplyScale(0f);
	}
	
	public void AnimateHide()
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		hiding = true;
		playing = true;
		startTime = Time.time;
		enabled = true;
	}
	
	void Update()
	{
		if(!playing)
		{
			// Idle until asked to pop.
			enabled = false;
		}
		else if(hiding)
		{
			float t = Mathf.Clamp01((Time.time - startTime) / hideDuration);
			if(t >= 1f)
			{
				ApplyScale(1f);
				playing = false;
				enabled = false;
				gameObject.SetActive(false);
			}
			else
			{
				ApplyScale(1f - t * t);
			}
		}
		else
		{
			float t = Mathf.Clamp01((Time.time - startTime) / showDuration);
			if(t >= 1f)
			{
				ApplyScale(1f);
				playing = false;
				enabled = false;
			}
			else
			{
				// A damped spring: it passes full size once, overshoots, and settles.
				ApplyScale(1f - Mathf.Exp(-5f * t) * Mathf.Cos(3f * Mathf.PI * t));
			}
		}
	}
	
	protected virtual void ApplyScale(float s)
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if(filter == null)
		{
			return;
		}
		if(vertices == null)
		{
			vertices = filter.mesh.vertices;
			meanPos = Vector3.zero;
			foreach(Vector3 v in vertices)
			{
				meanPos += v;
			}
			if(vertices.Length > 0)
			{
				meanPos /= vertices.Length * 1f;
			}
		}
		Vector3[] scaled = new Vector3[vertices.Length];
		for(int i = 0; i < vertices.Length; i++)
		{
			scaled[i] = (vertices[i] - meanPos) * s + meanPos;
		}
		filter.mesh.vertices = scaled;
	}
}
