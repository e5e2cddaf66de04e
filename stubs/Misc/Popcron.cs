// Stand-in for Popcron's Gizmos package: the runtime debug-drawing calls are no-ops; Enabled is a plain switch the host may set (off by default).
using UnityEngine;

namespace Popcron
{
    public static class Gizmos
    {
        static Gizmos() { EngineLoop.ResetHook += () => Enabled = false; }

        public static bool Enabled { get; set; }

        public static void Line(Vector3 a, Vector3 b, Color? color = null, bool dashed = false) { }
        public static void Ray(Vector3 from, Vector3 direction, Color? color = null, bool dashed = false) { }
        public static void Cube(Vector3 position, Quaternion rotation, Vector3 size, Color? color = null, bool dashed = false) { }
    }
}
