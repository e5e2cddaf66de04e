// Stand-in for Doozy's Progressor: keeps its value in the default 0..1 range, where progress and value are the same.
using UnityEngine;

namespace Doozy.Engine.Progress
{
    public class Progressor : MonoBehaviour
    {
        public float Value { get; private set; }
        public void SetValue(float value) => Value = Mathf.Clamp01(value);
        public void SetProgress(float progress) => SetValue(progress);
    }
}
