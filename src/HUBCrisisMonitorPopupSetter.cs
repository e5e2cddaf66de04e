/*
 * Lists what the next crisis level demands, shows progress toward each demand, and pays those
 * demands to raise the level. Start renders the list and publishes a line with the level name and
 * difficulty. RenderItems updates the level text, destroys the old rows and calls SetRequirements,
 * which builds one row per demand from the shared hub data and then chooses which buttons and
 * labels are visible. Upgrade deducts the items and points named by the same requirement set,
 * increments the crisis level and renders again. Update publishes the level timer as text every
 * frame.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HUBCrisisMonitorPopupSetter : MonoBehaviour
{
    /// <summary>
    /// Shared data assets. The hub data holds the crisis level, the collected points and the
    /// bestiary kill counters read below. The requirements database returns the demands for the
    /// level after a given one.
    /// </summary>
    [SerializeField] private UpgradeItemDatabase itemsDatabase = default;
    [SerializeField] private HUBDataVariable _hubDataVariable = default;
    [SerializeField] private CrisisLevelRequirementsDatabase _crisisLevelRequirementsDatabase = default;
    [SerializeField] private DifficultyLevelVariable _difficultyLevelVariable = default;
    [SerializeField] private IntVariable _LevelTimer = default;
    [SerializeField] private LevelInfoVariable _LevelInfo = default;

    /// <summary>
    /// Row prefab, cloned once per requirement under contentRectTransform. Clear destroys these
    /// children before each rebuild.
    /// </summary>
    [SerializeField] private CrisisRequirementUI requirementUI_prefab = default;
    [SerializeField] private RectTransform contentRectTransform = default;
    /// <summary>
    /// SetRequirements switches these objects on and off to show the next level's state:
    /// unavailable, fully upgraded, demands met, or demands not met.
    /// </summary>
    [SerializeField] private GameObject increaseButton = default;
    [SerializeField] private GameObject cantIcreaseButton = default;
    [SerializeField] private GameObject requirementElementBackground = default;
    [SerializeField] private GameObject decisionLabelElement = default;
    [SerializeField] private GameObject decisionNotPossibleLabelElement = default;
    [SerializeField] private GameObject cantUpgradeLabelElement = default;
    [SerializeField] private GameObject fullyUpgradeLabelElement = default;
    [SerializeField] private VerticalLayoutGroup verticalLayoutGroup = default;

    [SerializeField] private bool _debug = default;
    [SerializeField] private Text crisisLevelText = default;
    /// <summary>
    /// One event receives the formatted timer text every frame. The other receives the level-info
    /// line once, at start.
    /// </summary>
    [SerializeField] private StringUnityEvent onLevelTimerSet = default;
    [SerializeField] private StringUnityEvent onLevelNameSet = default;

    private void Start()
    {
        // Renders first, then builds the info line only when a level asset is set. The
        // difficulty's enum name, upper-cased, serves as its translation key. For example,
        // translations "Forest" and "Hard" give "FOREST  |  HARD", with two spaces on each side of
        // the bar.
        RenderItems();
        if(_LevelInfo.Value != null)
        {
            string levelInfo = LocalizationManager.GetTranslation(_LevelInfo.Value.levelNameKey)?.ToUpper() + "  |  " 
                + LocalizationManager.GetTranslation(_difficultyLevelVariable.Value.ToString()?.ToUpper())?.ToUpper();
            onLevelNameSet?.Invoke(levelInfo);
        }
        
    }

    /// <summary>
    /// Render items demand
    /// </summary>
    private void RenderItems()
    {
        // Clear must run before SetRequirements, or rows from the previous level would stay beside
        // the new ones. Unity's Destroy takes effect at the end of the frame, so within this frame
        // the old and new rows briefly coexist.
        crisisLevelText.text = _hubDataVariable.Value.crisisLevel.ToString();
        Clear();
        SetRequirements();
    }

    private void SetRequirements()
    {
        // Demands of the level after the current one. A null result skips every branch below, so
        // the rows are cleared but the buttons and labels keep their previous state.
        var requirements = _crisisLevelRequirementsDatabase.GetNextLevelRequirements(_hubDataVariable.Value.crisisLevel);

        if (requirements != null)
        {
            // Next level unavailable: hide the list, both buttons and both decision labels, and
            // show only the can't-upgrade label.
            if (!requirements.isAvailable)
            {
                requirementElementBackground.SetActive(false);
                cantIcreaseButton.SetActive(false);
                increaseButton.SetActive(false);
                decisionLabelElement.SetActive(false);
                decisionNotPossibleLabelElement.SetActive(false);
                fullyUpgradeLabelElement.SetActive(false);
                cantUpgradeLabelElement.SetActive(true);
                return;
            }

            // An empty list is treated as fully upgraded and handled by the else branch at the
            // end.
            if (requirements.requirements.Count > 0)
            {
                requirementElementBackground.SetActive(true);
                // Denser spacing for longer lists: four or more rows get 20, and one to three rows
                // get 40.
                if (requirements.requirements.Count > 3)
                {
                    verticalLayoutGroup.spacing = 20f;
                }
                else
                {
                    verticalLayoutGroup.spacing = 40f;
                }

                // i orders the rows for their staggered display. count tallies the rows whose
                // demand is met, and after the loop it decides which button shows.
                int i = 0;
                int count = 0;
                foreach (var requirement in requirements.requirements)
                {
                    var requirementUI = Instantiate(requirementUI_prefab, contentRectTransform.gameObject.transform).GetComponent<CrisisRequirementUI>();

                    switch (requirement.requirementType)
                    {
                        case CrisisSingleRequirement.RequirementType.Item:

                            // Item progress is clamped to the range 0 to value, so holding 7 of a
                            // demand for 5 is passed as 5 of 5 and counts as met.
                            var counter = HUBController.GetItemInInventoryAmount(requirement.itemID);
                            counter = Mathf.Clamp(counter, 0, requirement.value);

                            // The row label falls back to the requirement type plus the item id
                            // whenever the item info, its localized name or the translation is
                            // missing. Otherwise the translation is used as a format string whose
                            // {0} receives the item name.
                            var itemInfo = itemsDatabase.GetItemInfo(requirement.itemID);
                            if(itemInfo != null)
                            {
                                var itemName = itemInfo.GetLocalizedItemName();
                                if (!string.IsNullOrEmpty(itemName))
                                {
                                    var requirementText = LocalizationManager.GetTranslation(requirement.LocKey)?.ToUpper();
                                    if (!string.IsNullOrEmpty(requirementText))
                                    {
                                        requirementUI.Set(string.Format(requirementText, itemName), counter, requirement.value);
                                    }
                                    else
                                    {
                                        requirementUI.Set(string.Format("{0} {1}", requirement.requirementType, requirement.itemID), counter, requirement.value);
                                    }
                                }
                                else
                                {
                                    requirementUI.Set(string.Format("{0} {1}", requirement.requirementType, requirement.itemID), counter, requirement.value);
                                }
                            }
                            else
                            {
                                requirementUI.Set(string.Format("{0} {1}", requirement.requirementType, requirement.itemID), counter, requirement.value);
                            }


                            if (counter >= requirement.value)
                            {
                                count++;
                                requirementUI.SetCompletedState(true);
                            }
                            else
                            {
                                requirementUI.SetCompletedState(false);
                            }

                            break;
                        case CrisisSingleRequirement.RequirementType.Score:

                            // The point target scales with difficulty and is truncated to int. For
                            // example, a value of 100 with a multiplier of 1.5 needs 150 points,
                            // and the collected points are clamped to 0 to 150 for display and
                            // comparison.
                            var requiredPoints = (int)(requirement.value * AlgorithmsHolder.GePointsMultiplier(_difficultyLevelVariable.Value));
                            var requiredPointsCounter = Mathf.Clamp(_hubDataVariable.Value.collectedPoints, 0, requiredPoints);
                            var pointText = LocalizationManager.GetTranslation(requirement.LocKey)?.ToUpper();
                            if (!string.IsNullOrEmpty(pointText))
                            {
                                requirementUI.Set(pointText, requiredPointsCounter, requiredPoints);
                            }
                            else
                            {
                                requirementUI.Set(requirement.requirementType.ToString(), requiredPointsCounter, requiredPoints);
                            }


                            if (requiredPointsCounter >= requiredPoints)
                            {
                                count++;
                                requirementUI.SetCompletedState(true);
                            }
                            else
                            {
                                requirementUI.SetCompletedState(false);
                            }
                            break;
                        case CrisisSingleRequirement.RequirementType.KillEnemy:
                            // Kill progress comes from the first bestiary entry whose tag matches.
                            // A None tag or no matching entry leaves progress at 0, so the row
                            // stays incomplete unless the value is 0.
                            var bestiary = 0;
                            if (requirement.dinoTag != EnemyInfo.DinoTag.None)
                            {
                                for (int j = 0; j < _hubDataVariable.Value.unlockedBestiary.Count; j++)
                                {
                                    if (_hubDataVariable.Value.unlockedBestiary[j].dinoTage == requirement.dinoTag)
                                    {
                                        bestiary = _hubDataVariable.Value.unlockedBestiary[j].killCounter;
                                        break;
                                    }
                                }
                            }
                            bestiary = Mathf.Clamp(bestiary, 0, requirement.value);


                            var killText = LocalizationManager.GetTranslation(requirement.LocKey)?.ToUpper();
                            if (!string.IsNullOrEmpty(killText))
                            {
                                requirementUI.Set(killText, bestiary, requirement.value);
                            }
                            else
                            {
                                requirementUI.Set(string.Format("{0} {1}", requirement.requirementType, requirement.dinoTag), bestiary, requirement.value);
                            }
                            if (bestiary >= requirement.value)
                            {
                                count++;
                                requirementUI.SetCompletedState(true);
                            }
                            else
                            {
                                requirementUI.SetCompletedState(false);
                            }
                            break;
                        default:
                            // Unhandled requirement types always show 0 progress and are never
                            // completed. One such row therefore keeps count below the total and
                            // leaves the increase button hidden.
                            var defaultText = LocalizationManager.GetTranslation(requirement.LocKey)?.ToUpper();
                            if (!string.IsNullOrEmpty(defaultText))
                            {
                                requirementUI.Set(defaultText, 0, requirement.value);
                            }
                            else
                            {
                                requirementUI.Set(requirement.requirementType.ToString(), 0, requirement.value);
                            }
                            requirementUI.SetCompletedState(false);
                            break;
                    }

                    // Each row gets a delay 0.15 greater than the row before it. For example, the
                    // first row gets 0, and the fourth row (i = 3) gets 0.45.
                    requirementUI.Show(i * 0.15f);
                    i++;
                }

                cantUpgradeLabelElement.SetActive(false);

                // If every row is met, show the decision label and the increase button. Otherwise
                // show the not-possible label and the can't-increase button.
                if (count == requirements.requirements.Count)
                {
                    decisionLabelElement.SetActive(true);
                    decisionNotPossibleLabelElement.SetActive(false);
                    cantIcreaseButton.SetActive(false);
                    increaseButton.SetActive(true);
                    return;
                }
                else
                {
                    decisionLabelElement.SetActive(false);
                    decisionNotPossibleLabelElement.SetActive(true);
                    cantIcreaseButton.SetActive(true);
                    increaseButton.SetActive(false);
                    return;
                }
            }
            else
            {
                //Fully upgraded
                requirementElementBackground.SetActive(false);
                cantIcreaseButton.SetActive(false);
                increaseButton.SetActive(false);
                decisionLabelElement.SetActive(false);
                decisionNotPossibleLabelElement.SetActive(false);
                cantUpgradeLabelElement.SetActive(false);
                fullyUpgradeLabelElement.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Pays the next level's demands and then advances the level. It reads the requirement set by
    /// the current level, so that read must happen before crisisLevel is incremented, as it does
    /// here. It does not check again that the demands are met, and KillEnemy and unhandled types
    /// cost nothing.
    /// </summary>
    public void Upgrade()
    {
        var requirements = _crisisLevelRequirementsDatabase.GetNextLevelRequirements(_hubDataVariable.Value.crisisLevel);
        foreach (var requirement in requirements.requirements)
        {
            var requirementUI = Instantiate(requirementUI_prefab, contentRectTransform.gameObject.transform).GetComponent<CrisisRequirementUI>();
            switch (requirement.requirementType)
            {
                case CrisisSingleRequirement.RequirementType.Item:
                    // Calls RemoveItem once per unit demanded, so a demand of 3 removes the item
                    // three times.
                    for (int i = 0; i < requirement.value; i++)
                    {
                        HUBController.RemoveItem(requirement.itemID);
                    }
                    Debug.LogError(string.Format("Removed {0} x [{1}] from inventory.", requirement.value, requirement.itemID));
                    break;
                case CrisisSingleRequirement.RequirementType.Score:
                    // Subtracts the same scaled target that the display used and floors the result
                    // at 0. For example, 120 collected minus 150 required leaves 0.
                    var requiredPoints = (int)(requirement.value * AlgorithmsHolder.GePointsMultiplier(_difficultyLevelVariable.Value));
                    _hubDataVariable.Value.collectedPoints = Mathf.Clamp(_hubDataVariable.Value.collectedPoints - requiredPoints, 0, int.MaxValue);
                    Debug.LogError(string.Format("Removed {0} points.", requirement.value));
                    break;
            }
        }

        // Increment after paying, then render again so the rows show the demands of the following
        // level.
        _hubDataVariable.Value.crisisLevel++;
        RenderItems();
    }

    private void Update()
    {
        // Runs every frame, building a new string from the level timer and publishing it even when
        // the value has not changed.
        StringBuilder stringBuilder = new StringBuilder();
        Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, stringBuilder);

        onLevelTimerSet?.Invoke(stringBuilder.ToString());
    }

    private void Clear()
    {
        // Destroy defers removal to the end of the frame, so the children stay in the transform
        // while this loop walks them.
        if (contentRectTransform.transform.childCount > 0)
        {
            foreach (Transform child in contentRectTransform.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
