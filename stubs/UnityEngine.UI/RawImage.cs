// Stand-in for UnityEngine.UI.RawImage: a UI graphic that keeps the texture it shows.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
