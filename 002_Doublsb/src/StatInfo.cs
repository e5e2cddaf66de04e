using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character stat row: its label and its value, showing either the value at the current level
/// or, while an upgrade of that stat is previewed, the value at the next level.
/// </summary>
public class StatInfo : MonoBehaviour
{
    [SerializeField] private Text labelText;
    [SerializeField] private Text valueText;

    private string currentValue;
    private string nextValue;

    public void Set(string label, string currentValue, string nextValue)
    {
        labelText.text = label;
        this.currentValue = currentValue;
        this.nextValue = nextValue;
    }

    public void ShowOldValue()
    {
        valueText.text = currentValue;
    }

    public void ShowNewValue()
    {
        valueText.text = nextValue;
    }
}
