/*
 * A single challenge row that splits its text into a description and a progress part, and passes
 * state changes to events assigned in the inspector. _IsCompleted is public so the owner can skip
 * progress updates once a row is done.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class ExpeditionChallengeUI : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI _TextMesh;
    [SerializeField] protected TextMeshProUGUI _ProgressTextMesh;
    [SerializeField] protected UnityEvent onShow;
    [SerializeField] protected UnityEvent onHide;
    [SerializeField] protected UnityEvent onRefresh;
    [SerializeField] protected UnityEvent onCompleted;
    [SerializeField] protected UnityEvent onFailed;
    public bool _IsCompleted;
    /// <summary>
    /// Input such as "Kill 5 wolves|3/5" puts "Kill 5 wolves" in _TextMesh and "3/5" in
    /// _ProgressTextMesh. Any other number of '|' parts puts the whole string in _TextMesh and
    /// leaves the progress text unchanged.
    /// </summary>
    public void Set(string text)
    {
        var str = text.Split('|');

        if (str.Length == 2)
        {
            if (_TextMesh != null)
            {
                _TextMesh.text = str[0];
            }
            if (_ProgressTextMesh != null)
            {
                _ProgressTextMesh.text = str[1];
            }
        }
        else if (_TextMesh != null)
        {
            _TextMesh.text = text;
        }
    }
    /// <summary>
    /// Clears the progress text so a completed row shows only its description.
    /// </summary>
    public void SetCompleted()
    {
        _IsCompleted = true;
        if (_ProgressTextMesh != null)
        {
            _ProgressTextMesh.text = string.Empty;
        }
        onCompleted?.Invoke();
    }
    public void Show()
    {
        onShow?.Invoke();
    }
    public void Refresh()
    {
        onRefresh?.Invoke();
    }
    public void Hide()
    {
        onHide?.Invoke();
    }
    public void SetFailed()
    {
        onFailed?.Invoke();
    }
}
