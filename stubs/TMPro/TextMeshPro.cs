// Stand-in for TextMesh Pro's 3D text component: keeps the text that scripts set and read back.
namespace TMPro
{
    public class TextMeshPro : TMP_Text { }
}
