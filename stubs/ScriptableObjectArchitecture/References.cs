// Stand-in for ScriptableObjectArchitecture references: a serialized field that reads either its own constant or a shared variable.
using System;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    [Serializable]
    public class BaseReference<TBase, TVariable> where TVariable : BaseVariable<TBase>
    {
        public bool UseConstant = true;
        public TBase ConstantValue;
        public TVariable Variable;

        public BaseReference() { }
        public BaseReference(TBase value) { UseConstant = true; ConstantValue = value; }

        public TBase Value
        {
            get => UseConstant ? ConstantValue : Variable.Value;
            set { if (UseConstant) ConstantValue = value; else Variable.Value = value; }
        }

        // Listeners hear the variable; a constant never changes behind the caller's back.
        public void AddListener(Action listener) { if (!UseConstant && Variable != null) Variable.AddListener(listener); }
        public void RemoveListener(Action listener) { if (!ReferenceEquals(Variable, null)) Variable.RemoveListener(listener); }

        public override string ToString() => Value?.ToString() ?? "";
    }

    [Serializable] public class IntReference : BaseReference<int, IntVariable> { public IntReference() { } public IntReference(int value) : base(value) { } }
    [Serializable] public class FloatReference : BaseReference<float, FloatVariable> { public FloatReference() { } public FloatReference(float value) : base(value) { } }
    [Serializable] public class BoolReference : BaseReference<bool, BoolVariable> { public BoolReference() { } public BoolReference(bool value) : base(value) { } }
    [Serializable] public class StringReference : BaseReference<string, StringVariable> { public StringReference() { } public StringReference(string value) : base(value) { } }
    [Serializable] public class GameObjectReference : BaseReference<GameObject, GameObjectVariable> { public GameObjectReference() { } public GameObjectReference(GameObject value) : base(value) { } }
}
