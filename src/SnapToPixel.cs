/*
 * Snaps the position through PackedImage.SnapToPixel on every enable and again at Start if the
 * component is still enabled.
 */
using UnityEngine;

public class SnapToPixel : MonoBehaviour
{
		// Use this for initialization
		void Start()
		{
				if(enabled)
				{
						Snap();		
				}
		}

		void OnEnable()
		{
				Snap();
		}

		public void Snap()
		{
				transform.position = PackedImage.SnapToPixel(transform.position);
		}
}
