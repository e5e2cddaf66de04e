/*
 * Drives the in-level inventory popup, a set of tabbed screens (weapons, datapads, bestiary, map,
 * stats, inventory) with one selection button each. Start hides every screen and deselects every
 * button. It then fills the header, the challenge list and the points text, and restores the tab
 * stored in the shared selectedInventoryMenuIndex variable. Last, it gives each button a handler
 * that deselects the others, resets the animated elements, shows only its own screen and writes
 * its mode back to that variable, so the next popup opens on the same tab. The public gear methods
 * only set a static popup flag and an item type for listeners of onGearScreenShow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TalnoDex.Scripts.UI;
using I2.Loc;
using ScriptableObjectArchitecture;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class InventoryPopupSetter : MonoBehaviour
{
    /// <summary>
    /// Mode of the tab now shown, kept equal to selectedInventoryMenuIndex by Start and by every
    /// tab handler.
    /// </summary>
    public InventoryScreenMode currentScreen;

    [Serializable]
    public class InvScreen
    {
        public RectTransform rect;
        public DotweenAnimationManager animator;
    }

    [Serializable]
    public class InvCanvScreen
    {
        public CanvasGroup group;
        public DotweenAnimationManager animator;
    }

    /// <summary>
    /// The values double as the ints stored in selectedInventoryMenuIndex; None (-1) marks that no
    /// tab has been chosen yet, and Start turns it into Inventory.
    /// </summary>
    public enum InventoryScreenMode
    {
        None = -1,
        Weapons = 0,
        Datapads = 1,
        Bestiary = 2,
        Map = 3,
        Stats = 4,
        Inventory = 5
    }

    [SerializeField] private IntVariable TotalPoints;

    [SerializeField] private LevelInfoVariable CurrentLevel;

    [SerializeField] private HUBDataVariable _hubDataVariable;

    [SerializeField] private DifficultyLevelVariable difficultyLevelVariable;

    [SerializeField] private UpgradeItemDatabase upgradeItemDatabase;

    /// <summary>
    /// Holds the last chosen tab as the int of an InventoryScreenMode; Start reads it to pick the
    /// opening tab and each tab handler overwrites it.
    /// </summary>
    [SerializeField] private IntVariable selectedInventoryMenuIndex;

    [SerializeField] private GameObjectVariable playerTarget;

    [SerializeField] private ItemTypeVariable _itemTypeVariable;

    [SerializeField] private RectTransform compassRectTransform;

    [Header("Buttons")] [SerializeField] private SelectItem weaponsButton;

    [SerializeField] private SelectItem mapButton;
    /// <summary>
    /// Shown in place of mapButton when the level has no map prefab; no click handler is attached
    /// to it here.
    /// </summary>
    [SerializeField] private SelectItem mapLockedButton;
    [SerializeField] private SelectItem datapadsButton;
    [SerializeField] private SelectItem bestiaryButton;
    [SerializeField] private SelectItem statsButton;
    [SerializeField] private SelectItem inventoryButton;
    
    

    [SerializeField] private Text pointsText;
    [SerializeField] private TextMeshProUGUI expeditionTimerText;

    [Header("Screens")] [SerializeField] private GameObject weaponSlotPanel;

    [SerializeField] private GameObject weaponScreen;
    [SerializeField] private GameObject mapScreen;
    [SerializeField] private GameObject datapadsScreen;
    [SerializeField] private GameObject bestiaryScreen;
    [SerializeField] private GameObject statsScreen;
    [SerializeField] private GameObject inventoryScreen;

    [SerializeField] private GameObject upgradeInfoParent;

    /// <summary>
    /// Level read by SetChallenges; Start uses the separate CurrentLevel for the compass, the map
    /// button and the header.
    /// </summary>
    [SerializeField] private LevelInfoVariable selectedLevelInfoVariable;

    [SerializeField] private ExpeditionChallengeCollection challengeCollections;

    [SerializeField] private ExpecitionChallenge_RewardUI expedition_rewardUI;
    [SerializeField] private ExpeditionChallengeUI expeditionUI;

    [SerializeField] private TierTypeVariable _TierTypeVariable;

    [SerializeField] private IntVariable _ExpeditionTimer;

    [SerializeField] private RectTransform challengesContentRectTransform;

    [SerializeField] private GameObject noChallengeData, challengesHeaderPivot, expeditionHeaderPivot;

    /// <summary>
    /// Animated elements that ResetScale returns to a collapsed or transparent start state on every
    /// tab change.
    /// </summary>
    [SerializeField] private List<InvScreen> allRectList;
    [SerializeField] private List<InvCanvScreen> allCanvasGroupList;

    [SerializeField] private UnityEvent onWeaponScreenShow;

    [SerializeField] private UnityEvent onMapScreenShow;

    [SerializeField] private UnityEvent onDatapadsScreenShow;

    [SerializeField] private UnityEvent onBestiarycreenShow;

    [SerializeField] private UnityEvent onStatsScreenShow;

    [SerializeField] private UnityEvent onInventoryScreenShow;

    /// <summary>
    /// Raised by ShowGearMenu only after _itemTypeVariable has been set, so listeners can read the
    /// chosen item type.
    /// </summary>
    [SerializeField] private UnityEvent onGearScreenShow;

    /// <summary>
    /// Runs once per popup; every screen and button is cleared before the stored tab is chosen, so
    /// the switch below only has to turn one screen and one button on.
    /// </summary>
    private void Start()
    {
        if (playerTarget.Value != null)
        {
            // Rotates the compass about Z by the negative player yaw plus the level's shift; e.g.
            // a yaw of 90 and a shift of 30 give -60 degrees. Skipped when no player target is
            // set.
            compassRectTransform.rotation =
                Quaternion.Euler(0, 0,
                    -playerTarget.Value.gameObject.transform.rotation.eulerAngles.y +
                    CurrentLevel.Value.compasDirectionShift);
        }

        // Stops any running tween coroutines and collapses animated elements before the first
        // screen is shown.
        ResetScale();
        // Adds the challenge rows and reward row for the selected level once, as part of opening
        // the popup.
        SetChallenges();

        SetGameObjectState(datapadsScreen, false);
        SetGameObjectState(bestiaryScreen, false);
        SetGameObjectState(weaponScreen, false);
        SetGameObjectState(mapScreen, false);
        SetGameObjectState(statsScreen, false);
        SetGameObjectState(inventoryScreen, false);

        SetGameObjectState(upgradeInfoParent, false);

        weaponsButton.OnDeselect();
        datapadsButton.OnDeselect();
        mapButton.OnDeselect();
        bestiaryButton.OnDeselect();
        statsButton.OnDeselect();
        inventoryButton?.OnDeselect();

        if (pointsText != null)
        {
            // Values under 1000 are zero-padded to four digits, e.g. 42 shows as +0042, while 1234
            // shows as +1234 unchanged.
            if (TotalPoints.Value < 1000)
            {
                pointsText.text = "+" + TotalPoints.Value.ToString("0000");
            }
            else
            {
                pointsText.text = "+" + TotalPoints.Value.ToString();
            }
        }

        //If the level doesn't have a custom mao, disable the map screen button
        if (CurrentLevel.Value.levelMapPrefab == null)
        {
            SetGameObjectState(mapButton.gameObject, false);
            SetGameObjectState(mapLockedButton.gameObject, true);
        }
        else
        {
            SetGameObjectState(mapLockedButton.gameObject, false);
        }


        //Set pivots active or inactive depending on what type of level we're in
        if (CurrentLevel.Value.levelType == LevelType.Expedition)
        {
            // The expedition timer text is written once here from _ExpeditionTimer and is not
            // refreshed later by this class.
            expeditionHeaderPivot.SetActive(true);
            challengesHeaderPivot.SetActive(false);
            StringBuilder timerString = new StringBuilder();
            Timer.AppendFormattedTimeToStringBuilderMinutes(_ExpeditionTimer.Value, timerString);
            expeditionTimerText.text = timerString.ToString();
        }
        else
        {
            expeditionHeaderPivot.SetActive(false);
            challengesHeaderPivot.SetActive(true);
        }

        //Get current selected invenotry menu index and show the last menu the player was on
        if (selectedInventoryMenuIndex.Value == (int)InventoryScreenMode.None)
        {
            // A first opening, marked by None, defaults to the Inventory tab and stores that
            // choice.
            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Inventory;
            currentScreen = InventoryScreenMode.Inventory;
        }
        else
        {
            // An index that is not a defined mode, or Map on a level without a map, falls back to
            // Map when the level has a map, and to Datapads otherwise.
            if (Enum.IsDefined(typeof(InventoryScreenMode), selectedInventoryMenuIndex.Value) &&
                !(selectedInventoryMenuIndex.Value == (int)InventoryScreenMode.Map &&
                  CurrentLevel.Value.levelMapPrefab == null))
            {
                // Example: a stored 2 restores Bestiary, while a stored 7 is not a defined mode
                // and goes to one of the branches below.
                currentScreen = (InventoryScreenMode)selectedInventoryMenuIndex.Value;
            }
            else if (CurrentLevel.Value.levelMapPrefab != null)
            {
                selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Map;
                currentScreen = InventoryScreenMode.Map;
            }
            else
            {
                selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Datapads;
                currentScreen = InventoryScreenMode.Datapads;
            }
        }

        // None can never reach this switch, because every branch above assigns a defined mode
        // other than None.
        switch (currentScreen)
        {
            case InventoryScreenMode.Bestiary:
                SetGameObjectState(bestiaryScreen, true);
                bestiaryButton.OnSelect();

                onBestiarycreenShow?.Invoke();
                break;

            case InventoryScreenMode.Datapads:
                SetGameObjectState(datapadsScreen, true);
                datapadsButton.OnSelect();

                onDatapadsScreenShow?.Invoke();
                break;

            case InventoryScreenMode.Weapons:
                SetGameObjectState(weaponScreen, true);
                weaponsButton.OnSelect();

                onWeaponScreenShow?.Invoke();
                break;

            case InventoryScreenMode.Map:
                SetGameObjectState(mapScreen, true);
                mapButton.OnSelect();

                onMapScreenShow?.Invoke();
                break;

            case InventoryScreenMode.Stats:
                SetGameObjectState(statsScreen, true);
                statsButton.OnSelect();

                // The upgrade hint appears when the HUB's collected points plus TotalPoints reach
                // the cost of the next player level; e.g. 500 collected plus 300 against a cost of
                // 700 gives 800, so it is shown.
                int nextLevelPowerCost =
                    AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value,
                        _hubDataVariable.Value.GetPlayerLevel());
                if (_hubDataVariable.Value.collectedPoints + TotalPoints >= nextLevelPowerCost)
                {
                    SetGameObjectState(upgradeInfoParent, true);
                }
                else
                {
                    SetGameObjectState(upgradeInfoParent, false);
                }

                onStatsScreenShow?.Invoke();
                break;

            case InventoryScreenMode.Inventory:
                SetGameObjectState(inventoryScreen, true);
                inventoryButton?.OnSelect();

                onInventoryScreenShow?.Invoke();
                break;
        }

        // Every tab handler follows the same order: mark only its own button selected, reset
        // animations, show only its screen, settle the upgrade hint, store its mode so the next
        // Start reopens this tab, then raise its show event.
        weaponsButton.Set(() =>
        {
            weaponsButton.OnSelect();
            mapButton.OnDeselect();
            datapadsButton.OnDeselect();
            bestiaryButton.OnDeselect();
            statsButton.OnDeselect();
            inventoryButton?.OnDeselect();

            ResetScale();

            SetGameObjectState(datapadsScreen, false);
            SetGameObjectState(mapScreen, false);
            SetGameObjectState(bestiaryScreen, false);
            SetGameObjectState(weaponScreen, true);
            SetGameObjectState(statsScreen, false);
            SetGameObjectState(inventoryScreen, false);

            // Every tab except Stats hides the upgrade hint, since only the Stats screen shows it.
            SetGameObjectState(upgradeInfoParent, false);

            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Weapons;
            currentScreen = InventoryScreenMode.Weapons;

            onWeaponScreenShow?.Invoke();
        });

        datapadsButton.Set(() =>
        {
            weaponsButton.OnDeselect();
            mapButton.OnDeselect();
            datapadsButton.OnSelect();
            bestiaryButton.OnDeselect();
            statsButton.OnDeselect();
            inventoryButton?.OnDeselect();

            ResetScale();

            SetGameObjectState(datapadsScreen, true);
            SetGameObjectState(mapScreen, false);
            SetGameObjectState(bestiaryScreen, false);
            SetGameObjectState(weaponScreen, false);
            SetGameObjectState(statsScreen, false);
            SetGameObjectState(inventoryScreen, false);

            SetGameObjectState(upgradeInfoParent, false);

            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Datapads;
            currentScreen = InventoryScreenMode.Datapads;

            onDatapadsScreenShow?.Invoke();
        });

        bestiaryButton.Set(() =>
        {
            weaponsButton.OnDeselect();
            mapButton.OnDeselect();
            datapadsButton.OnDeselect();
            bestiaryButton.OnSelect();
            statsButton.OnDeselect();
            inventoryButton?.OnDeselect();

            ResetScale();

            SetGameObjectState(datapadsScreen, false);
            SetGameObjectState(mapScreen, false);
            SetGameObjectState(bestiaryScreen, true);
            SetGameObjectState(weaponScreen, false);
            SetGameObjectState(statsScreen, false);
            SetGameObjectState(inventoryScreen, false);

            SetGameObjectState(upgradeInfoParent, false);

            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Bestiary;
            currentScreen = InventoryScreenMode.Bestiary;
            onBestiarycreenShow?.Invoke();
        });

        mapButton.Set(() =>
        {
            weaponsButton.OnDeselect();
            mapButton.OnSelect();
            datapadsButton.OnDeselect();
            bestiaryButton.OnDeselect();
            statsButton.OnDeselect();
            inventoryButton?.OnDeselect();

            ResetScale();

            SetGameObjectState(datapadsScreen, false);
            SetGameObjectState(mapScreen, true);
            SetGameObjectState(bestiaryScreen, false);
            SetGameObjectState(weaponScreen, false);
            SetGameObjectState(statsScreen, false);
            SetGameObjectState(inventoryScreen, false);

            SetGameObjectState(upgradeInfoParent, false);

            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Map;
            currentScreen = InventoryScreenMode.Map;
            onMapScreenShow?.Invoke();
        });

        statsButton.Set(() =>
        {
            weaponsButton.OnDeselect();
            mapButton.OnDeselect();
            datapadsButton.OnDeselect();
            bestiaryButton.OnDeselect();
            statsButton.OnSelect();
            inventoryButton?.OnDeselect();

            ResetScale();

            SetGameObjectState(datapadsScreen, false);
            SetGameObjectState(mapScreen, false);
            SetGameObjectState(bestiaryScreen, false);
            SetGameObjectState(weaponScreen, false);
            SetGameObjectState(statsScreen, true);
            SetGameObjectState(inventoryScreen, false);

            // Unlike the other handlers, Stats recomputes the upgrade hint with the same rule as
            // the initial switch instead of hiding it.
            int nextLevelPowerCost =
                AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, _hubDataVariable.Value.GetPlayerLevel());
            if (_hubDataVariable.Value.collectedPoints + TotalPoints >= nextLevelPowerCost)
            {
                SetGameObjectState(upgradeInfoParent, true);
            }
            else
            {
                SetGameObjectState(upgradeInfoParent, false);
            }

            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Stats;
            currentScreen = InventoryScreenMode.Stats;

            onStatsScreenShow?.Invoke();
        });

        // The Inventory tab is optional: with no inventoryButton assigned, no handler is attached,
        // and the other handlers skip it through their null-conditional calls.
        inventoryButton?.Set(() =>
        {
            weaponsButton.OnDeselect();
            mapButton.OnDeselect();
            datapadsButton.OnDeselect();
            bestiaryButton.OnDeselect();
            statsButton.OnDeselect();
            // Non-null here, because this handler is only attached when inventoryButton exists.
            inventoryButton.OnSelect();
            ResetScale();

            SetGameObjectState(datapadsScreen, false);
            SetGameObjectState(mapScreen, false);
            SetGameObjectState(bestiaryScreen, false);
            SetGameObjectState(weaponScreen, false);
            SetGameObjectState(statsScreen, false);
            SetGameObjectState(inventoryScreen, true);


            SetGameObjectState(upgradeInfoParent, false);

            selectedInventoryMenuIndex.Value = (int)InventoryScreenMode.Inventory;
            currentScreen = InventoryScreenMode.Inventory;

            onInventoryScreenShow?.Invoke();
        });
    }

    /// <summary>
    /// Public entry points that each open the gear menu for one fixed item type by passing it to
    /// ShowGearMenu.
    /// </summary>
    public void ShowAttack_GearMenu()
    {
        ShowGearMenu(ItemType.Attack);
    }

    public void ShowBoost_GearMenu()
    {
        ShowGearMenu(ItemType.Boost);
    }

    public void ShowArmor_GearMenu()
    {
        ShowGearMenu(ItemType.Armor);
    }

    public void ShowWeapon_GearMenu()
    {
        ShowGearMenu(ItemType.Weapon);
    }

    private void ShowGearMenu(ItemType upgradeType)
    {
        // Raises the static popup flag and stores the type before invoking onGearScreenShow, so
        // listeners see both already set.
        SafehousePopups.IsSafehousePopupVisible = true;
        _itemTypeVariable.Value = upgradeType;

        onGearScreenShow?.Invoke();
    }

    /// <summary>
    /// Only clears the static flag; it neither resets _itemTypeVariable nor hides any screen.
    /// </summary>
    public void HideGearMenu()
    {
        SafehousePopups.IsSafehousePopupVisible = false;
    }

    /// <summary>
    /// Stops the coroutines of each animator before overwriting scale or alpha, so a running tween
    /// cannot write over the reset; rects get scale (1,0,0) and canvas groups get alpha 0.
    /// </summary>
    private void ResetScale()
    {
        for (int i = 0; i < allRectList.Count; i++)
        {
            allRectList[i].animator.StopAllCoroutines();
            allRectList[i].rect.localScale = new Vector3(1, 0, 0);
        }

        for (int i = 0; i < allCanvasGroupList.Count; i++)
        {
            allCanvasGroupList[i].animator.StopAllCoroutines();
            allCanvasGroupList[i].group.alpha = 0;
        }
    }

    /// <summary>
    /// Skips null objects, so optional screens may stay unassigned, and calls SetActive only when
    /// the object's own active state differs from the requested one.
    /// </summary>
    private void SetGameObjectState(GameObject gObject, bool state)
    {
        if (gObject != null && gObject.activeSelf != state)
        {
            gObject.SetActive(state);
        }
    }

    /// <summary>
    /// Builds the challenge list for selectedLevelInfoVariable. A missing or HUB level, or an empty
    /// collection, adds nothing. Otherwise it adds one row per entry that is an
    /// ExpeditionChallengeInfoHolder and then a single reward row.
    /// </summary>
    public void SetChallenges()
    {
        var chalengesActive = false;
        if (selectedLevelInfoVariable.Value != null)
        {
            if (selectedLevelInfoVariable.Value.levelType != LevelType.HUB)
            {
                if (challengeCollections.List.Count > 0)
                {
                    int rewardPoints = 0;
                    for (int i = 0; i < challengeCollections.List.Count; i++)
                    {
                        // Entries of any other type are skipped and add neither a row nor points.
                        var info = challengeCollections.List[i] as ExpeditionChallengeInfoHolder;
                        if (info != null)
                        {
                            var challenge = Instantiate(expeditionUI, challengesContentRectTransform.gameObject.transform).GetComponent<ExpeditionChallengeUI>();
                            // A null description from GetDesc is passed on as an empty string.
                            challenge.Set(info._Info.GetDesc(info._Progress) ?? "");
                        
                            // A challenge counts as completed once its progress reaches its
                            // amount, e.g. 5 of 5 or more.
                            if (info._Progress >= info._Info._Amount)
                            {
                                challenge.SetCompleted();
                            }

                            chalengesActive = true;
                            // Reward points are summed over all shown challenges, e.g. 50 and 100
                            // give 150; the sum is used only when no item reward exists for the
                            // tier.
                            rewardPoints += info._Info._RewardPoints;
                        }
                    }

                    // The reward row is added whenever the collection is non-empty, even when no
                    // entry produced a challenge row.
                    var rewardUI = Instantiate(expedition_rewardUI, challengesContentRectTransform.gameObject.transform).GetComponent<ExpecitionChallenge_RewardUI>();
                    // Non-expedition levels always look up the Default tier reward, while
                    // expeditions use the current tier from _TierTypeVariable.
                    if (selectedLevelInfoVariable.Value.levelType != LevelType.Expedition)
                    {
                        var reward = selectedLevelInfoVariable.Value.challengeLevelInfo.GetRewardForTier(TierType.Default);
                        if (reward != null)
                        {
                            rewardUI.SetItemInfoReward(reward);
                        }
                        else
                        {
                            rewardUI.SetPointsReward(rewardPoints);
                        }
                    }
                    else
                    {
                        var reward = selectedLevelInfoVariable.Value.challengeLevelInfo.GetRewardForTier(_TierTypeVariable.Value);
                        if (reward != null)
                        {
                            rewardUI.SetItemInfoReward(reward);
                        }
                        else
                        {
                            rewardUI.SetPointsReward(rewardPoints);
                        }
                    }
                }
            }
        }

        // The no-data placeholder shows unless at least one challenge row was created; a missing
        // or HUB level always shows it.
        noChallengeData.SetActive(!chalengesActive);
    }
}
