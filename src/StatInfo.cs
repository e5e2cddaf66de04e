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
    private bool showNext;

    public void Set(string label, string currentValue, string nextValue)
    {
        labelText.text = label;
        this.currentValue = currentValue;
        this.nextValue = nextValue;
        valueText.text = showNext ? nextValue : currentValue;
    }

    public void ShowOldValue()
    {
        showNext = false;
        valueText.text = currentValue;
    }

    public void ShowNewValue()
    {
        showNext = true;
        valueText.text = nextValue;
    }
}
