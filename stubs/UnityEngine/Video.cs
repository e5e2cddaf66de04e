// Stand-in for UnityEngine.Video: a video player component that scripts switch on and off; nothing plays.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
