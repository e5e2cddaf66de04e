// Stand-in for UnityEngine.Playables: a director holds its timeline asset (whose outputs the host fills)
// and the generic bindings scripts set on it; timelines are not evaluated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public struct PlayableBinding
    {
        public Object sourceObject { get; }
        public Type outputTargetType { get; }
    }

    /// <summary>A timeline asset; its outputs are the serialized field m_Outputs (host: EngineLoop.SetField).</summary>
    public class PlayableAsset : ScriptableObject
    {
        [SerializeField] List<PlayableBinding> m_Outputs = new List<PlayableBinding>();
        public virtual IEnumerable<PlayableBinding> outputs => m_Outputs;
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] PlayableAsset m_PlayableAsset;
        readonly Dictionary<Object, Object> m_Bindings = new Dictionary<Object, Object>();

        public PlayableAsset playableAsset { get => m_PlayableAsset; set => m_PlayableAsset = value; }
        public void SetGenericBinding(Object key, Object value) { if (!ReferenceEquals(key, null)) m_Bindings[key] = value; }
        public void ClearGenericBinding(Object key) { if (!ReferenceEquals(key, null)) m_Bindings.Remove(key); }
    }
}
