/*
 * Draws fading highlight strips over the Match3 board column under the pointer and, when showRow
 * is set, over its row as well. Each frame the pointer is mapped to a board cell, and the parent
 * of each strip group is moved to that cell's centre. A fade alpha is then eased with a half
 * cosine over lambda seconds, based on when the button was pressed, when it was released and when
 * the pointer left or re-entered the board. The centre strip uses the full alpha, and the two side
 * strips are scaled by how far the pointer sits from the centre.
 */
using UnityEngine;

public class RowColumnAssistant : MonoBehaviour {
	public bool showCol = true;
	public Match3 mainState;
	public VertexColour col1;
	public VertexColour col2;
	public VertexColour col3;
	
	public VertexColour row1;
	public VertexColour row2;
	public VertexColour row3;
	public bool showRow = false;
	
	private Color color;
	/// <summary>
	/// Fade length in seconds, used for fading in and out.
	/// </summary>
	private float lambda = 0.5f;
	
	private float mouseDown = 0f;
	private float mouseUp = 0f;
	/// <summary>
	/// Time at which the held pointer last left the board area; the fade-out starts from here.
	/// </summary>
	private float mouseUp2;
	
	private float alpha = 0f;
	private float alpha2 = 0f;
	private float alpha3 = 0f;
	
	private bool isOutside = false;
	
	// Use this for initialization
	void Start () {
		color = col1.tint;
	}
	
	// Update is called once per frame
	void Update () {
		// Controls fade effect.
		if(Input.GetMouseButtonDown(0))
		{
			mouseDown = Time.time;
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			// If the press was shorter than lambda, the fade-in never finished, so mouseUp is
			// moved back by the shortfall. This makes the fade-out begin at the alpha already
			// reached. Example: with lambda 0.5 and a 0.2 s press, error is 0.3, and the fade-out
			// starts at alpha about 0.345, the same value the fade-in had reached.
			float error = 0f;
			if(Time.time - mouseDown < lambda)
				error = lambda - (Time.time - mouseDown);
			mouseUp = Time.time - error;
		}
		
		Vector3 pointerPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Match3.Int2 cell = mainState.WorldToIndex(pointerPos);
		// Keeps the unclamped cell for the outside-the-board test below.
		Match3.Int2 pointerCell = new Match3.Int2(cell.x, cell.y);
		cell.x = Mathf.Clamp(cell.x, 0, 8);
		cell.y = Mathf.Clamp(cell.y, 0, 8);
		// The column strips follow only x; y is pinned to the middle row of 0..8.
		cell.y = 4;
		Vector3 wp = mainState.IndexToWorld(cell);
		wp.z = -0.35f;
		col1.transform.parent.position = wp;
		// Signed distance from the column centre: positive means the pointer is right of centre,
		// which fades in col2.
		float offset = pointerPos.x - wp.x;
		
		// Controls fade effect.
		if(Input.GetMouseButton(0))
		{		
			// The pointer counts as outside only when it is more than one cell beyond 0..8 on
			// either axis. Leaving records mouseUp2 once, and re-entering resets mouseDown, so
			// each change starts a fresh fade.
			if(pointerCell.x < -1 || pointerCell.x > 9 || pointerCell.y < -1 || pointerCell.y > 9)
			{
				if(!isOutside){
					isOutside = true;
					mouseUp2 = Time.time;	
				}
				
				float currentTime = Mathf.Clamp01((Time.time - mouseUp2)/lambda);
				alpha = (1f + Mathf.Cos(currentTime * Mathf.PI))/2f;	
			}
			else 
			{
				if(isOutside){
					isOutside = false;
					mouseDown = Time.time;	
				}
				
				float currentTime = Mathf.Clamp01((Time.time - mouseDown)/lambda);
				alpha = (1f - Mathf.Cos(currentTime * Mathf.PI))/2f;	
			}
		}
		else 
		{
			float currentTime = Mathf.Clamp01((Time.time - mouseUp)/lambda);
			alpha = (1f + Mathf.Cos(currentTime * Mathf.PI))/2f;		
		}
		
		if(showCol){
			if(cell.x < 8)
			{
				// Side strips reach full alpha once the pointer is 1/7 unit off the column centre.
				// A strip beyond the board's edge stays hidden.
				alpha2 = Mathf.Clamp01(offset * 7f) * alpha;
			}
			else 
			{
				alpha2 = 0;
			}
			if(cell.x > 0)
			{
				// Example: an offset of -0.1 gives Clamp01(0.7) = 0.7, so col3 shows at 0.7 ×
				// alpha while col2 gets 0.
				alpha3 = Mathf.Clamp01(-offset * 7f) * alpha;
			}
			else 
			{
				alpha3 = 0;
			}
			
			// Each tint keeps the colour from col1 at Start and multiplies its original alpha.
			// UpdateVertexColours applies the new tint.
			col1.tint = new Color(color.r, color.g, color.b, color.a * alpha);
			col1.UpdateVertexColours();
			col2.tint = new Color(color.r, color.g, color.b, color.a * alpha2);
			col2.UpdateVertexColours();
			col3.tint = new Color(color.r, color.g, color.b, color.a * alpha3);
			col3.UpdateVertexColours();
		}else{
			col1.tint = new Color(color.r, color.g, color.b, 0);
			col1.UpdateVertexColours();
			col2.tint = new Color(color.r, color.g, color.b, 0);
			col2.UpdateVertexColours();
			col3.tint = new Color(color.r, color.g, color.b, 0);
			col3.UpdateVertexColours();			
		}
		
		if(showRow)
		{
			// Recomputes the cell for the rows; here x is pinned to 4 so the strips follow only y.
			cell = mainState.WorldToIndex(pointerPos);
			cell.x = Mathf.Clamp(cell.x, 0, 8);
			cell.y = Mathf.Clamp(cell.y, 0, 8);
			cell.x = 4;
			wp = mainState.IndexToWorld(cell);
			wp.z = -0.35f;
			row1.transform.parent.position = wp;
			
			// Vertical offset. The row strips use it with the opposite signs from the column
			// strips: row2 takes -offset and row3 takes +offset.
			offset = pointerPos.y - wp.y;
			
			// Repeats the fade computation. isOutside was already updated this frame and Time.time
			// is unchanged, so the alpha matches the value above.
			if(Input.GetMouseButton(0))
			{		
				if(pointerCell.x < -1 || pointerCell.x > 9 || pointerCell.y < -1 || pointerCell.y > 9)
				{
					if(!isOutside){
						isOutside = true;
						mouseUp2 = Time.time;	
					}
					
					float currentTime = Mathf.Clamp01((Time.time - mouseUp2)/lambda);
					alpha = (1f + Mathf.Cos(currentTime * Mathf.PI))/2f;	
				}
				else 
				{
					if(isOutside){
						isOutside = false;
						mouseDown = Time.time;	
					}
					
					float currentTime = Mathf.Clamp01((Time.time - mouseDown)/lambda);
					alpha = (1f - Mathf.Cos(currentTime * Mathf.PI))/2f;	
				}
			}
			else 
			{
				float currentTime = Mathf.Clamp01((Time.time - mouseUp)/lambda);
				alpha = (1f + Mathf.Cos(currentTime * Mathf.PI))/2f;		
			}
			
			if(cell.y < 8)
			{
				alpha2 = Mathf.Clamp01(-offset * 7f) * alpha;		
			}
			else 
			{
				alpha2 = 0;
			}
			
			if(cell.y > 0)
			{
				alpha3 = Mathf.Clamp01(offset * 7f) * alpha;
			}
			else 
			{
				alpha3 = 0;
			}
			
			row1.tint = new Color(color.r, color.g, color.b, color.a * alpha);
			row1.UpdateVertexColours();
			row2.tint = new Color(color.r, color.g, color.b, color.a * alpha2);
			row2.UpdateVertexColours();
			row3.tint = new Color(color.r, color.g, color.b, color.a * alpha3);
			row3.UpdateVertexColours();
		}else{
			row1.tint = new Color(color.r, color.g, color.b, 0);
			row1.UpdateVertexColours();
			row2.tint = new Color(color.r, color.g, color.b, 0);
			row2.UpdateVertexColours();
			row3.tint = new Color(color.r, color.g, color.b, 0);
			row3.UpdateVertexColours();			
		}
	}
}
