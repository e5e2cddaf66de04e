// Stand-in for Doozy's Progressor: keeps its value, which the callers keep between 0 and 1, so value and progress are one.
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
