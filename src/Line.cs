/*
 * Draws a two-point LineRenderer from a start Transform to an end Transform, and moves only the
 * end point as its Transform moves.
 */
using UnityEngine;

public class Line : MonoBehaviour
{
    LineRenderer lineRenderer;
    [SerializeField] Transform startPos;
    Vector2 vStart;
    [SerializeField] Transform endPos;
    Vector2 vEnd;

    public Transform craw;
   
    /// <summary>
    /// The start point is read once here, so moving startPos later does not move the line's start.
    /// GetComponent needs a LineRenderer on this same GameObject.
    /// </summary>
    void Start()
    {
        vStart = startPos.position;
        vEnd = endPos.position;
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.SetPosition(0, vStart);
        lineRenderer.SetPosition(1, vEnd);
    }
    
    /// <summary>
    /// Runs every frame and copies endPos into point 1, so the line follows the end Transform.
    /// </summary>
    void Update()
    {
        vEnd = endPos.position;
        lineRenderer.SetPosition(1, vEnd);
    }
}
