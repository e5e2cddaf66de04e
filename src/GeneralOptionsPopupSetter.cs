/*
 * Fills a popup of gameplay options and keeps each option's shared variable and its saved player
 * preference in step. Set gives every option item a label and an action. Each action changes one
 * variable, writes the new value through PlayerPrefsController under that option's key, and then
 * calls Set again, which rebuilds every label from the current values. Seven items flip on/off
 * flags, two step a field-of-view value that wraps between 60 and 90, and one writes fixed
 * defaults to all of them.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// This component fill general options popup window and processes popups value changes
/// </summary>
public class GeneralOptionsPopupSetter : BasicPopupSetter
{
    /// <summary>
    /// Shared flag assets that the labels read and the actions flip. Each flag pairs with one
    /// SaveItem below and one PlayerPrefsKeys entry.
    /// </summary>
    [SerializeField] private BoolVariable isAutoSwitchingEnabled = default;
    [SerializeField] private BoolVariable isWeaponAnimationEnabled = default;
    [SerializeField] private BoolVariable IsSwitchingEmptyWeaponEnabledKey = default;
    [SerializeField] private BoolVariable isScreenshakeEnabled = default;
    [SerializeField] private BoolVariable isStrafeTiltingEnabled = default;
    [SerializeField] private BoolVariable isFlashlightRotateEffectEnabled = default;
    [SerializeField] private BoolVariable isShowDeadEnemiesEnabled = default;
    /// <summary>
    /// Field-of-view value. The two step actions keep it between 60 and 90, and it is shown both in
    /// fovText and as the label of each arrow item.
    /// </summary>
    [SerializeField] private IntVariable fovVariable = default;
    /// <summary>
    /// Every call below uses ?. on the items, so an unassigned item is skipped. The variables and
    /// fovText are used without a null check, so they must be assigned.
    /// </summary>
    [SerializeField] private SaveItem autoSwitchingButton = default;
    [SerializeField] private SaveItem switchingEmptyWeaponButton = default;
    [SerializeField] private SaveItem weaponAnimationButton = default;
    [SerializeField] private SaveItem screenshakeEnabledButton = default;
    [SerializeField] private SaveItem strafeTiltingButton = default;
    [SerializeField] private SaveItem flashlightRotateEffectButton = default;
    [SerializeField] private SaveItem showDeadEnemiesButton = default;
    [SerializeField] private SaveItem resetToDefaultButton = default;
    [SerializeField] private SaveItem fovButton_left = default;
    [SerializeField] private SaveItem fovButton_right = default;
    [SerializeField] private UnityEngine.UI.Text fovText = default;

    /// <summary>
    /// Rebuilds every item's label from the current values and binds its action again. Each action
    /// also ends by calling this method, so after any change all labels reflect the new state, not
    /// only the label that changed.
    /// </summary>
    public void Set()
    {
        // The state label is the translation of ON or OFF, upper-cased. It is chosen from the
        // flag's value at the moment Set runs and passed as a finished string.
        autoSwitchingButton?.Set(string.Empty, isAutoSwitchingEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            // The steps are flip, save the flipped value, then redraw. The label above is a string
            // built before the flip, so without the Set call it would keep showing the old state.
            isAutoSwitchingEnabled.Value = !isAutoSwitchingEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsAutoSwitchingEnabledKey, isAutoSwitchingEnabled.Value);
            Set();
        });

        // Same toggle pattern as above, saved under IsSwitchingEmptyWeaponEnabledKey.
        switchingEmptyWeaponButton?.Set(string.Empty, IsSwitchingEmptyWeaponEnabledKey.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            IsSwitchingEmptyWeaponEnabledKey.Value = !IsSwitchingEmptyWeaponEnabledKey.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsSwitchingEmptyWeaponEnabledKey, IsSwitchingEmptyWeaponEnabledKey.Value);
            Set();
        });

        weaponAnimationButton?.Set(string.Empty, isWeaponAnimationEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isWeaponAnimationEnabled.Value = !isWeaponAnimationEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsWeaponAnimationEnabledKey, isWeaponAnimationEnabled.Value);
            Set();
        });

        screenshakeEnabledButton?.Set(string.Empty, isScreenshakeEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isScreenshakeEnabled.Value = !isScreenshakeEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsScreenshakeEnabledEnabledKey, isScreenshakeEnabled.Value);
            Set();
        });

        strafeTiltingButton?.Set(string.Empty, isStrafeTiltingEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isStrafeTiltingEnabled.Value = !isStrafeTiltingEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsStrafeTiltingEnabledKey, isStrafeTiltingEnabled.Value);
            Set();
        });

        flashlightRotateEffectButton?.Set(string.Empty, isFlashlightRotateEffectEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isFlashlightRotateEffectEnabled.Value = !isFlashlightRotateEffectEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsFlashlightRotateEffectEnabledKey, isFlashlightRotateEffectEnabled.Value);
            Set();
        });

        showDeadEnemiesButton?.Set(string.Empty, isShowDeadEnemiesEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            isShowDeadEnemiesEnabled.Value = !isShowDeadEnemiesEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsShowDeadEnemiesEnabledEnabledKey, isShowDeadEnemiesEnabled.Value);
            Set();
        });

        // fovText is written directly rather than through an item. Because it sits inside Set,
        // every action's redraw updates it too.
        fovText.text = fovVariable.Value.ToString();
        fovButton_left?.Set(string.Empty, fovVariable.Value.ToString(), () =>
        {
            // Decrement with wrap. For example, 65 goes to 64, while at 60 the result 59 falls
            // below 60 and becomes 90, so stepping down from the minimum jumps to the maximum.
            int fov = fovVariable.Value - 1;
            if (fov < 60)
            {
                fov = 90;
            }
            fovVariable.Value = fov;
            // Saved as an int under FovValueKey, the same key that the right arrow and the reset
            // also write.
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.FovValueKey, fovVariable.Value);
            Set();
        });

        fovButton_right?.Set(string.Empty, fovVariable.Value.ToString(), () =>
        {
            // Increment with wrap. For example, 89 goes to 90, while at 90 the result 91 exceeds
            // 90 and becomes 60, so stepping up from the maximum jumps to the minimum.
            int val = fovVariable.Value + 1;
            if (val > 90)
            {
                val = 60;
            }
            fovVariable.Value = val;
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.FovValueKey, fovVariable.Value);
            Set();
        });



        // The reset item gets an empty label. Its action sets every variable to a fixed default
        // first and saves them afterwards.
        resetToDefaultButton?.Set(string.Empty, string.Empty, () =>
        {
            // Five flags return to true. The next two take default, which for a bool is false. The
            // field of view returns to 65, which lies inside the 60 to 90 wrap range.
            isAutoSwitchingEnabled.Value = true;
            isWeaponAnimationEnabled.Value = true;
            isScreenshakeEnabled.Value = true;
            isStrafeTiltingEnabled.Value = true;
            IsSwitchingEmptyWeaponEnabledKey.Value = true;
            isFlashlightRotateEffectEnabled.Value = default;
            isShowDeadEnemiesEnabled.Value = default;
            fovVariable.Value = 65;

            // Every variable is already set when these lines run, so their order does not matter.
            // Each key used by the individual actions is written here once.
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsStrafeTiltingEnabledKey, isStrafeTiltingEnabled.Value);
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsSwitchingEmptyWeaponEnabledKey, IsSwitchingEmptyWeaponEnabledKey.Value);
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsScreenshakeEnabledEnabledKey, isScreenshakeEnabled.Value);
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsWeaponAnimationEnabledKey, isWeaponAnimationEnabled.Value);
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsAutoSwitchingEnabledKey, isAutoSwitchingEnabled.Value);
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsFlashlightRotateEffectEnabledKey, isFlashlightRotateEffectEnabled.Value);
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsShowDeadEnemiesEnabledEnabledKey, isShowDeadEnemiesEnabled.Value);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.FovValueKey, fovVariable.Value);
            // Redraw so that every label and fovText show the restored defaults.
            Set();
        });
    }
}
