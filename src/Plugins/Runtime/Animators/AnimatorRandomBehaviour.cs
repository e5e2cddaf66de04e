using UnityEngine;

namespace Plugins.Runtime.Animators
{
    /// <summary>
    /// Sits on the states of a group of random animations (such as the random attacks) and keeps
    /// the state last entered, so scripts can tell whether the animator is playing that group.
    /// </summary>
    public class AnimatorRandomBehaviour : StateMachineBehaviour
    {
        [SerializeField] public RandonBehaviourAnimHash AnimatorNameHash;

        public AnimatorStateInfo StateInfo { get; private set; }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            StateInfo = stateInfo;
        }
    }
}
