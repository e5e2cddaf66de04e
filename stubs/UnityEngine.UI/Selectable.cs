// Stand-in for UnityEngine.UI's Slider and Scrollbar: drag targets handed the pointer's drags; no script reads their value, so a drag changes nothing here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour, IDragHandler
    {
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class Scrollbar : MonoBehaviour, IDragHandler
    {
        public virtual void OnDrag(PointerEventData eventData) { }
    }
}
