/*
 * Holds a pod's x and y position, its angle and a collision flag as public serializable fields.
 */
using System;
using UnityEngine;
[Serializable]
public class Pod
{
    public float x;
    public float y;
    public float angle;
    public bool isCollison;
    public Pod() { }
    public Pod(float x, float y, float angle, bool isCollison)
    {
        this.x = x;
        this.y = y;
        this.angle = angle;
        this.isCollison = isCollison;
    }
}
