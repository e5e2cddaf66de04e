/*
 * Drives the hub's character upgrade popup: it shows the player's points, level, five stat levels
 * and four stat previews, and lets one stat be chosen and then bought. Start resets the selection
 * and calls RenderItems, which fills every text and rebinds the five SelectItem handlers. A
 * handler records the chosen stat and its cost in cachedUpgradeType and cachedCost. Upgrade later
 * reads those two fields to charge points, raise the matching level, re-render and send an
 * analytics event. Separately, Update pushes the formatted level timer to an event every frame,
 * and Start pushes the localized level name with its difficulty.
 */
using I2.Loc;
using System;
using System.Text;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HUBUpgradeCharacterPopupSetter : MonoBehaviour
{
    /// <summary>
    /// Shared progression record that is both displayed and changed here; RenderItems and Upgrade
    /// dereference its Value directly, so it must hold data before Start runs.
    /// </summary>
    [SerializeField]
    private HUBDataVariable hubDataVariable;
    /// <summary>
    /// Used both as an input to the level cost formula and, through its text form, as the
    /// translation key for the difficulty label.
    /// </summary>
    [SerializeField]
    private DifficultyLevelVariable difficultyLevelVariable;

    /// <summary>
    /// Read every frame by Update and formatted as minutes.
    /// </summary>
    [SerializeField]
    private IntVariable _LevelTimer;
    /// <summary>
    /// Optional; when its Value is null, Start raises no level name event.
    /// </summary>
    [SerializeField]
    private LevelInfoVariable _LevelInfo;

    #region OLD

    [SerializeField]
    private Text pointsText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private SelectItem vitalityButton;
    [SerializeField]
    private SelectItem healingButton;
    [SerializeField]
    private SelectItem enduranceButton;
    [SerializeField]
    private SelectItem paleontologyButton;
    [SerializeField]
    private SelectItem luckButton;

    [SerializeField]
    private StatInfo vitalityInfo;
    [SerializeField]
    private StatInfo enduranceInfo;
    [SerializeField]
    private StatInfo healingInfo;
    [SerializeField]
    private StatInfo paleontologyInfo;

    [SerializeField]
    private TextMeshProUGUI vitalityLevelText;
    [SerializeField]
    private TextMeshProUGUI healingLevelText;
    [SerializeField]
    private TextMeshProUGUI enduranceLevelText;
    [SerializeField]
    private TextMeshProUGUI paleontologyLevelText;
    [SerializeField]
    private TextMeshProUGUI luckLevelText;

    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private GameObject noPointsInfo;
    [SerializeField]
    private Text buyCostText;
    [SerializeField]
    private Text buyAvailableCostText;

    [SerializeField]
    private Text hederText;

    /// <summary>
    /// Raised last in every stat button handler, after the buttons, cost texts and previews have
    /// been updated.
    /// </summary>
    [SerializeField]
    private UnityEvent OnItemSelected;
    #endregion

    #region NEW

    /// <summary>
    /// Receives a freshly formatted timer string on every Update.
    /// </summary>
    [SerializeField]
    private StringUnityEvent onLevelTimerSet;

    /// <summary>
    /// Receives the combined level and difficulty label once, from Start.
    /// </summary>
    [SerializeField]
    private StringUnityEvent onLevelNameSet;
    #endregion

    #region OLD

    /// <summary>
    /// Stat that the next Upgrade call will raise; None until a button handler runs, and no shown
    /// code sets it back to None after Start.
    /// </summary>
    private UpgradeType cachedUpgradeType;
    /// <summary>
    /// Price charged by Upgrade; it stays at its default 0 until a stat is chosen, and is
    /// recomputed on each selection and on each render while a stat is selected.
    /// </summary>
    private int cachedCost;

    /// <summary>
    /// Puts the popup in its "nothing selected" state before the first render, so that no buy
    /// prompt or stat preview is left over from earlier use.
    /// </summary>
    private void Start()
    {
        cachedUpgradeType = UpgradeType.None;
        buyButton.SetActive(false);
        noPointsInfo.SetActive(false);
        vitalityButton.OnDeselect();
        healingButton.OnDeselect();
        enduranceButton.OnDeselect();
        paleontologyButton.OnDeselect();
        luckButton.OnDeselect();
        vitalityInfo.ShowOldValue();
        healingInfo.ShowOldValue();
        enduranceInfo.ShowOldValue();
        paleontologyInfo.ShowOldValue();

        // Must follow the reset: RenderItems only computes a cost and toggles the buy prompt when
        // a stat is selected, and here none is.
        RenderItems();

        if (_LevelInfo.Value != null)
        {
            // Both parts are uppercased and joined with a double-spaced bar; the difficulty
            // value's text, uppercased, is the translation key. A null translation adds nothing,
            // because string concatenation treats null as empty.
            string levelNameWithDifficulty = LocalizationManager.GetTranslation(_LevelInfo.Value.levelNameKey, true, 0, true, false, null, null)?.ToUpper() + "  |  " + LocalizationManager.GetTranslation(difficultyLevelVariable.Value.ToString().ToUpper(), true, 0, true, false, null, null)?.ToUpper();

            onLevelNameSet?.Invoke(levelNameWithDifficulty);
        }
    }

    /// <summary>
    /// Rewrites every text from the current hub data and then rebinds the button handlers. Upgrade
    /// calls it again so that new levels, points and cost show at once.
    /// </summary>
    private void RenderItems()
    {
        // Shown one-based: a GetPlayerLevel of 4 displays as "5".
        levelText.text = (hubDataVariable.Value.GetPlayerLevel() + 1).ToString();
        
        // The text is refreshed whenever hub data is present, so a total of zero is shown as well.
        if (hubDataVariable.Value?.collectedPoints >= 0)
        {
            // Values below 1000 are padded to four digits, so 42 shows as "0042", while 1500 shows
            // as "1500".
            pointsText.text = hubDataVariable.Value?.collectedPoints < 1000 ? hubDataVariable.Value?.collectedPoints.ToString("0000") : hubDataVariable.Value?.collectedPoints.ToString();
        }
        
        // Each stat level is shown offset by 10, so a stored level of 3 displays as "13".
        vitalityLevelText.text = (10 + hubDataVariable.Value.vitalityLevel).ToString();
        healingLevelText.text = (10 + hubDataVariable.Value.healingLevel).ToString();
        enduranceLevelText.text = (10 + hubDataVariable.Value.enduranceLevel).ToString();
        paleontologyLevelText.text = (10 + hubDataVariable.Value.paleontologyLevel).ToString();
        luckLevelText.text = (10 + hubDataVariable.Value.luckLevel).ToString();

        // Runs only after a stat button has been pressed, so the price and the buy prompt stay
        // current after a purchase changes points and level.
        if (cachedUpgradeType != UpgradeType.None)
        {
            // The cost depends only on difficulty and overall player level, not on which stat is
            // chosen, so at any moment every stat has the same price.
            cachedCost = AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, hubDataVariable.Value.GetPlayerLevel());
            buyCostText.text = cachedCost < 1000 ? cachedCost.ToString("0000") : cachedCost.ToString();
            buyAvailableCostText.text = buyCostText.text;
            // Here exactly one of the buy button and the no-points notice is shown; a player with
            // exactly the cost can still buy.
            if (hubDataVariable.Value.collectedPoints >= cachedCost)
            {
                buyButton.SetActive(true);
                noPointsInfo.SetActive(false);
            }
            else
            {
                buyButton.SetActive(false);
                noPointsInfo.SetActive(true);
            }
        }

        // Each preview gets a label, the value at the current level and the value at level + 1, so
        // that ShowNewValue can display what a purchase would give.
        vitalityInfo.Set(
            LocalizationManager.GetTranslation("MAX_HEALTH", true, 0, true, false, null, null)?.ToUpper() + ":", 
            AlgorithmsHolder.GetPlayerVitalityValue(hubDataVariable.Value.vitalityLevel).ToString() +
            LocalizationManager.GetTranslation("HP", true, 0, true, false, null, null),
            AlgorithmsHolder.GetPlayerVitalityValue(hubDataVariable.Value.vitalityLevel + 1).ToString() +
            LocalizationManager.GetTranslation("HP", true, 0, true, false, null, null)
        );
        healingInfo.Set(
            LocalizationManager.GetTranslation("HEALING_EFFICIENCY", true, 0, true, false, null, null)?.ToUpper() + ":",  
            "+" + (AlgorithmsHolder.GetPlayerHealingValue(hubDataVariable.Value.healingLevel) - 100).ToString() + "%", 
            "+" + (AlgorithmsHolder.GetPlayerHealingValue(hubDataVariable.Value.healingLevel + 1) - 100).ToString() + "%"
        );
        enduranceInfo.Set(
            LocalizationManager.GetTranslation("MAX_BASE_STAMINA", true, 0, true, false, null, null)?.ToUpper() + ":",
            AlgorithmsHolder.GetPlayerEnduranceValue(hubDataVariable.Value.enduranceLevel).ToString(), 
            AlgorithmsHolder.GetPlayerEnduranceValue(hubDataVariable.Value.enduranceLevel + 1).ToString()
        );
        paleontologyInfo.Set(
            LocalizationManager.GetTranslation("BONUS_WEAPON_DAMAGE", true, 0, true, false, null, null)?.ToUpper() + ":", 
            "+" + AlgorithmsHolder.GetPaleontologyValue(hubDataVariable.Value.paleontologyLevel).ToString() + "%", 
            "+" + AlgorithmsHolder.GetPaleontologyValue(hubDataVariable.Value.paleontologyLevel + 1).ToString() + "%"
        );

        // Handlers are rebound on every render with the two extra arguments as null. Each handler
        // marks its own button selected, deselects the other four, stores its stat type and prices
        // it.
        vitalityButton.Set(
            delegate
            {
                vitalityButton.OnSelect();
                healingButton.OnDeselect();
                enduranceButton.OnDeselect();
                paleontologyButton.OnDeselect();
                luckButton.OnDeselect();
                cachedUpgradeType = UpgradeType.VitalityLevel;
                cachedCost = AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, hubDataVariable.Value.GetPlayerLevel());
                buyCostText.text = cachedCost < 1000 ? cachedCost.ToString("0000") : cachedCost.ToString();
                buyAvailableCostText.text = buyCostText.text;
                
                // Unlike RenderItems, the handler switches only one of buyButton and noPointsInfo
                // on and leaves the other as it was.
                if (hubDataVariable.Value.collectedPoints >= cachedCost)
                {
                    buyButton.SetActive(true);
                }
                else
                {
                    noPointsInfo.SetActive(true);
                }
                // GetLocText reads cachedUpgradeType, so it must run after the type is stored
                // above.
                hederText.text = GetLocText();

                // Only the chosen stat's panel previews its next-level value; the others revert to
                // current values.
                vitalityInfo.ShowNewValue();
                healingInfo.ShowOldValue();
                enduranceInfo.ShowOldValue();
                paleontologyInfo.ShowOldValue();

                OnItemSelected?.Invoke();
            },
            null,
            null
        );
        healingButton.Set(
            delegate
            {
                vitalityButton.OnDeselect();
                healingButton.OnSelect();
                enduranceButton.OnDeselect();
                paleontologyButton.OnDeselect();
                luckButton.OnDeselect();
                cachedUpgradeType = UpgradeType.HealingLevel;
                cachedCost = AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, hubDataVariable.Value.GetPlayerLevel());
                buyCostText.text = cachedCost < 1000 ? cachedCost.ToString("0000") : cachedCost.ToString();
                buyAvailableCostText.text = buyCostText.text;

                if (hubDataVariable.Value.collectedPoints >= cachedCost)
                {
                    buyButton.SetActive(true);
                }
                else
                {
                    noPointsInfo.SetActive(true);
                }
                hederText.text = GetLocText();

                vitalityInfo.ShowOldValue();
                healingInfo.ShowNewValue();
                enduranceInfo.ShowOldValue();
                paleontologyInfo.ShowOldValue();

                OnItemSelected?.Invoke();
            },
            null,
            null
        );
        enduranceButton.Set(
            delegate
            {
                vitalityButton.OnDeselect();
                healingButton.OnDeselect();
                enduranceButton.OnSelect();
                paleontologyButton.OnDeselect();
                luckButton.OnDeselect();
                cachedUpgradeType = UpgradeType.EnduranceLevel;
                cachedCost = AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, hubDataVariable.Value.GetPlayerLevel());
                buyCostText.text = cachedCost < 1000 ? cachedCost.ToString("0000") : cachedCost.ToString();
                buyAvailableCostText.text = buyCostText.text;

                if (hubDataVariable.Value.collectedPoints >= cachedCost)
                {
                    buyButton.SetActive(true);
                }
                else
                {
                    noPointsInfo.SetActive(true);
                }
                hederText.text = GetLocText();

                vitalityInfo.ShowOldValue();
                healingInfo.ShowOldValue();
                enduranceInfo.ShowNewValue();
                paleontologyInfo.ShowOldValue();

                OnItemSelected?.Invoke();
            },
            null,
            null
        );
        paleontologyButton.Set(
            delegate
            {
                vitalityButton.OnDeselect();
                healingButton.OnDeselect();
                enduranceButton.OnDeselect();
                paleontologyButton.OnSelect();
                luckButton.OnDeselect();
                cachedUpgradeType = UpgradeType.PaleontologyLevel;
                cachedCost = AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, hubDataVariable.Value.GetPlayerLevel());
                buyCostText.text = cachedCost < 1000 ? cachedCost.ToString("0000") : cachedCost.ToString();
                buyAvailableCostText.text = buyCostText.text;

                if (hubDataVariable.Value.collectedPoints >= cachedCost)
                {
                    buyButton.SetActive(true);
                }
                else
                {
                    noPointsInfo.SetActive(true);
                }
                hederText.text = GetLocText();

                vitalityInfo.ShowOldValue();
                healingInfo.ShowOldValue();
                enduranceInfo.ShowOldValue();
                paleontologyInfo.ShowNewValue();

                OnItemSelected?.Invoke();
            },
            null,
            null
        );
        luckButton.Set(
            delegate
            {
                vitalityButton.OnDeselect();
                healingButton.OnDeselect();
                enduranceButton.OnDeselect();
                paleontologyButton.OnDeselect();
                luckButton.OnSelect();
                cachedUpgradeType = UpgradeType.LuckLevel;
                cachedCost = AlgorithmsHolder.GetLevelCost(difficultyLevelVariable.Value, hubDataVariable.Value.GetPlayerLevel());
                buyCostText.text = cachedCost < 1000 ? cachedCost.ToString("0000") : cachedCost.ToString();
                buyAvailableCostText.text = buyCostText.text;

                if (hubDataVariable.Value.collectedPoints >= cachedCost)
                {
                    buyButton.SetActive(true);
                }
                else
                {
                    noPointsInfo.SetActive(true);
                }

                hederText.text = GetLocText();

                // Luck has no preview panel, so choosing it returns all four previews to their
                // current values.
                vitalityInfo.ShowOldValue();
                healingInfo.ShowOldValue();
                enduranceInfo.ShowOldValue();
                paleontologyInfo.ShowOldValue();

                OnItemSelected?.Invoke();
            },
            null,
            null
        );

    }

    #endregion

    #region NEW

    /// <summary>
    /// Formats the timer into a new StringBuilder each frame and raises the timer event even when
    /// the value has not changed.
    /// </summary>
    private void Update()
    {
        var sb = new StringBuilder();

        Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, sb);
        onLevelTimerSet?.Invoke(sb.ToString());
    }

    #endregion

    #region OLD

    /// <summary>
    /// Charges cachedCost and raises the stored stat by one, but only when the points cover it.
    /// Analytics is sent whether or not a purchase happened.
    /// </summary>
    public void Upgrade()
    {
        if (hubDataVariable.Value.collectedPoints >= cachedCost)
        {
            // The clamp keeps points from going below zero. With 500 points and a cost of 200, 300
            // remain.
            hubDataVariable.Value.collectedPoints = Mathf.Clamp(hubDataVariable.Value.collectedPoints
                                                                    - cachedCost
                , 0, int.MaxValue
            );
            // Before any selection the cost is still 0, so the guard passes, nothing is deducted
            // and, with the type at None, no case matches and no level changes.
            switch (cachedUpgradeType)
            {
                case UpgradeType.PaleontologyLevel:
                    hubDataVariable.Value.paleontologyLevel++;
                    break;
                case UpgradeType.EnduranceLevel:
                    hubDataVariable.Value.enduranceLevel++;
                    break;
                case UpgradeType.HealingLevel:
                    hubDataVariable.Value.healingLevel++;
                    break;
                case UpgradeType.VitalityLevel:
                    hubDataVariable.Value.vitalityLevel++;
                    break;
                case UpgradeType.LuckLevel:
                    hubDataVariable.Value.luckLevel++;
                    break;
            }
            // Re-renders so the new level, the remaining points and the next price (based on the
            // raised player level) are shown.
            RenderItems();
        }

        // Sends the totals after any change, with finish counters for a fixed set of level names.
        // Any exception from gathering or sending them is caught, so a failure here never undoes
        // or blocks the purchase.
        try
        {
            Analytics.SendCharacterUpgradeGameEvent(
                hubDataVariable.Value.GetPlayerLevel(),
                hubDataVariable.Value.paleontologyLevel,
                hubDataVariable.Value.enduranceLevel,
                hubDataVariable.Value.healingLevel,
                hubDataVariable.Value.vitalityLevel,
                hubDataVariable.Value.luckLevel,
                hubDataVariable.Value.collectedPoints,

                hubDataVariable.Value.GetLevelFinishCounter("INTO THE ABYSS"),
                hubDataVariable.Value.GetLevelFinishCounter("MELTDOWN"),
                hubDataVariable.Value.GetLevelFinishCounter("SECRET PASSAGE"),
                hubDataVariable.Value.GetLevelFinishCounter("FACILITY"),
                hubDataVariable.Value.GetLevelFinishCounter("LANDING ZONE"),
                hubDataVariable.Value.GetLevelFinishCounter("POWERPLANT"),
                hubDataVariable.Value.GetLevelFinishCounter("UNDER THE MOUNTAIN"),
                hubDataVariable.Value.GetLevelFinishCounter("SWAMP OF DEATH"),
                hubDataVariable.Value.GetLevelFinishCounter("ENDLESS_AREA1")
            );
        }
        catch (Exception)
        {
            // Only the fact of failure is logged; the exception details are dropped.
            Debug.LogError("Can't collect character upgrade data");
        }
    }

    /// <summary>
    /// Returns the uppercased localized name of the selected stat for the header, or an empty
    /// string while nothing is selected. It returns null if a lookup returns null.
    /// </summary>
    public string GetLocText()
    {
        switch (cachedUpgradeType)
        {
            case UpgradeType.PaleontologyLevel:
                return LocalizationManager.GetTranslation("PALEONTOLOGY")?.ToUpper();
            case UpgradeType.EnduranceLevel:
                return LocalizationManager.GetTranslation("ENDURANCE")?.ToUpper();
            case UpgradeType.HealingLevel:
                return LocalizationManager.GetTranslation("HEALING")?.ToUpper();
            case UpgradeType.VitalityLevel:
                return LocalizationManager.GetTranslation("VITALITY")?.ToUpper();
            case UpgradeType.LuckLevel:
                return LocalizationManager.GetTranslation("LUCK")?.ToUpper();
        }
        return String.Empty;
    }

    /// <summary>
    /// Which stat a pending purchase targets; the Upgrade switch and GetLocText both branch on it.
    /// </summary>
    public enum UpgradeType
    {
        /// <summary>
        /// No stat chosen: GetLocText returns an empty string, and Upgrade changes no level.
        /// </summary>
        None,
        VitalityLevel,
        EnduranceLevel,
        HealingLevel,
        PaleontologyLevel,
        LuckLevel
    }

    #endregion

}
