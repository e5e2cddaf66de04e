/*
 * Keeps a feed of notification rows under one content area: secrets found, triggered actions,
 * tutorial hints and texts, and resupply messages. Each row that gets created is instantiated from
 * a prefab, recorded in _list, placed just before the last child and followed by onResuply. The
 * list drives ShowTutorialMessages and HideTutorialMessages, and isTutorialActionsVisible makes
 * new rows start hidden while the feed is hidden. Clear runs on Start and OnDestroy and removes
 * every child not in dontClearList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SecretsInfo : MonoBehaviour
{
    [SerializeField]
    private RectTransform contentRectTransform;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private GameObject tutorialHintPrefab;

    [SerializeField]
    private UnityEvent onResuply;

    /// <summary>
    /// Only the first OnResupply call per instance is swallowed, after which the flag clears
    /// itself.
    /// </summary>
    [SerializeField]
    private bool disableFirstResupplyMesageEver = true;

    /// <summary>
    /// Children listed here are never destroyed by Clear.
    /// </summary>
    [SerializeField]
    private List<GameObject> dontClearList;

    /// <summary>
    /// When false, newly added rows are created inactive so they stay hidden with the rest.
    /// </summary>
    private bool isTutorialActionsVisible = true;

    /// <summary>
    /// Created in Awake so it exists before Start runs Clear.
    /// </summary>
    private List<CollectableUI> _list;

    public void Awake()
    {
        _list = new List<CollectableUI>();
    }


    public void Start()
    {
        Clear();
    }

    public void ShowTutorialMessages()
    {
        isTutorialActionsVisible = true;

        if (_list != null)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i] != null)
                {
                    _list[i].gameObject.SetActive(true);
                }
            }
        }
    }

    public void HideTutorialMessages()
    {
        isTutorialActionsVisible = false;

        if (_list != null)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (_list[i] != null)
                {
                    _list[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnSecretFound()
    {
        var t = GameObject.Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        _list.Add(t);

        t.Set(I2.Loc.LocalizationManager.GetTranslation("SECRET_HAS_BEEN_REVEALED").ToUpper());

        // The new row is the last child, so moving it to childCount - 2 puts it before the
        // previous last child; with three children it lands at index 1. A lone child gives -1,
        // which is clamped to 0.
        int siblingIndex = contentRectTransform.gameObject.transform.childCount - 2;

        if (siblingIndex < 0)
        {
            siblingIndex = 0;
        }

        t.transform.SetSiblingIndex(siblingIndex);

        if (!isTutorialActionsVisible)
        {
             t.gameObject.SetActive(false);
        }
        // Raised after every added row, including hidden ones.
        onResuply?.Invoke();
    }

    public void OnActionTriggered(string term)
    {
        var t = GameObject.Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        _list.Add(t);
        t.SetTerm(term);

        int siblingIndex = contentRectTransform.gameObject.transform.childCount - 2;

        if (siblingIndex < 0)
        {
            siblingIndex = 0;
        }

        t.transform.SetSiblingIndex(siblingIndex);

        if (!isTutorialActionsVisible)
        {
            t.gameObject.SetActive(false);
        }
        onResuply?.Invoke();
    }

    public void OnTutorialDataTriggered(TutorialHintData tutorialHintData)
    {
        var t = GameObject.Instantiate(tutorialHintPrefab, contentRectTransform.gameObject.transform).GetComponent<TutorialHintUI>();
        // TutorialHintUI rows go into the same list, so showing and hiding covers them too.
        _list.Add(t);
        t.Set(tutorialHintData);

        int siblingIndex = contentRectTransform.gameObject.transform.childCount - 2;

        if (siblingIndex < 0)
        {
            siblingIndex = 0;
        }

        t.transform.SetSiblingIndex(siblingIndex);

        if (!isTutorialActionsVisible)
        {
            t.gameObject.SetActive(false);
        }
        onResuply?.Invoke();
    }


    public void OnTutorialTextTriggered(string text)
    {
        var t = GameObject.Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        _list.Add(t);

        t.Set(text.ToUpper());

        int siblingIndex = contentRectTransform.gameObject.transform.childCount - 2;

        if (siblingIndex < 0)
        {
            siblingIndex = 0;
        }

        t.transform.SetSiblingIndex(siblingIndex);

        if (!isTutorialActionsVisible)
        {
            t.gameObject.SetActive(false);
        }
        onResuply?.Invoke();
    }

    public void OnResupply(string text)
    {
        if(disableFirstResupplyMesageEver)
        {
            disableFirstResupplyMesageEver = false;
            return;
        }

        var t = GameObject.Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        // The uppercased text is tried as a translation key; if that yields nothing, the raw text
        // is formatted into the RESUPPLY_READY pattern instead.
        var translation = I2.Loc.LocalizationManager.GetTranslation(text?.ToUpper());      

        if (string.IsNullOrEmpty(translation))
        {
            t.Set(string.Format  (I2.Loc.LocalizationManager.GetTranslation("RESUPPLY_READY"), text).ToUpper());
        }
        else
        {
            t.Set(string.Format(I2.Loc.LocalizationManager.GetTranslation("RESUPPLY_READY"), translation).ToUpper());
        }

        _list.Add(t);

        int siblingIndex = contentRectTransform.gameObject.transform.childCount - 2;

        if (siblingIndex < 0)
        {
            siblingIndex = 0;
        }

        t.transform.SetSiblingIndex(siblingIndex);

        if (!isTutorialActionsVisible)
        {
            t.gameObject.SetActive(false);
        }
        onResuply?.Invoke();
    }

    private void Clear()
    {
        if (contentRectTransform.gameObject.transform.childCount > 0)
        {
            // DestroyImmediate removes the child at once and shifts later children down, so i is
            // stepped back to revisit the same index.
            for (int i = 0; i < contentRectTransform.gameObject.transform.childCount; i++)
            {
                var go = contentRectTransform.gameObject.transform.GetChild(i).gameObject;

                if (!dontClearList.Contains(go))
                {
                    DestroyImmediate(contentRectTransform.gameObject.transform.GetChild(i).gameObject);
                    i--;
                }
            }
        }
        // Emptying the list also drops references to rows that were just destroyed.
        _list.Clear();
    }

    private void OnDestroy()
    {
        Clear();
    }
}
