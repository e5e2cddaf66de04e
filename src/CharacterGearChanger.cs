/*
 * Shows the gear pieces that match the selected armor on a character model. UpdateGear hides every
 * pivot in every gear entry. It then looks up the armor ID from the hub data in the item database.
 * It turns on the pivots of each entry whose item type and ID both match, and swaps the main
 * renderer's material when that entry has one. Start runs it once, and it can be called again
 * after the selection changes.
 */
using System;
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;
using Object = UnityEngine.Object;

public class CharacterGearChanger : MonoBehaviour
{
    [SerializeField] private HUBDataVariable hubDataVariable;
    [SerializeField] private UpgradeItemDatabase upgradeItemDatabase;
    [SerializeField] private Renderer mainRenderer;
    [SerializeField] private List<CharacterGear> gearObject;

    public void Start()
    {
        UpdateGear();
    }

    public void UpdateGear()
    {
        // Resetting all pivots first leaves only the current selection visible; when hub data or
        // the item is missing, no gear is shown at all.
        for (var i = 0; i < gearObject.Count; i++)
        for (var j = 0; j < gearObject[i].pivots.Length; j++)
            if (gearObject[i].pivots[j].activeSelf)
                gearObject[i].pivots[j].SetActive(false);

        if (hubDataVariable.Value != null)
        {
            var item = upgradeItemDatabase.GetItemInfo(hubDataVariable.Value.selectedArmorID);

            if (item != null)
                for (var i = 0; i < gearObject.Count; i++)
                    if (gearObject[i]._ItemType == item._ItemType && gearObject[i]._ItemID == item.ItemID)
                    {
                        for (var j = 0; j < gearObject[i].pivots.Length; j++)
                            if (!gearObject[i].pivots[j].activeSelf)
                                gearObject[i].pivots[j].SetActive(true);

                        if (gearObject[i].mainMaterial != null)
                            mainRenderer.material = gearObject[i].mainMaterial;
                    }
        }
    }

    /// <summary>
    /// One inspector entry pairing an item with the objects to show and an optional body material.
    /// </summary>
    [Serializable]
    public class CharacterGear
    {
        public ItemID _ItemID;
        public ItemType _ItemType;
        public Material mainMaterial;
        public GameObject[] pivots;
    }
}
