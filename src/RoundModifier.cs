/*
 * Rounds every corner by half the image's shorter side.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier {

	//----------------------------------
 	// MODIFIER METHODS
	//----------------------------------
	public override Vector4 CalculateRadius(Rect imageRect) {
		// A 200x60 rect gives radius 30 on every corner, a pill shape; a square rect gives a
		// circle.
		float radius = Mathf.Min (imageRect.width, imageRect.height) * 0.5f;
		return new Vector4 (radius, radius, radius, radius);
	}
}
