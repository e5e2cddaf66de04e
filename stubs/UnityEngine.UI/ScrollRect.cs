// Stand-in for UnityEngine.UI.ScrollRect: keeps the vertical scroll position (0 bottom, 1 top); nothing scrolls.
namespace UnityEngine.UI
{
    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}
