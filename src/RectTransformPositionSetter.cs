/*
 * Moves this RectTransform horizontally to an anchored X position, keeping its current anchored Y.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class RectTransformPositionSetter : MonoBehaviour
{
    public void Set(int posX)
    {
        var rect = GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(posX, rect.anchoredPosition.y);
    }
}
