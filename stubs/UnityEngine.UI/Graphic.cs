// Stand-in for UnityEngine.UI graphics: components keep the colour, material, text and sprite scripts set and read back; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        [SerializeField] Material m_Material;
        /// <summary>The graphic's material; without one set, a default material of its own.</summary>
        public virtual Material material { get => m_Material != null ? m_Material : m_Material = new Material((Shader)null) { name = "Default UI Material" }; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public bool preserveAspect { get; set; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value; }
        public int fontSize { get; set; } = 14;
    }
}
