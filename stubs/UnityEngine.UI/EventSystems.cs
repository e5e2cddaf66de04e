// Stand-in for UnityEngine.EventSystems: imported by scripts in scope that use none of its types yet.
namespace UnityEngine.EventSystems { }
