/*
 * Fills the character stats popup once, at Start, from the shared hub data: each attribute's
 * displayed level, the collected points, the player and crisis levels, and four StatInfo rows.
 * Each row gets a localized upper-case label, the value at the current level and the value at the
 * next level, both computed by AlgorithmsHolder, and is then switched with ShowOldValue.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using ScriptableObjectArchitecture;

public class InventoryCharacterStatsPopupSetter : MonoBehaviour
{
    [SerializeField] private HUBDataVariable hubDataVariable;
    [SerializeField] private IntVariable TotalPoints;
    [SerializeField] private TextMeshProUGUI vitalityLevelText;
    [SerializeField] private TextMeshProUGUI healingLevelText;
    [SerializeField] private TextMeshProUGUI enduranceLevelText;
    [SerializeField] private TextMeshProUGUI paleontologyLevelText;
    [SerializeField] private TextMeshProUGUI luckLevelText;

    [SerializeField] private StatInfo vitalityInfo;
    [SerializeField] private StatInfo enduranceInfo;
    [SerializeField] private StatInfo healingInfo;
    [SerializeField] private StatInfo paleontologyInfo;

    [SerializeField] private Text pointsText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text crisisText;

    private void Start() {
        RenderStats();
    }

    private void RenderStats() {
        // Displayed levels are offset by 10, so a stored vitalityLevel of 3 shows as 13; the
        // AlgorithmsHolder calls below receive the stored value, not the offset one.
        vitalityLevelText.text = (10 + hubDataVariable.Value.vitalityLevel).ToString();
        healingLevelText.text = (10 + hubDataVariable.Value.healingLevel).ToString();
        enduranceLevelText.text = (10 + hubDataVariable.Value.enduranceLevel).ToString();
        paleontologyLevelText.text = (10 + hubDataVariable.Value.paleontologyLevel).ToString();
        luckLevelText.text = (10 + hubDataVariable.Value.luckLevel).ToString();

        int playerPoints = hubDataVariable.Value.collectedPoints;
        // With zero or negative points the text is left as it was; values under 1000 are
        // zero-padded to four digits, so 42 shows as 0042 while 1250 shows as 1250.
        if (playerPoints > 0) {
            if (playerPoints < 1000)
                pointsText.text = playerPoints.ToString("0000");
            else
                pointsText.text = playerPoints.ToString();
        }

        // The shown level is one above what GetPlayerLevel returns, so a return of 0 shows as 1.
        levelText.text = (hubDataVariable.Value.GetPlayerLevel() + 1).ToString();
        crisisText.text = hubDataVariable.Value.GetCrisisLevel().ToString();
        // If a translation lookup returns null, the ?. skips ToUpper and the null concatenates as
        // empty, leaving the label as just a colon.
        vitalityInfo.Set(LocalizationManager.GetTranslation("MAX_HEALTH", true, 0, true, false, null, null, true)?.ToUpper() + ":",
            $"{AlgorithmsHolder.GetPlayerVitalityValue(hubDataVariable.Value.vitalityLevel)}" + LocalizationManager.GetTranslation("HP", true, 0, true, false, null, null, true),
            $"{AlgorithmsHolder.GetPlayerVitalityValue(hubDataVariable.Value.vitalityLevel + 1)}" + LocalizationManager.GetTranslation("HP", true, 0, true, false, null, null, true));
        healingInfo.Set(LocalizationManager.GetTranslation("HEALING_EFFICIENCY", true, 0, true, false, null, null, true)?.ToUpper() + ":",
            $"+{AlgorithmsHolder.GetPlayerHealingValue(hubDataVariable.Value.healingLevel) - 100}%",
            $"+{AlgorithmsHolder.GetPlayerHealingValue(hubDataVariable.Value.healingLevel + 1) - 100}%");
        enduranceInfo.Set(LocalizationManager.GetTranslation("MAX_BASE_STAMINA", true, 0, true, false, null, null, true)?.ToUpper() + ":",
            $"{AlgorithmsHolder.GetPlayerEnduranceValue(hubDataVariable.Value.enduranceLevel)}",
            $"{AlgorithmsHolder.GetPlayerEnduranceValue(hubDataVariable.Value.enduranceLevel + 1)}");
        paleontologyInfo.Set(LocalizationManager.GetTranslation("BONUS_WEAPON_DAMAGE", true, 0, true, false, null, null, true)?.ToUpper() + ":",
            $"+{AlgorithmsHolder.GetPaleontologyValue(hubDataVariable.Value.paleontologyLevel)}%",
            $"+{AlgorithmsHolder.GetPaleontologyValue(hubDataVariable.Value.paleontologyLevel + 1)}%");

        // ShowOldValue is called on each row only after Set has supplied both its current and
        // next-level strings.
        vitalityInfo.ShowOldValue();
        healingInfo.ShowOldValue();
        enduranceInfo.ShowOldValue();
        paleontologyInfo.ShowOldValue();
    }

}
