/*
 * Rounds only the two corners on one chosen side of a procedural image with a single radius and
 * leaves the other two corners square.
 */
using System;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier {

    //----------------------------------
	//  Settable Properties
	//----------------------------------
    [Serializable]
	public enum ProceduralImageEdge {
		Top,
		Bottom,
		Left,
		Right
	};


    [SerializeField]
    private float radius;
	public float Radius {
		get { return radius; }
		set { this.radius = value; }
	}

    [SerializeField]
    private ProceduralImageEdge side;
	public ProceduralImageEdge Side {
		get { return side; }
		set { this.side = value; }
	}


	//----------------------------------
 	// MODIFIER METHODS
	//----------------------------------
	public override Vector4 CalculateRadius(Rect imageRect) {
		// Vector4 components run clockwise from top-left: x is top-left, y top-right, z
		// bottom-right and w bottom-left. For example, Right with radius 8 gives (0, 8, 8, 0).
		switch (side) {
		case ProceduralImageEdge.Top:
			return new Vector4 (radius, radius, 0, 0);
		case ProceduralImageEdge.Right:
			return new Vector4 (0, radius, radius, 0);
		case ProceduralImageEdge.Bottom:
			return new Vector4 (0, 0, radius, radius);
		case ProceduralImageEdge.Left:
			return new Vector4 (radius, 0, 0, radius);
		default:
			// Only reached for a value outside the four named sides, such as a cast integer, and
			// then all corners stay square.
			return new Vector4 (0, 0, 0, 0);
		}
	}
}
