// Stand-in for Cinemachine's CinemachineBrain: a component that timelines bind to; it drives no camera here.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour { }
}
