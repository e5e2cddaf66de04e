/*
 * Drives the HUD options popup, where eleven SaveItem buttons each show and toggle one shared
 * BoolVariable. Set gives every assigned button the translated, upper-cased ON or OFF text for its
 * flag, plus a click action. The click action flips the flag, saves it through
 * PlayerPrefsController under that flag's key and calls Set again so the texts match the new
 * values. A separate reset button writes a fixed set of defaults, saves all eleven flags and
 * refreshes in the same way. Unassigned buttons are skipped by the null-conditional calls, but
 * every flag variable is still read to build the texts.
 */
using System;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;

public class HudOptionsPopupSetter : BasicPopupSetter
{
    /// <summary>
    /// The flags live in shared variable assets, and this popup both reads their current values for
    /// display and writes them when toggled.
    /// </summary>
    [SerializeField]
    private BoolVariable isHUDEnabled;
    [SerializeField]
    private BoolVariable isMessageEnabled;
    [SerializeField]
    private BoolVariable isLevelStatsEnabled;
    [SerializeField]
    private BoolVariable isCrosshairEnabled;
    [SerializeField]
    private BoolVariable isDinoStatsEnabled;
    [SerializeField]
    private BoolVariable isActionHintsEnabled;
    [SerializeField]
    private BoolVariable isTutorialMessageEnabled;
    [SerializeField]
    private BoolVariable isEndlessModeHintsEnabled;
    [SerializeField]
    private BoolVariable isChallengesHintEnabled;
    [SerializeField]
    private BoolVariable isMusicTrackDetailsEnabled;
    [SerializeField]
    private BoolVariable isComboStatsEnabled;

    /// <summary>
    /// Each button pairs with the flag of matching name, while resetToDefaultButton has no flag of
    /// its own and shows no text.
    /// </summary>
    [SerializeField]
    private SaveItem hudButton;
    [SerializeField]
    private SaveItem messageButton;
    [SerializeField]
    private SaveItem levelStatasButton;
    [SerializeField]
    private SaveItem crosshairButton;
    [SerializeField]
    private SaveItem dinoStatasButton;
    [SerializeField]
    private SaveItem actionHintsButton;
    [SerializeField]
    private SaveItem tutorialButton;
    [SerializeField]
    private SaveItem endlesModeHintsButton;
    [SerializeField]
    private SaveItem challengesHintsButton;
    [SerializeField]
    private SaveItem musicTrackDetailsButton;
    [SerializeField]
    private SaveItem resetToDefaultButton;
    [SerializeField]
    private SaveItem comboButton;

    /// <summary>
    /// Set must run before the buttons are used, because it supplies their text and click actions;
    /// it does not repeat on its own and runs again only when a click or a reset calls it.
    /// </summary>
    public void Set()
    {
        // The first argument is left empty, and the second carries the ON or OFF state text taken
        // from the flag's current value.
        hudButton?.Set(string.Empty, isHUDEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                // The flag is flipped first, so the saved value and the refreshed text both
                // reflect the new state; for example, ON becomes OFF and false is stored.
                isHUDEnabled.Value = !isHUDEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsHUDEnabledKey, isHUDEnabled.Value);
                // Calling Set again rebuilds the text of every button from the current flags, not
                // just this one.
                Set();
            });

        // Each toggle below follows the same pattern: flip the flag, save it under its own
        // PlayerPrefsKeys entry, then refresh.
        messageButton?.Set(string.Empty, isMessageEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isMessageEnabled.Value = !isMessageEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsMessagesEnabledKey, isMessageEnabled.Value);
                Set();
            });

        // Level stats is one of the two flags that a reset turns off instead of on.
        levelStatasButton?.Set(string.Empty, isLevelStatsEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isLevelStatsEnabled.Value = !isLevelStatsEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsLevelStatsEnabledKey, isLevelStatsEnabled.Value);
                Set();
            });

        crosshairButton?.Set(string.Empty, isCrosshairEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isCrosshairEnabled.Value = !isCrosshairEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsCrosshairEnabledKey, isCrosshairEnabled.Value);
                Set();
            });

        dinoStatasButton?.Set(string.Empty, isDinoStatsEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isDinoStatsEnabled.Value = !isDinoStatsEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsDinoStatsEnabledKey, isDinoStatsEnabled.Value);
                Set();
            });

        actionHintsButton?.Set(string.Empty, isActionHintsEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isActionHintsEnabled.Value = !isActionHintsEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsActionHintsEnabledKey, isActionHintsEnabled.Value);
                Set();
            });

        // Tutorial messages and action hints are separate flags with separate keys, so turning one
        // off leaves the other unchanged.
        tutorialButton?.Set(string.Empty, isTutorialMessageEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isTutorialMessageEnabled.Value = !isTutorialMessageEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsTutorialMessagesEnabledKey, isTutorialMessageEnabled.Value);
                Set();
            });

        endlesModeHintsButton?.Set(string.Empty, isEndlessModeHintsEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isEndlessModeHintsEnabled.Value = !isEndlessModeHintsEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsEndlessModeHintEnabledKey, isEndlessModeHintsEnabled.Value);
                Set();
            });

        challengesHintsButton?.Set(string.Empty, isChallengesHintEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isChallengesHintEnabled.Value = !isChallengesHintEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsChallengesHintEnabledKey, isChallengesHintEnabled.Value);
                Set();
            });

        // Music track details is the other flag that a reset turns off.
        musicTrackDetailsButton?.Set(string.Empty, isMusicTrackDetailsEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isMusicTrackDetailsEnabled.Value = !isMusicTrackDetailsEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsMusicTrackDetailsEnabledKey, isMusicTrackDetailsEnabled.Value);
                Set();
            });

        comboButton?.Set(string.Empty, isComboStatsEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(),
            () => {
                isComboStatsEnabled.Value = !isComboStatsEnabled.Value;
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsComboStatsEnabledKey, isComboStatsEnabled.Value);
                Set();
            });

        // Both texts are empty for the reset button, and only its click action matters.
        resetToDefaultButton?.Set(string.Empty, string.Empty,
            () => {
                // Defaults: every flag is on except level stats and music track details, which are
                // set to false.
                isHUDEnabled.Value         = true;
                isMessageEnabled.Value     = true;
                isLevelStatsEnabled.Value  = false;
                isCrosshairEnabled.Value   = true;
                isDinoStatsEnabled.Value   = true;
                isActionHintsEnabled.Value = true;
                isTutorialMessageEnabled.Value = true;
                isEndlessModeHintsEnabled.Value = true;
                isChallengesHintEnabled.Value = true;
                isMusicTrackDetailsEnabled.Value = false;
                isComboStatsEnabled.Value = true;

                // All eleven flags are saved in a different order from the assignments above, and
                // each call names its own key.
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsTutorialMessagesEnabledKey, isTutorialMessageEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsActionHintsEnabledKey, isActionHintsEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsLevelStatsEnabledKey, isLevelStatsEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsCrosshairEnabledKey, isCrosshairEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsDinoStatsEnabledKey, isDinoStatsEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsComboStatsEnabledKey, isComboStatsEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsMessagesEnabledKey, isMessageEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsHUDEnabledKey, isHUDEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsEndlessModeHintEnabledKey, isEndlessModeHintsEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsChallengesHintEnabledKey, isChallengesHintEnabled.Value);
                PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsMusicTrackDetailsEnabledKey, isMusicTrackDetailsEnabled.Value);

                // The texts are refreshed once, after every value is saved, so they show the
                // defaults.
                Set();
            });
    }
}
