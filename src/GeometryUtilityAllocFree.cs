/*
 * Tests axis-aligned boxes against frustum planes without allocating per call.
 * CalculateFrustumPlanes fills a single shared six-element array through a non-public
 * GeometryUtility method that is bound once by reflection. It returns that same array on every
 * call. The two TestPlanesAABBInternalFast overloads run an identical positive/negative-vertex
 * test, one over a PlaneData array and one over a NativeArray of Plane.
 */
using System;
using System.Reflection;
using Unity.Collections;
using UnityEngine;

public static class GeometryUtilityAllocFree
{
  /// <summary>
  /// CalculateFrustumPlanes returns this array itself, so a caller that keeps the planes across
  /// calls must copy them first.
  /// </summary>
  private static Plane[] planes = new Plane[6];
  private static Action<Plane[], Matrix4x4> Internal_ExtractPlanes = (Action<Plane[], Matrix4x4>)Delegate.CreateDelegate(typeof (Action<Plane[], Matrix4x4>), typeof (GeometryUtility).GetMethod(nameof (Internal_ExtractPlanes), BindingFlags.Static | BindingFlags.NonPublic));

  public static Plane[] CalculateFrustumPlanes(Camera camera)
  {
    // Projection times world-to-camera gives the world-to-clip matrix; the planes are extracted
    // from that product, so the multiplication order matters.
    GeometryUtilityAllocFree.Internal_ExtractPlanes(GeometryUtilityAllocFree.planes, camera.projectionMatrix * camera.worldToCameraMatrix);
    return GeometryUtilityAllocFree.planes;
  }

  /// <summary>
  /// For each plane, the normal's sign on each axis picks the box corner farthest along the normal
  /// (positive vertex) and the nearest one (negative vertex). If the farthest corner is behind any
  /// plane, the box is Outside at once. Without testIntersection the result is only Inside or
  /// Outside, and an empty plane list yields Inside.
  /// </summary>
  public static GeometryUtilityAllocFree.TestPlanesResults TestPlanesAABBInternalFast(
    PlaneData[] planes,
    Vector3 boundsMin,
    Vector3 boundsMax,
    bool testIntersection = false)
  {
    GeometryUtilityAllocFree.TestPlanesResults planesAABBInternalFast = GeometryUtilityAllocFree.TestPlanesResults.Inside;
    for (int index = 0; index < planes.Length; ++index)
    {
      Vector3 normal = planes[index].normal;
      float distance = planes[index].distance;
      Vector3 positiveVertex;
      Vector3 negativeVertex;
      if (normal.x < 0.0f)
      {
        positiveVertex.x = boundsMin.x;
        negativeVertex.x = boundsMax.x;
      }
      else
      {
        positiveVertex.x = boundsMax.x;
        negativeVertex.x = boundsMin.x;
      }
      if (normal.y < 0.0f)
      {
        positiveVertex.y = boundsMin.y;
        negativeVertex.y = boundsMax.y;
      }
      else
      {
        positiveVertex.y = boundsMax.y;
        negativeVertex.y = boundsMin.y;
      }
      if (normal.z < 0.0f)
      {
        positiveVertex.z = boundsMin.z;
        negativeVertex.z = boundsMax.z;
      }
      else
      {
        positiveVertex.z = boundsMax.z;
        negativeVertex.z = boundsMin.z;
      }
      // Example: normal (1,0,0), distance 0, and a box spanning x -2 to -1 give a positive vertex
      // at x -1. Since -1 < 0, the result is Outside.
      if (normal.x * positiveVertex.x + normal.y * positiveVertex.y + normal.z * positiveVertex.z + distance < 0.0f)
        return GeometryUtilityAllocFree.TestPlanesResults.Outside;
      // Example: the same plane with a box spanning x -1 to 1 gives a positive vertex at 1 and a
      // negative vertex at -1. Since -1 ≤ 0, the box is marked Intersect, though a later plane can
      // still return Outside.
      if (testIntersection && normal.x * negativeVertex.x + normal.y * negativeVertex.y + normal.z * negativeVertex.z + distance <= 0.0f)
        planesAABBInternalFast = GeometryUtilityAllocFree.TestPlanesResults.Intersect;
    }
    return planesAABBInternalFast;
  }

  /// <summary>
  /// Runs the same test as the PlaneData overload, reading Plane structs from a NativeArray.
  /// </summary>
  public static GeometryUtilityAllocFree.TestPlanesResults TestPlanesAABBInternalFast(
    NativeArray<Plane> planes,
    Vector3 boundsMin,
    Vector3 boundsMax,
    bool testIntersection = false)
  {
    GeometryUtilityAllocFree.TestPlanesResults planesAABBInternalFast = GeometryUtilityAllocFree.TestPlanesResults.Inside;
    for (int index = 0; index < planes.Length; ++index)
    {
      Vector3 normal = planes[index].normal;
      float distance = planes[index].distance;
      Vector3 positiveVertex;
      Vector3 negativeVertex;
      if (normal.x < 0.0f)
      {
        positiveVertex.x = boundsMin.x;
        negativeVertex.x = boundsMax.x;
      }
      else
      {
        positiveVertex.x = boundsMax.x;
        negativeVertex.x = boundsMin.x;
      }
      if (normal.y < 0.0f)
      {
        positiveVertex.y = boundsMin.y;
        negativeVertex.y = boundsMax.y;
      }
      else
      {
        positiveVertex.y = boundsMax.y;
        negativeVertex.y = boundsMin.y;
      }
      if (normal.z < 0.0f)
      {
        positiveVertex.z = boundsMin.z;
        negativeVertex.z = boundsMax.z;
      }
      else
      {
        positiveVertex.z = boundsMax.z;
        negativeVertex.z = boundsMin.z;
      }
      if (normal.x * positiveVertex.x + normal.y * positiveVertex.y + normal.z * positiveVertex.z + distance < 0.0f)
        return GeometryUtilityAllocFree.TestPlanesResults.Outside;
      if (testIntersection && normal.x * negativeVertex.x + normal.y * negativeVertex.y + normal.z * negativeVertex.z + distance <= 0.0f)
        planesAABBInternalFast = GeometryUtilityAllocFree.TestPlanesResults.Intersect;
    }
    return planesAABBInternalFast;
  }

  /// <summary>
  /// Inside is the starting result, Intersect requires testIntersection, and Outside ends the loop
  /// early.
  /// </summary>
  public enum TestPlanesResults
  {
    Inside,
    Intersect,
    Outside,
  }
}
