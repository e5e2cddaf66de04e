/*
 * Holds one on-screen hint: its root rect, a rotatable arrow child, a distance text and a canvas
 * group whose alpha sets its fade. Callers set angle, distance, position and fade each frame.
 */
using TalnoDex.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class SingleUIHint : MonoBehaviour
{
    [SerializeField] public RectTransform rect;
    [SerializeField] public RectTransform angle;
    [SerializeField] public Text distance;
    [SerializeField] public CanvasGroup canvasGroup;

    private float cachedDistance;
    private Vector2 cachedPositon;


    public void SetArrowAngle(float rot)
    {
        angle.rotation = Quaternion.Euler(0, 0, rot);
    }

    public void SetDistance(float dist)
    {
        cachedDistance = dist;
    }

    public float GetDistance()
    {
        return cachedDistance;
    }

    public void SetAngleVisibility(bool isVisible)
    {
        if (angle.gameObject.activeSelf != isVisible)
        {
            angle.gameObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Each call lowers alpha by DeltaTime times speed. At speed 5 and 60 fps that is about 0.083
    /// per frame, so a full hint fades in about 12 frames.
    /// </summary>
    public void ResetFade(float speed = 1f)
    {
        if (canvasGroup.alpha > 0f)
        {
            canvasGroup.alpha -= TimeScaleController.DeltaTime * speed;
        }
        else
        {
            canvasGroup.alpha = 0f;
        }
    }

    public float GetFade()
    {
        return canvasGroup.alpha;
    }

    public void UpdatePosition(Vector2 pos)
    {
        rect.anchoredPosition = pos;
    }
}
