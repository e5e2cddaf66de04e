/*
 * Checks visibility by treating a box as visible unless some frustum plane has the whole box
 * behind it.
 */
using UnityEngine;

public static class RendererExtensions
{
  /// <summary>
  /// Intersection testing is off, so a box only partly inside the planes still counts as visible.
  /// </summary>
  public static bool IsVisibleFrom(this Renderer renderer, ref PlaneData[] planes)
  {
    Bounds bounds = renderer.bounds;
    Vector3 center = bounds.center;
    Vector3 extents = bounds.extents;
    return GeometryUtilityAllocFree.TestPlanesAABBInternalFast(planes, center - extents, center + extents) == GeometryUtilityAllocFree.TestPlanesResults.Inside;
  }

  /// <summary>
  /// Takes the box from a caller-supplied center and extents instead of reading renderer.bounds.
  /// </summary>
  public static bool IsVisibleFrom_light(
    this Renderer renderer,
    Vector3 center,
    Vector3 extens,
    ref PlaneData[] planes)
  {
    return GeometryUtilityAllocFree.TestPlanesAABBInternalFast(planes, center - extens, center + extens) == GeometryUtilityAllocFree.TestPlanesResults.Inside;
  }

  /// <summary>
  /// Runs the same test without a renderer, for boxes the caller already holds.
  /// </summary>
  public static bool IsVisibleFrom_light(Vector3 center, Vector3 extens, PlaneData[] planes) => GeometryUtilityAllocFree.TestPlanesAABBInternalFast(planes, center - extens, center + extens) == GeometryUtilityAllocFree.TestPlanesResults.Inside;
}
