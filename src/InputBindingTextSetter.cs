/*
 * Shows the binding for one input action as a glyph sprite, or as key text when no sprite exists,
 * and updates it when the active controller changes. Update polls the shared controller variable
 * each frame and rebuilds only when it differs from the last controller seen.
 */
using I2.Loc;
using Rewired;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class InputBindingTextSetter : MonoBehaviour
{
    [SerializeField]
    private ControllerVariable _ControllerVariable;
    [SerializeField]
    private PlayerInputActionsVariable _PlayerInputActionsVariable;

    [SerializeField]
    private Text _text;
    [SerializeField]
    private Image _glyph;

    [SerializeField]
    private InputHelper.ActionID _actionID;
    [SerializeField]
    private GlyphsDatabase glyphsDatabase;

    private Controller lastController;

    /// <summary>
    /// lastController is still null here, so the first lookup uses no controller, and the first
    /// Update that sees a non-null controller rebuilds the display.
    /// </summary>
    private void Awake()
    {
        SetGlyph();
    }
    private void Update()
    {
        RefreshGlyph();
    }

    private void RefreshGlyph()
    {
        if (lastController != _ControllerVariable.Value)
        {
            lastController = _ControllerVariable.Value;
            SetGlyph();
        }
    }

    private void SetGlyph()
    {
        ActionElementMap actionElementMap = InputHelper.GetActionElementMapForController(_PlayerInputActionsVariable.Value, _actionID, lastController);

        if (actionElementMap != null) 
        {
            Sprite sprite = glyphsDatabase.GetGlyphSpriteForElementIdentifierID(actionElementMap);
            if (sprite != null)
            {
                _text.text = string.Empty;
                _glyph.sprite = sprite;
                if(!_glyph.gameObject.activeSelf) _glyph.gameObject.SetActive(true);
            }
            else
            {
                // Without a sprite, the key code name is shown upper-cased, so KeyCode.Space
                // becomes SPACE, while elements with KeyCode.None show nothing.
                if (actionElementMap.keyCode != KeyCode.None)
                {
                    _text.text = actionElementMap.keyCode.ToString().ToUpper();
                }
                else
                {
                    _text.text = string.Empty;
                }

                if (_glyph.gameObject.activeSelf) _glyph.gameObject.SetActive(false);
            }            
        }
        else
        {
            _text.text = string.Empty;
            if (_glyph.gameObject.activeSelf) _glyph.gameObject.SetActive(false);
        }
    }
}
