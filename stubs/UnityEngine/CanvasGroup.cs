// Stand-in for UnityEngine.CanvasGroup: keeps the group alpha that fades set and read back.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
