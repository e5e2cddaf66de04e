// Stand-in for UnityEngine.RectTransform and Canvas: a UI transform whose position is in screen pixels
// (screen-space canvas) with a size around its pivot; nothing is laid out or drawn.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        internal bool ContainsScreenPoint(Vector2 point)
        {
            var local = point - (Vector2)position;
            var r = rect;
            return local.x >= r.x * lossyScale.x && local.x <= (r.x + r.width) * lossyScale.x
                && local.y >= r.y * lossyScale.y && local.y <= (r.y + r.height) * lossyScale.y;
        }
    }

    public sealed class Canvas : Behaviour { }
}
