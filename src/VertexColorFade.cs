/*
 * Fades the two tints of a VertexColour on the same object between their original colours and
 * fully transparent over duration seconds. It starts disabled and is enabled by the FadeIn/FadeOut
 * calls. While enabled, Update interpolates the tints, hides or shows the renderer, and then
 * disables itself when the fade ends.
 */
using UnityEngine;

public class VertexColorFade : MonoBehaviour {

	public float duration = 0.5f;
	
	private Color tint;
	private Color fade;
	
	private Color tint2;
	private Color fade2;
	
	private bool fadeIn;
	
	private float startTime;
	
	// Use this for initialization
	void Awake () {
		// Target colours are captured once in Awake; later changes to VertexColour's tints are not
		// picked up as new targets.
		tint = gameObject.GetComponent<VertexColour>().tint;
		fade = new Color(tint.r, tint.g, tint.b, 0);
		
		tint2 = gameObject.GetComponent<VertexColour>().tint2;
		fade2 = new Color(tint2.r, tint2.g, tint2.b, 0);
		
		enabled = false;
		
		startTime = Time.time;
	}
	
	/// <summary>
	/// Restarts the timer only when the direction changes, so repeating a call continues the fade
	/// in progress. Fading in also activates the object.
	/// </summary>
	public void FadeIn(bool result){
		enabled = true;
		
		if(result != fadeIn){
			enabled = true;
			fadeIn = result;
			startTime = Time.time;
		}
		
		if(result){
			gameObject.SetActive(true);
		}
	}
	
	public void FadeOut(){
		FadeIn(false);
	}
	
	public void FadeOut2(){
		// Unlike FadeOut, this always restarts the timer, even mid fade-out.
		startTime = Time.time;
		FadeIn(false);
	}
	
	public void FadeIn(){
		FadeIn(true);
	}
	
	void Update () {
		// Example: duration 0.5 with 0.25 s elapsed gives t = 0.5, so tint alpha is halfway.
		float t = Mathf.Clamp01((Time.time - startTime)/duration);
		
		if(t >= 1){
			enabled = false;
			
			// After a fade-out the renderer is hidden, and the tints below go back to their full
			// colours, ready for the next fade-in.
			if(!fadeIn){
				renderer.enabled = false;
			}
			
			t = 1;
			gameObject.GetComponent<VertexColour>().tint = Color.Lerp(fade, tint, t);
			gameObject.GetComponent<VertexColour>().tint2 = Color.Lerp(fade2, tint2, t);
		}else{
			if(fadeIn){
				gameObject.GetComponent<VertexColour>().tint = Color.Lerp(fade, tint, t);
				gameObject.GetComponent<VertexColour>().tint2 = Color.Lerp(fade2, tint2, t);
				
				// The renderer is shown once the fade-in has begun.
				if(t > 0){
					if(!renderer.enabled){
						renderer.enabled = true;
					}
				}
			}else{
				gameObject.GetComponent<VertexColour>().tint = Color.Lerp(tint, fade, t);
				gameObject.GetComponent<VertexColour>().tint2 = Color.Lerp(tint2, fade2, t);
			}
		}
		
		gameObject.GetComponent<VertexColour>().UpdateVertexColours();
	}
}
