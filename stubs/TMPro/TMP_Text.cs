// Stand-in for TextMesh Pro text: a UI graphic whose text mesh stays empty (no glyphs are generated here).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        Mesh m_Mesh;
        [SerializeField] string m_text = string.Empty;
        public string text { get => m_text; set => m_text = value ?? string.Empty; }
        /// <summary>The text's generated mesh; empty here.</summary>
        public Mesh mesh => m_Mesh ?? (m_Mesh = new Mesh { subMeshCount = 1 });
        /// <summary>Rebuilds the mesh from the text in the engine; nothing to build here.</summary>
        public void ForceMeshUpdate() { }
    }
}
