/*
 * Moves a candy's vertex tints toward a target colour while squashing and springing its scale.
 * Start copies the current tint, then animates to targetColour if the first move has been made, or
 * snaps both tints otherwise. SetColour stores the target and start time and enables Update, which
 * blends tint over 2.5 durations, flashes tint2 toward white during the first duration, and stops
 * after d3 + 3 durations.
 */
using static Match3;
using UnityEngine;

public class GobstopperAnimation : MonoBehaviour {
	public Object particlePrefab;

	public Color targetColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	Color startColour = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	Color white = new Color(0.8f, 0.9f, 1.0f, 1.0f);
	
	VertexColour vColour;
	
	float changeAt;
	float duration = 0.25f;
	
	bool isUpdating;
	bool hasSpawnedFX;
	
	// Use this for initialization
	void Start () {
		vColour = gameObject.GetComponent<VertexColour>();
		startColour = vColour.tint;	
		startColour = new Color(vColour.tint.r, vColour.tint.g, vColour.tint.b, vColour.tint.a);
		if (LevelStateMachine.firstMoveMade) {
            SetColour(targetColour);
        }
        else {
          startColour = targetColour;
          vColour.tint = targetColour;
          vColour.tint2 = targetColour;
          vColour.UpdateVertexColours();
        }
	}
	
	// Update is called once per frame
	void Update () {
		if (isUpdating)
		{
			float t = (Time.time - changeAt)/duration;
			
			float d1 = 0.75f;
			float d2 = 2.0f;
			float d3 = d1 + d2;
			
			float scaleMod = 1;
			
				// The object shrinks linearly toward 0.7 scale, then a decaying cosine wobbles it
				// around 1; at t=1 it is 0.85.
				if (t < 1) {
					vColour.tint2 = Color.Lerp(startColour, white, t * 0.5f);
					scaleMod = 1 - t * 0.3f;
				}
				else {
					scaleMod = 1 - 0.15f * Mathf.Cos((t - 1) * 10) * Mathf.Exp(-(t - 1));
				}
			// Color.Lerp clamps, so tint reaches targetColour at t=2.5, 0.625 seconds with
			// duration 0.25.
			vColour.tint = Color.Lerp(startColour, targetColour, t/2.5f);
			// The first phase keeps its white flash on tint2.
			if (t >= 1) vColour.tint2 = Color.Lerp(startColour, targetColour, t/2.5f);
			
			// d3 + 3 is 5.75 durations, about 1.44 seconds; this last frame pins both tints and
			// the scale.
			if (t > d3 + 3)
			{
				startColour = new Color (targetColour.r, targetColour.g, targetColour.b, targetColour.a);
				vColour.tint = targetColour;
				vColour.tint2 = targetColour;

				scaleMod = 1;
				isUpdating = false;
				enabled = false;
			}
			vColour.UpdateVertexColours();
			transform.localScale = new Vector3(scaleMod, scaleMod, scaleMod);
		}
	}
	
	public void SetColour(CandyType type)
	{
		// Types not listed keep the red default.
		Color col = new Color(1, 0.12156863f,0.15294118f,1); switch(type)
		{
			case CandyType.Red: col = new Color(1, 0.12156863f,0.15294118f,1); break;
			case CandyType.Orange: col = new Color(0.9411765f,0.60784316f,0.0627451f,1); break;
			case CandyType.Yellow: col = new Color(0.96862745f,0.9372549f,0.19215687f,1); break;
			case CandyType.Green: col = new Color (0.07058824f,0.7294118f,0.043137256f,1); break;
			case CandyType.Blue: col = new Color(0.18431373f,0.4745098f,1,1); break;
			case CandyType.Purple: col = new Color(0.85490197f,0.46666667f,1,1); break;
		}
		SetColour(col);
	}
	
	public void SetColour(Color col)
	{
		targetColour = col;
		changeAt = Time.time;
		enabled = true;
		isUpdating = true;
		hasSpawnedFX = false;
	}
}
