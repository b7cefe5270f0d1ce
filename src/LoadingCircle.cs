/*
 * Spins a UI element around its z axis every frame to animate a loading indicator.
 */
using UnityEngine;

public class LoadingCircle : MonoBehaviour
{

	private RectTransform rectComponent;

	private float rotateSpeed = -500f;
	// Use this for initialization
	void Start()
	{
		rectComponent = GetComponent<RectTransform>();

	}

	// Update is called once per frame
	void Update()
	{
		// Scaling by deltaTime keeps the speed frame-rate independent; the negative value turns
		// the element clockwise at 500 degrees per second.
		rectComponent.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
	}
}
