/*
 * Shows a hint for one input binding record: either a message locked behind a required level, or
 * an action prompt with a controller glyph or a key name. SetData translates the record's key and,
 * for action prompts, asks the input helper for the action's element map on the current
 * controller. It then looks up a glyph sprite for that map. Text alignment, wrapping and the glyph
 * image are set to match, and onShow or onHide reports whether a hint is visible.
 */
using I2.Loc;
using Rewired;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HintsTextChecker : MonoBehaviour
{
    [SerializeField] private GlyphsDatabase glyphsDatabase;
    /// <summary>
    /// The current controller and the player's input actions choose which element map the action
    /// resolves to.
    /// </summary>
    [SerializeField] private ControllerVariable controllerVariable;
    [SerializeField] private PlayerInputActionsVariable _playerInputActionsVariable;

    [SerializeField] private UnityEvent onHide = default;
    [SerializeField] private UnityEvent onShow = default;
    [SerializeField] private TextMeshProUGUI text = default;
    [SerializeField] private Image displayGlyph = default;
    [SerializeField] private GameObject glyphParent = default;

    /// <summary>
    /// Null clears the text and the glyph and fires onHide. An empty key or an empty translation
    /// also ends in onHide, but leaves the current text unchanged.
    /// </summary>
    public void SetData(InputBindingData data)
    {
        if(data == null)
        {
            text.text = string.Empty;
            displayGlyph.sprite = null;
            if (glyphParent.activeSelf)
                glyphParent.SetActive(false);
            onHide?.Invoke();
            return;
        }

        if (!string.IsNullOrEmpty(data.key))
        {
            var foundedText = LocalizationManager.GetTranslation(data.key);

            // A positive required level takes precedence over any action binding. The glyph is
            // hidden, and the upper-cased translation is formatted with the level number in place
            // of {0}.
            if (data.requiredLevel > 0)
            {
                if (!string.IsNullOrEmpty(foundedText))
                {
                    if (glyphParent.activeSelf)
                        glyphParent.SetActive(false);

                    text.alignment = TextAlignmentOptions.Center;
                    text.enableWordWrapping = true;
                    text.text = string.Format(foundedText.ToUpper(), data.requiredLevel.ToString());
                    onShow?.Invoke();
                    return;
                }
            }
            else
            {
                string actionKeyBinding = string.Empty;

                if (data.inputAction != InputHelper.ActionID.NONE)
                {
                    var actionElementMap = InputHelper.GetActionElementMapForController(_playerInputActionsVariable.Value, data.inputAction, controllerVariable.Value);
                    if (actionElementMap != null)
                    {
                        var foundeGlyphSprite = glyphsDatabase.GetGlyphSpriteForElementIdentifierID(actionElementMap);
                        if (foundeGlyphSprite != null)
                        {
                            text.alignment = TextAlignmentOptions.Left;
                            text.enableWordWrapping = false;
                            displayGlyph.sprite = foundeGlyphSprite;
                            if (!glyphParent.activeSelf)
                                glyphParent.SetActive(true);
                            // With a glyph shown, brackets are removed from the text and
                            // actionKeyBinding stays empty. For example, "Press [{0}] to use"
                            // becomes "PRESS  TO USE".
                            foundedText = foundedText?.Replace("[", "").Replace("]", "");
                        }
                        else
                        {
                            text.alignment = TextAlignmentOptions.Center;
                            text.enableWordWrapping = true;
                            // Without a sprite, the key name fills the placeholder in upper case,
                            // so KeyCode.Space gives SPACE. A None key code leaves the placeholder
                            // empty.
                            if (actionElementMap.keyCode != KeyCode.None)
                                actionKeyBinding = actionElementMap.keyCode.ToString().ToUpper();
                            if (glyphParent.activeSelf)
                                glyphParent.SetActive(false);
                        }
                    }
                    else
                    {
                        text.alignment = TextAlignmentOptions.Center;
                        text.enableWordWrapping = true;
                        if (glyphParent.activeSelf)
                            glyphParent.SetActive(false);
                    }
                }
                else
                {
                    text.alignment = TextAlignmentOptions.Center;
                    text.enableWordWrapping = true;
                    if (glyphParent.activeSelf)
                        glyphParent.SetActive(false);
                }

                if (!string.IsNullOrEmpty(foundedText))
                {
                    // ToUpper runs before Format, so the substituted binding keeps its own case,
                    // which was upper-cased above.
                    text.text = string.Format(foundedText.ToUpper(), actionKeyBinding);
                    onShow?.Invoke();
                    return;
                }
            }
        }
        onHide?.Invoke();
    }
}
