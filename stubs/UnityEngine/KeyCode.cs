// Stand-in for UnityEngine.KeyCode: keyboard keys by their engine codes.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Space = 32, E = 101, F = 102, J = 106, K = 107, Q = 113, W = 119
    }
}
