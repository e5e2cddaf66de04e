using System;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Serializable, so Unity can store it inline inside a component's fields.
    /// </summary>
    [Serializable]
    public class AudioClipReference : BaseReference<AudioClip, AudioClipVariable> { }
}
