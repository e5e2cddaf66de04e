/*
 * Shows one reward sprite with its count label.
 */
using Doozy.Engine;
using Doozy.Engine.Settings;
using Doozy.Engine.UI;
using Doozy.Engine.Utils.ColorModels;
using I2.Loc;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ModdifierUI_IconElement : MonoBehaviour
{
    [SerializeField]
    private Image _images;

    [SerializeField]
    private TextMeshProUGUI levelText;

    /// <summary>
    /// The sprite is always replaced, even with null.
    /// </summary>
    public void Set(Sprite icon, int amount)
    {
        _images.sprite = icon;

        // Count 0 blanks the label, -1 shows "?", and any other value is prefixed, so 3 becomes
        // "x3".
        if (amount == 0)
        {
            levelText.text = string.Empty;
        }
        else if (amount != -1)
        {
            levelText.text = $"x{amount}";
        }
        else
        {
            levelText.text = "?";
        }
    }
}
