// Stand-in for ScriptableObjectArchitecture game events: assets that call their listeners synchronously on Raise, and listener components that forward to a UnityEvent.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Listeners can only be added to this event, whereas the library's GameEvent also offers
    /// RemoveListener.
    /// </summary>
    public class GameEvent : ScriptableObject
    {
        readonly List<Action> _actions = new List<Action>();

        public void Raise() { foreach (var action in _actions.ToArray()) action(); }
        public void AddListener(Action listener) { if (listener != null) _actions.Add(listener); }
    }

    public interface IGameEventListener<T> { void OnEventRaised(T value); }

    public class GameEventBase<T> : ScriptableObject
    {
        readonly List<IGameEventListener<T>> _listeners = new List<IGameEventListener<T>>();
        readonly List<Action<T>> _actions = new List<Action<T>>();

        // Copies are iterated so a listener may unregister itself (or others) while being called.
        public void Raise(T value)
        {
            // Listeners run first to last here, while the library's events call theirs from last
            // to first.
            foreach (var listener in _listeners.ToArray()) listener.OnEventRaised(value);
            foreach (var action in _actions.ToArray()) action(value);
        }

        public void AddListener(IGameEventListener<T> listener) { if (listener != null && !_listeners.Contains(listener)) _listeners.Add(listener); }
        public void RemoveListener(IGameEventListener<T> listener) => _listeners.Remove(listener);
        public void AddListener(Action<T> listener) { if (listener != null) _actions.Add(listener); }
        public void RemoveListener(Action<T> listener) => _actions.Remove(listener);
    }

    public class IntGameEvent : GameEventBase<int> { }
    public class StringGameEvent : GameEventBase<string> { }
    public class BoolGameEvent : GameEventBase<bool> { }

    public abstract class BaseGameEventListener<TType, TEvent, TResponse> : MonoBehaviour, IGameEventListener<TType>
        where TEvent : GameEventBase<TType>
        where TResponse : UnityEvent<TType>
    {
        [SerializeField] protected TEvent _event;
        [SerializeField] protected TResponse _response;

        protected virtual void OnEnable() { if (_event != null) _event.AddListener(this); }
        protected virtual void OnDisable() { if (!ReferenceEquals(_event, null)) _event.RemoveListener(this); }
        public void OnEventRaised(TType value) => _response?.Invoke(value);
    }

    [Serializable] public sealed class StringUnityEvent : UnityEvent<string> { }
    [Serializable] public sealed class IntUnityEvent : UnityEvent<int> { }
    [Serializable] public sealed class BoolUnityEvent : UnityEvent<bool> { }
    [Serializable] public sealed class FloatUnityEvent : UnityEvent<float> { }
    [Serializable] public sealed class GameObjectUnityEvent : UnityEvent<GameObject> { }
}
