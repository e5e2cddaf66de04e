/*
 * Drives one save-slot row: a label, a time text, an optional image and a stored click callback
 * that Click invokes. Set fills everything, while the Override methods and the state toggles
 * adjust a row afterwards.
 */
using DG.Tweening;
using Doozy.Engine.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class SaveItem : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private Text time;

    [SerializeField]
    private Image image;

    private Action onClick;

    public void Set(string text, string time, Action onClick, Sprite sprite = null)
    {
        // A null or empty label leaves the current text in place, whereas the time is written
        // whenever its field exists.
        if (!string.IsNullOrEmpty(text))
        {
            if (this.text != null)
            {
                this.text.text = text;
            }
        }

        if (this.time != null)
        {
            this.time.text = time;
        }

        // try to localize
        if (this.text != null)
        {
            // Lets an attached I2 Localize component re-run localization on the label after the
            // text was set.
            var localize= this.text.GetComponent<I2.Loc.Localize>();
            if (localize != null)
            {
                localize.OnLocalize(false);
            }

            // smaller text
            if (!string.IsNullOrEmpty(this.text.text) && this.text.text.Length >= 35)
            {
                this.text.fontSize = 25;
            }
        }

        if (image != null)
        {
            // A null sprite hides the image object instead of showing an empty one.
            image.gameObject.SetActive(sprite != null);
            image.sprite = sprite;
        }
        this.onClick = onClick;
    }

    /// <summary>
    /// Forwards to the main Set; labelAction and the flag are ignored and, with no sprite passed,
    /// the image is hidden.
    /// </summary>
    public void Set(string labelText, string valueText, Action buttonAction, Action labelAction, bool _ = false) => Set(labelText, valueText, buttonAction);

    public void OverrideTimeText(string timeText)
    {
        time.text = timeText;

        if (!string.IsNullOrEmpty(time.text))
        {
            // Texts of 5 or more characters shrink to font size 20.
            if (time.text.Length >= 5)
            {
                time.fontSize = 20;
            }
        }
    }

    public void OverrideImage(Sprite sprite)
    {
        if (image != null)
        {
            image.gameObject.SetActive(sprite != null);
            image.sprite = sprite;
        }
    }

    public void Click()
    {
        onClick?.Invoke();
    }

    public void SetButtonState(bool state)
    {
        // Toggles both the Doozy button and any CheckMouseOver, so a disabled row neither clicks
        // nor reacts to hover checks.
        var button = GetComponent<UIButton>();

        if (button != null)
        {
            button.Interactable = state;
        }

        var check = GetComponent<CheckMouseOver>();

        if (check != null)
        {
            check.enabled = state;
        }
    }

    public void ContentVisibility(bool isVisible)
    {
        if (text != null)
        {
            text.enabled = isVisible;
        }

        if (time != null)
        {
            time.enabled = isVisible;
        }
    }
}
