// Stand-in for UnityEngine animation: the Animator keeps its parameters, the state last played and the state machine behaviours the host added; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPathHash; }
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        [SerializeField] internal string m_Name = "";
        [SerializeField] internal int m_Hash;
        public string name => m_Name;
        public int nameHash => m_Hash;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        [SerializeField] List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        [SerializeField] List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        AnimatorStateInfo m_State;

        /// <summary>A stable 32-bit FNV-1a hash of the UTF-8 name.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            lock (s_Names) s_Names[(int)h] = name ?? "";
            return (int)h;
        }

        public AnimatorControllerParameter[] parameters => m_Parameters.ToArray();

        /// <summary>Host side: declares a parameter as the controller asset would.</summary>
        public void AddParameter(string name) => Param(StringToHash(name));

        /// <summary>Host side: adds a behaviour to the controller's states, returned by GetBehaviours.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour) => m_Behaviours.Add(behaviour);

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => m_Behaviours.OfType<T>().ToArray();

        int Param(int hash)
        {
            if (!m_Parameters.Any(p => p.m_Hash == hash))
            {
                string n;
                lock (s_Names) s_Names.TryGetValue(hash, out n);
                m_Parameters.Add(new AnimatorControllerParameter { m_Name = n ?? "", m_Hash = hash });
            }
            return hash;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => m_Bools[Param(id)] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => m_Bools[Param(id)] = true;
        public void SetFloat(int id, float value) => m_Floats[Param(id)] = value;


        /// <summary>Makes stateName the current state (length 1, at normalizedTime); no clip plays.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            int h = StringToHash(stateName);
            m_State = new AnimatorStateInfo { fullPathHash = h, length = 1f, normalizedTime = normalizedTime };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;

        /// <summary>Recorder playback is not kept here: nothing to stop.</summary>
        public void StopPlayback() { }
    }
}
