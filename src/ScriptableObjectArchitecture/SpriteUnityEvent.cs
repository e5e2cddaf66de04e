using System;
using UnityEngine;
using UnityEngine.Events;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Concrete subclass, so a Sprite event can be serialized and shown in the Inspector.
    /// </summary>
    [Serializable]
    public sealed class SpriteUnityEvent : UnityEvent<Sprite> { }
}
