/*
 * Fills the credits popup from a text asset, then scrolls the view to the top and fades it in one
 * frame later.
 */
using ScriptableObjectArchitecture;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreditsPopupSetter : BasicPopupSetter
{

    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TextMeshProUGUI _textMeshProUGUI;
    [SerializeField] private TextAsset _credits;

    private Coroutine scroll;

    public void Set()
    {
        // Splits on newlines and rebuilds the text with AppendLine, so every line, including the
        // last, ends with the platform newline.
        string[] lines = _credits.text.Split('\n');
        var sb = new StringBuilder();

        for (int i = 0; i < lines.Length; i++)
        {
            sb.AppendLine(lines[i]);
        }

        _textMeshProUGUI.text = sb.ToString();
        _scrollRect.gameObject.SetActive(true);

        // Stops any scroll that is still pending from an earlier Set before a new one starts.
        if (scroll != null)
        {
            StopCoroutine(scroll);
            scroll = null;
        }

        scroll = StartCoroutine(ScrollToTop());
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (scroll != null)
        {
            StopCoroutine(scroll);
            scroll = null;
        }
    }

    /// <summary>
    /// Waits for the end of the frame before setting the position, so the new text has been drawn
    /// once. A value of 1 is the top, and the view is made visible only after that.
    /// </summary>
    private IEnumerator ScrollToTop()
    {
        yield return new WaitForEndOfFrame();
        _scrollRect.verticalNormalizedPosition = 1f;
        _canvasGroup.alpha = 1f;
    }
}
