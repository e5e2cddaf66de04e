// Stand-in for UnityEngine.EventSystems: the current event system and its input module, which finds the UI
// object under the pointer; pointer data handed to drag handlers.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public BaseInputModule currentInputModule => GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);

        private void OnEnable() => current = this;
        private void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() => currentInputModule != null && currentInputModule.GameObjectUnderPointer() != null;
    }

    public abstract class BaseInputModule : MonoBehaviour
    {
        protected abstract Vector2 PointerPosition { get; }

        /// <summary>The topmost active UI graphic whose rectangle holds the pointer (later in the hierarchy is drawn on top).</summary>
        public GameObject GameObjectUnderPointer()
        {
            GameObject found = null;
            foreach (var graphic in FindObjectsOfType<UI.Graphic>())
                if (graphic.isActiveAndEnabled && graphic.transform is RectTransform rt && rt.ContainsScreenPoint(PointerPosition)) found = graphic.gameObject;
            return found;
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }
}
