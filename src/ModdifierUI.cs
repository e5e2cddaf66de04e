/*
 * Fills a level-reward row with a level label, then either the reward icons when unlocked or
 * placeholder question marks when locked. Icon data is pushed into ModdifierUI_IconElement
 * children, which format their own counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

public class ModdifierUI : MonoBehaviour
{
    [SerializeField]
    private List<ModdifierUI_IconElement> _iconElements;

    [SerializeField]
    private TextMeshProUGUI levelText;

    [SerializeField]
    private List<GameObject> questionMarks;

    public void Set(int requiredLevel, List<ModifierIcon> icons, bool isUnlocked = false, bool showLvlWithoutPrefix = false)
    {
        if (!showLvlWithoutPrefix)
        {
            // With a "Lvl" translation and level 5 this gives "LVL 5", and "LVL 5:" once the colon
            // below is added.
            levelText.text = LocalizationManager.GetTranslation("LVL").ToUpper() + " " + requiredLevel;
        }
        else
        {
            levelText.text = $"{requiredLevel}";
        }

        // The colon appears when either list has entries, so a locked row with only question marks
        // still gets one.
        if (((questionMarks?.Count > 0) || (icons?.Count > 0)))
        {
            levelText.text += ":";
        }

        if (isUnlocked)
        {
            for (int i = 0; i < questionMarks.Count; i++)
            {
                questionMarks[i].SetActive(false);
            }

            // Icons beyond the number of elements are dropped, so 3 icons with 2 elements show
            // only the first two; elements past icons.Count keep whatever state they had.
            for (int i = 0; i < icons.Count; i++)
            {
                if (i < _iconElements.Count)
                {
                    _iconElements[i].Set(icons[i].image, icons[i].amount);
                    _iconElements[i].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < _iconElements.Count; i++)
            {
                _iconElements[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < questionMarks.Count; i++)
            {
                questionMarks[i].SetActive(true);
            }
        }
    }
}
