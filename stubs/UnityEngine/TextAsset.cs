// Stand-in for UnityEngine.TextAsset: a text file asset holding its text.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
