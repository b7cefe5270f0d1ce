/*
 * Gives a procedural image four independently set corner radii and returns them unchanged,
 * whatever the image's rect.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier {

    //----------------------------------
	//  Settable Properties
	//----------------------------------

    [SerializeField]
    private Vector4 radius;
	public Vector4 Radius {
		get { return radius; }
		set { this.radius = value; }
	}


	//----------------------------------
 	// MODIFIER METHODS
	//----------------------------------
	public override Vector4 CalculateRadius(Rect imageRect) {
		// The image rect is ignored, so the radii keep their values at any image size.
		return radius;
	}
}
