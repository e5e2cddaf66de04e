// Stand-in for UnityEngine.Events: UnityEvent keeps its listeners and invokes them in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> m_Calls = new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// No RemoveListener here, unlike Unity's UnityEvent.
        /// </summary>
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void Invoke() { foreach (var d in m_Calls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var d in m_Calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}
