using System;
using UnityEngine;

/// <summary>
/// Level object showing a code's digits; its digit-to-material table is shared with the symbol
/// lock's wheels.
/// </summary>
public class DigitsCodeRandomizerLevelObject : MonoBehaviour
{
    [Serializable]
    public class DigitMaterial
    {
        public int digit;
        public Material material;
    }
}
