/*
 * Describes a plane by a normal vector and a distance value.
 */
using UnityEngine;

public struct PlaneData
{
    public Vector3 normal;
    public float distance;
}
