/*
 * Shows one requirement line with its progress count. The line has two progress texts, one for the
 * completed state and one for the uncompleted state. Set writes the same count into both, and
 * SetCompletedState decides which of them is visible. Show raises onShow after a real-time delay,
 * and Hide cancels that pending show before raising onHide.
 */
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class CrisisRequirementUI : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI _TextMesh;
    [SerializeField]
    protected TextMeshProUGUI _ProgressCompletedTextMesh;
    [SerializeField]
    protected TextMeshProUGUI _ProgressUncompletedTextMesh;
    [SerializeField]
    protected UnityEvent onShow;
    [SerializeField]
    protected UnityEvent onHide;
    [SerializeField]
    protected UnityEvent onCompleted;

    public bool _IsCompleted = false;

    private Coroutine delayCoroutine;

    public void Set(string text, int currentProgress, int requiredProgress)
    {
        if (_TextMesh != null)
        {
            _TextMesh.text = text;
        }

        if(_ProgressCompletedTextMesh != null)
        {
            // Both texts get the same format, so 3 of 5 shows as "(3/5)". Each text is optional
            // here.
            _ProgressCompletedTextMesh.text = string.Format("({0}/{1})", currentProgress, requiredProgress);
        }

        if(_ProgressUncompletedTextMesh != null)
        {
            _ProgressUncompletedTextMesh.text = string.Format("({0}/{1})", currentProgress, requiredProgress);
        }
    }

    public void SetCompletedState(bool state)
    {
        // Exactly one of the two progress texts is active. onCompleted fires on every call with
        // true, not only on the first change.
        _ProgressCompletedTextMesh.gameObject.SetActive(state);
        _ProgressUncompletedTextMesh.gameObject.SetActive(!state);

        if (state)
        {
            onCompleted?.Invoke();
        }
    }

    /// <summary>
    /// Restarts the delay, so only the most recent Show call raises onShow.
    /// </summary>
    public void Show(float time)
    {
        if(delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        delayCoroutine = StartCoroutine(Delay(() =>
        {
            onShow?.Invoke();
        }, time));
    }

    public void Hide()
    {
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        onHide?.Invoke();
    }

    public void OnDestroy()
    {
        if(delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }
    }

    public IEnumerator Delay(UnityAction onDelay, float time)
    {
        // Uses real-time seconds, so a paused time scale does not hold back the show.
        yield return new WaitForSecondsRealtime(time);

        onDelay?.Invoke();
    }
}
