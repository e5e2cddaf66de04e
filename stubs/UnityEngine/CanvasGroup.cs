// Stand-in for UnityEngine.CanvasGroup: keeps the group alpha that fades set and read back.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = value; }
    }
}
