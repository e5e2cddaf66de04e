using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// The enemies one NonPlayerRespawn has spawned, in spawn order; on load the same number is
    /// spawned again and paired with these records.
    /// </summary>
    [Serializable]
    public class NonPlayerRespawnSaveData
    {
        [SerializeField] public List<BaseSaveData> waveEnemeiesList = new List<BaseSaveData>();
    }
}
