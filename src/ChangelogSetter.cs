/*
 * Fills a popup text from a changelog text asset with simple highlighting, then scrolls it to the
 * top once layout has run. Set builds the text and starts ScrollToTop. OnDestroy stops any scroll
 * still pending.
 */
using System.Collections;
using System.Text;
using static GameData;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChangelogSetter : BasicPopupSetter
{
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TextMeshProUGUI _textMeshProUGUI;
    [SerializeField] private TextAsset _changelog;
    private Coroutine scroll;

    public void Set()
    {
        var lines = _changelog.text.Split('\n');
        var stringBuilder = new StringBuilder();

        // Lines holding "##" are wrapped in bold yellow rich text tags, and other lines are kept
        // unless they contain "Changelog". Example: "## Fixes" becomes <b><color="yellow">##
        // Fixes</color></b>.
        for (var a = 0; a < lines.Length; a++)
            if (lines[a].Contains("##"))
            {
                lines[a] = lines[a].Replace("##", "<b><color=\"yellow\">##");
                lines[a] += "</color></b>";
                stringBuilder.AppendLine(lines[a]);
            }
            else if (!lines[a].Contains("Changelog"))
            {
                stringBuilder.AppendLine(lines[a]);
            }

        _textMeshProUGUI.text = stringBuilder.ToString();
        _scrollRect.gameObject.SetActive(true);

        // Stopping a pending scroll first keeps two ScrollToTop routines from running side by side
        // when Set is called again quickly.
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

    private IEnumerator ScrollToTop()
    {
        // Waiting for the end of the frame lets the ScrollRect lay out the new text before the
        // position is set. The canvas group becomes visible together with the scroll.
        yield return new WaitForEndOfFrame();
        _scrollRect.verticalNormalizedPosition = 1f;
        _canvasGroup.alpha = 1f;
    }
}
