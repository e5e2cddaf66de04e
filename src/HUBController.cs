/*
 * Keeps one persistent instance that gives static access to the hub save data: unlocked rooms,
 * PDAs, weapons, bestiary entries, items, found VHS entries and the selected gear. Awake keeps the
 * first instance across scene loads and destroys later copies. Every static method reads through
 * Instance, so that object must exist with its hub data set. String keys are sent by HUBPrefType
 * to the matching list, and bestiary keys are first parsed into DinoTag names.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;
using static GameData.HubSaveData;
using static EnemyInfo;

public class HUBController : MonoBehaviour
{
    [SerializeField] private HUBDataVariable HubDataVariable;
    public static HUBController Instance { get; private set; }

    /// <summary>
    /// None has no case in the switches, so HasKey returns false for it and AddKey and RemoveKey do
    /// nothing.
    /// </summary>
    public enum HUBPrefType
    {
        None,
        Room,
        PDA,
        Bestiary,
        Weapons
    }

    private void Awake()
    {
        // A later copy, such as one in a reloaded scene, destroys its own object and leaves the
        // first instance in place.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static bool HasKey(string key, HUBPrefType prefType)
    {
        switch (prefType)
        {
            case HUBPrefType.Room:
                return Instance.HubDataVariable.Value.unlockedRooms.Contains(key);
            case HUBPrefType.Bestiary:

                // The key must match a DinoTag name; one that does not parse falls through to
                // false.
                if (System.Enum.TryParse(key, out DinoTag tag))
                    return HasBestiaryTag(tag);

                break;
            case HUBPrefType.PDA:
                return Instance.HubDataVariable.Value.unlockedPDAs.Contains(key);
            case HUBPrefType.Weapons:
                return Instance.HubDataVariable.Value.unlockedWeapons.Contains(key);
        }

        return false;
    }

    /// <summary>
    /// Turns the kill counter for a tag into a percentage of max, clamped to 0 to 100. Example: 3
    /// kills with max 4 gives 3 / 4 * 100 = 75, and 6 kills gives 150, which is clamped to 100. A
    /// tag with no entry returns 0.
    /// </summary>
    public static int GetDinoDNAProgressValue(DinoTag dinoTag, int max)
    {
        for (var i = 0; i < Instance.HubDataVariable.Value.unlockedBestiary.Count; i++)
            if (Instance.HubDataVariable.Value.unlockedBestiary[i].dinoTage == dinoTag)
                return Mathf.Clamp(
                    (int)(Instance.HubDataVariable.Value.unlockedBestiary[i].killCounter / (float)max * 100f), 0, 100);

        return 0;
    }

    public static bool HasItem(ItemID itemID)
    {
        return Instance.HubDataVariable.Value.unlockedItems.Contains(itemID);
    }

    public static int GetItemInInventoryAmount(ItemID itemId)
    {
        // Items are stored as a list that can repeat, so the amount is the number of matching
        // entries.
        var counter = 0;

        for (var i = 0; i < Instance.HubDataVariable.Value.unlockedItems.Count; i++)
            if (Instance.HubDataVariable.Value.unlockedItems[i] == itemId)
                counter++;

        return counter;
    }

    public static bool HasItemActive(ItemID itemID)
    {
        // Compares against the four selected slots: special, armor, attack and boost. None never
        // counts as active, even when a slot holds it.
        if (itemID == ItemID.None)
            return false;

        if (Instance.HubDataVariable.Value.selectedSpecialID == itemID) return true;

        if (Instance.HubDataVariable.Value.selectedArmorID == itemID) return true;

        if (Instance.HubDataVariable.Value.selectedAttackID == itemID) return true;

        if (Instance.HubDataVariable.Value.selectedBoostID == itemID) return true;

        return false;
    }

    public static bool HasFoundVHS(VHS_Type vhsType)
    {
        return Instance.HubDataVariable.Value.foundVHS.Contains(vhsType);
    }

    public static int GetPlayerLevel()
    {
        return Instance.HubDataVariable.Value.GetPlayerLevel();
    }

    private static bool HasBestiaryTag(DinoTag dinoTag)
    {
        for (var i = 0; i < Instance.HubDataVariable.Value.unlockedBestiary.Count; i++)
            if (Instance.HubDataVariable.Value.unlockedBestiary[i].dinoTage == dinoTag)
                return true;

        return false;
    }

    public static void AddKey(string key, HUBPrefType prefType)
    {
        // Room, PDA and weapon keys are appended without a duplicate check, so adding a key twice
        // stores it twice.
        switch (prefType)
        {
            case HUBPrefType.Room:
                Instance.HubDataVariable.Value.unlockedRooms.Add(key);
                break;
            case HUBPrefType.Bestiary:

                // A parsed bestiary key goes to AddBestiaryTag, which adds one to that tag's kill
                // counter; a key that does not parse is ignored.
                if (System.Enum.TryParse(key, out DinoTag tag))
                {
                    AddBestiaryTag(tag);
                    return;
                }

                break;
            case HUBPrefType.PDA:
                Instance.HubDataVariable.Value.unlockedPDAs.Add(key);
                break;
            case HUBPrefType.Weapons:
                Instance.HubDataVariable.Value.unlockedWeapons.Add(key);
                break;
        }
    }

    public static void RemoveKey(string key, HUBPrefType prefType)
    {
        // Bestiary has no case here, so bestiary entries cannot be removed this way. List.Remove
        // drops only the first match.
        switch (prefType)
        {
            case HUBPrefType.Room:
                Instance.HubDataVariable.Value.unlockedRooms.Remove(key);
                break;
            case HUBPrefType.PDA:
                Instance.HubDataVariable.Value.unlockedPDAs.Remove(key);
                break;
            case HUBPrefType.Weapons:
                Instance.HubDataVariable.Value.unlockedWeapons.Remove(key);
                break;
        }
    }

    /// <summary>
    /// The first time a tag is added, its entry starts at killCounter 1. Later calls add one to
    /// that entry, so the counter equals the number of calls for that tag.
    /// </summary>
    public static void AddBestiaryTag(DinoTag dinoTag)
    {
        for (var i = 0; i < Instance.HubDataVariable.Value.unlockedBestiary.Count; i++)
            if (Instance.HubDataVariable.Value.unlockedBestiary[i].dinoTage == dinoTag)
            {
                Instance.HubDataVariable.Value.unlockedBestiary[i].killCounter++;

                return;
            }

        Instance.HubDataVariable.Value.unlockedBestiary.Add(new BestiaryInfo
        {
            dinoTage = dinoTag,
            killCounter = 1
        });
    }

    public static void AddItem(ItemID itemID)
    {
        Instance.HubDataVariable.Value.unlockedItems.Add(itemID);
    }

    public static void AddVHSFound(VHS_Type vhsType)
    {
        Instance.HubDataVariable.Value.foundVHS.Add(vhsType);
    }

    public static void RemoveItem(ItemID itemID)
    {
        // Removes one matching entry, so an item held twice keeps one copy.
        if (Instance.HubDataVariable.Value.unlockedItems.Contains(itemID))
            Instance.HubDataVariable.Value.unlockedItems.Remove(itemID);
    }
}
