// Stand-in for FXV Volume Fog: the fog group component, only looked up by type; it draws no fog.
using UnityEngine;

namespace FXV
{
    public class VolumeFogGroup : MonoBehaviour { }
}
