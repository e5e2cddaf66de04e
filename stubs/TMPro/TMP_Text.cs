// Stand-in for TextMesh Pro text: a UI graphic that keeps its text and layout options; its text mesh stays empty (no glyphs are generated here).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left = 257, Center = 514 }

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
        public bool enableWordWrapping { get; set; } = true;
        Mesh m_Mesh;
        /// <summary>The text's generated mesh; empty here.</summary>
        public Mesh mesh => m_Mesh ?? (m_Mesh = new Mesh { subMeshCount = 1 });
        /// <summary>Rebuilds the mesh from the text in the engine; nothing to build here.</summary>
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
