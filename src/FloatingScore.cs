/*
 * Raises the object by up to amplitude over duration and fades the vertex alpha of every child
 * mesh, then destroys it. Play records the start position and time and enables Update; Start
 * otherwise leaves the component disabled.
 */
using UnityEngine;

public class FloatingScore : MonoBehaviour
{
	bool isSetup;
	float startTime;
	float duration = 0.5f;
	float amplitude = 0.075f;
	Vector3 startPos;
	MeshFilter[] meshes;
	
	void Start ()
	{
		// Play can run before Start, so isSetup stops Start from disabling a run that has already
		// begun.
		if (!isSetup)
		{
			startPos = transform.position;
			startTime = Time.time;
			enabled = false;
		}
	}
	
	public void Play ()
	{
		gameObject.SetActive(true);
		isSetup = true;
		startPos = transform.position;
		startTime = Time.time;
		enabled = true;
		meshes = gameObject.GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter mesh in meshes) mesh.mesh.MarkDynamic();
	}
	
	void Update ()
	{
		float t = Mathf.Clamp01 ((Time.time - startTime)/duration);
		
		float mod = Mathf.Lerp(0, amplitude, t);	
		Vector3 off = new Vector3(0, mod, 0);
		
		// Alpha stays 1 until t reaches 2/3, then falls linearly: t=0.8 gives 3-2.4=0.6, and t=1
		// gives 0.
		float alpha = Mathf.Clamp01(3 - 3 * t);
		
		transform.position = startPos + off;
		if (meshes != null && alpha < 1)
		{
			foreach (MeshFilter mesh in meshes)
			{
				Color[] cols = mesh.mesh.colors;
				for (int i = 0; i < cols.Length; ++i) cols[i].a = alpha;
				mesh.mesh.colors = cols;
			}
		}
		if (t >= 1)
		{
			enabled = false;
			Destroy(gameObject);
		}
	}
}
