/*
 * Labels each disabled extras entry "???" and hooks up its two callbacks, so onLockedSelected
 * receives true from the first and false from the second.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using ScriptableObjectArchitecture;

public class ExtrasPopupSetter : MonoBehaviour
{
    [SerializeField] private List<SelectItem> disabledItems;
    [SerializeField] private BoolUnityEvent onLockedSelected;

    private void Start()
    {
        for (int i = 0; i < disabledItems.Count; i++)
        {
            disabledItems[i].Set("???", null, () =>
            {
                onLockedSelected?.Invoke(true);
            }, () =>
            {
                onLockedSelected?.Invoke(false);
            });
        }
    }
}
