/*
 * Applies one serialized radius to all four corners of a procedural image, regardless of its size.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier {

    //----------------------------------
	//  Settable Properties
	//----------------------------------

    [SerializeField]
    private float radius;
	public float Radius {
		get { return radius; }
		set { this.radius = value; }
	}


	//----------------------------------
 	// MODIFIER METHODS
	//----------------------------------
	public override Vector4 CalculateRadius(Rect imageRect) {
		// A radius of 10 yields (10, 10, 10, 10) whether the image is 50 or 500 pixels wide.
		return new Vector4(radius, radius, radius, radius);
	}
}
