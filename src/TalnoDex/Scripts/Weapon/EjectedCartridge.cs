using System;
using UnityEngine;

namespace TalnoDex.Scripts.Weapon
{
    /// <summary>
    /// The shell a gun throws out after a shot: its prefab, the direction it flies (in the
    /// ejection point's space) and the strongest push it gets.
    /// </summary>
    [Serializable]
    public class EjectedCartridge
    {
        public GameObject CartridgePrefab;
        public Vector3 EjectionTrajectory = Vector3.right;
        public float EjectionForce = 5f;
    }
}
