// Stand-in for ScriptableObjectArchitecture variables: an asset holding one value that tells its listeners whenever the value is set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    public abstract class BaseVariable<T> : ScriptableObject
    {
        [SerializeField] protected T _value;
        readonly List<Action> _listeners = new List<Action>();

        public virtual T Value
        {
            get => _value;
            // The value is set and listeners are told every time, with no read-only or clamping
            // option such as the library's variables have.
            set { _value = value; foreach (var listener in _listeners.ToArray()) listener(); }
        }

        public void AddListener(Action listener) { if (listener != null) _listeners.Add(listener); }
        public void RemoveListener(Action listener) => _listeners.Remove(listener);

        public static implicit operator T(BaseVariable<T> variable) => ReferenceEquals(variable, null) ? default : variable.Value;
        public override string ToString() => Value?.ToString() ?? "";
    }

    public class IntVariable : BaseVariable<int> { }
    public class FloatVariable : BaseVariable<float> { }
    public class BoolVariable : BaseVariable<bool> { }
    public class StringVariable : BaseVariable<string> { }
    public class GameObjectVariable : BaseVariable<GameObject> { }
    public class Vector3Variable : BaseVariable<Vector3> { }
    public class Vector4Variable : BaseVariable<Vector4> { }
    public class AudioClipVariable : BaseVariable<AudioClip> { }
    public class Color32Variable : BaseVariable<Color32> { }
}
