// Stand-in for DOTween Pro's DOTweenAnimation component: the tween settings scripts read and change; they take effect when the tween is next built.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float delay, duration = 1f;
        public Vector3 endValueV3;
    }
}
