/*
 * Converts world positions and bounds into canvas coordinates by scaling viewport positions by the
 * canvas RectTransform size and then shifting the origin from the bottom-left corner to the canvas
 * center.
 */
using UnityEngine;

public static class BoundsExtensions
{
  /// <summary>
  /// The rect's x is the mesh position's canvas x, not the bounds' left edge. Its width is the
  /// horizontal canvas distance between the bounds' left and right sides, sampled at mid height and
  /// min z. Its y is 0 and its height is the full screen.
  /// </summary>
  public static Rect ToScreenSpace(this Bounds bounds, GameObject mesh, Canvas canvas, Camera camera)
  {
    RectTransform component = canvas.GetComponent<RectTransform>();
    Vector3 viewportPos = camera.WorldToViewportPoint(mesh.transform.position);
    Vector3 canvasPos = (Vector3) new Vector2(viewportPos.x * component.sizeDelta.x, viewportPos.y * component.sizeDelta.y);
    Vector3 canvasHalfSize = new Vector3(component.sizeDelta.x / 2f, component.sizeDelta.y / 2f, 0.0f);
    Vector3 minViewportPos = camera.WorldToViewportPoint(new Vector3(bounds.min.x, bounds.center.y, bounds.min.z));
    Vector3 minCanvasPos = (Vector3) new Vector2(minViewportPos.x * component.sizeDelta.x, minViewportPos.y * component.sizeDelta.y);
    Vector3 maxViewportPos = camera.WorldToViewportPoint(new Vector3(bounds.max.x, bounds.center.y, bounds.min.z));
    Vector3 maxCanvasPos = (Vector3) new Vector2(maxViewportPos.x * component.sizeDelta.x, maxViewportPos.y * component.sizeDelta.y);
    // The square root of a square is the absolute x difference, so the width stays positive
    // whichever side projects further left.
    float width = Mathf.Sqrt((maxCanvasPos.x - minCanvasPos.x) * (maxCanvasPos.x - minCanvasPos.x));
    return new Rect(canvasPos.x - canvasHalfSize.x, 0.0f, width, (float) Screen.height);
  }

  public static Vector2 ToScreenPos(this Transform transform, Canvas canvas, Camera camera)
  {
    RectTransform component = canvas.GetComponent<RectTransform>();
    Vector3 viewportPos = camera.WorldToViewportPoint(transform.position);
    Vector3 canvasPos = (Vector3) new Vector2(viewportPos.x * component.sizeDelta.x, viewportPos.y * component.sizeDelta.y);
    Vector3 canvasHalfSize = new Vector3(component.sizeDelta.x / 2f, component.sizeDelta.y / 2f, 0.0f);
    // Example: a 1920x1080 canvas and viewport point (0.75, 0.5) give (1440, 540), which is
    // returned as (480, 0) relative to the canvas center.
    return new Vector2(canvasPos.x - canvasHalfSize.x, canvasPos.y - canvasHalfSize.y);
  }

  public static Rect RectTransformToScreenSpace(RectTransform transform)
  {
    // Scales the rect size by lossyScale and treats transform.position as the center of the
    // returned rect.
    Vector2 a = Vector2.Scale(transform.rect.size, (Vector2) transform.lossyScale);
    return new Rect((Vector2) transform.position - a * 0.5f, a);
  }
}
