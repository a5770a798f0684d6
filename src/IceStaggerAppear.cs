/*
 * Turns on this object's renderer when Appear runs; nothing here turns it off.
 */
using UnityEngine;

public class IceStaggerAppear : MonoBehaviour 
{
	void Appear()
	{
		renderer.enabled = true;
	}
}
