// Stand-in for UnityEngine.Video: a video player keeps its clip, target texture and play state; nothing is decoded.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>True from Play (with a clip) until Stop.</summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}
