// Stand-in for UnityEngine animation: the Animator keeps its parameters and its state machine behaviours (serialized, filled by the host); no state is entered, nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; }
        public float length { get; }
        public float normalizedTime { get; }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPathHash; }
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        [SerializeField] internal int m_Hash;
        public int nameHash => m_Hash;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        [SerializeField] List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        [SerializeField] List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

        /// <summary>A stable 32-bit FNV-1a hash of the UTF-8 name.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            return (int)h;
        }

        public AnimatorControllerParameter[] parameters => m_Parameters.ToArray();

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => m_Behaviours.OfType<T>().ToArray();

        int Param(int hash)
        {
            if (!m_Parameters.Any(p => p.m_Hash == hash)) m_Parameters.Add(new AnimatorControllerParameter { m_Hash = hash });
            return hash;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[Param(id)] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Bools[Param(id)] = true;
        /// <summary>
        /// The value is dropped here, whereas Unity stores it for the state machine to read.
        /// </summary>
        public void SetFloat(int id, float value) => Param(id);

        /// <summary>
        /// This always returns the all-zero info, whereas Unity reports the layer's current state;
        /// here fullPathHash, length and normalizedTime are 0.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;

        /// <summary>Recorder playback is not kept here: nothing to stop.</summary>
        public void StopPlayback() { }
    }
}
