// Stand-in for UnityEngine.UI selectables: a slider and a scrollbar take their value from where the pointer
// drags along their rectangle (left to right, bottom to top).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        /// <summary>Where a screen point lies along this rectangle, 0..1, horizontally or vertically.</summary>
        protected float Along(Vector2 point, bool vertical)
        {
            var rt = (RectTransform)transform;
            var local = point - (Vector2)rt.position;
            var r = rt.rect;
            return vertical ? Mathf.Clamp01((local.y / rt.lossyScale.y - r.y) / r.height) : Mathf.Clamp01((local.x / rt.lossyScale.x - r.x) / r.width);
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        public float minValue;
        public float maxValue = 1f;
        public float value { get; set; }
        public virtual void OnDrag(PointerEventData eventData) => value = Mathf.Lerp(minValue, maxValue, Along(eventData.position, false));
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public float value { get; set; }
        public virtual void OnDrag(PointerEventData eventData) => value = Along(eventData.position, true);
    }
}
