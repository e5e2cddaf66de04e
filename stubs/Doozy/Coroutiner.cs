// Stand-in for Doozy's Coroutiner: a persistent object, made on first use, that hosts coroutines which must outlive their caller.
using UnityEngine;

namespace Doozy.Engine
{
    public class Coroutiner : MonoBehaviour
    {
        static Coroutiner s_Instance;
        public static Coroutiner Instance
        {
            get
            {
                if (s_Instance != null) return s_Instance;
                var go = new GameObject("Coroutiner");
                DontDestroyOnLoad(go);
                return s_Instance = go.AddComponent<Coroutiner>();
            }
        }
    }
}
