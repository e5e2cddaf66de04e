/// <summary>
/// Holds the fixed strings under which each setting is stored, one read-only static property per
/// setting, so code that reads a setting and code that writes it use one spelling. Saves are
/// matched by the returned string, not by the property name. Renaming a property is harmless, but
/// editing its string leaves values saved under the old string unread, and the getters then fall
/// back to their defaults. The nested PlayerPrefKey enum, together with GetPlayerPrefsKey, lets
/// code choose a setting by enum value and get its string.
/// </summary>
public class PlayerPrefsKeys
{
    public static string SaveFileKey
    {
        get { return "SaveFile"; }
    }

    public static string SoundEnabledKey
    {
        get { return "SoundEnabled"; }
    }

    public static string MusicEnabledKey
    {
        get { return "MusicEnabled"; }
    }

    public static string NotificationsEnabledKey
    {
        get { return "NotificationsEnabled"; }
    }

    /// <summary>
    /// Differs from "LANG", the literal key that GetLanguage and SetLanguage use; a value stored
    /// under one is not found under the other.
    /// </summary>
    public static string SelectedLanguageKey
    {
        get { return "SelectedLanguage"; }
    }
    
    public static string IsActionHintsEnabledKey
    {
        get { return "IsActionHintsEnabled"; }
    }
    
    public static string IsComboStatsEnabledKey
    {
        // Unlike most neighbours, this string ends in "Key". It must stay exactly as written for
        // existing saves to load.
        get { return "IsComboStatsEnabledKey"; }
    }
    
    public static string IsHUDEnabledKey
    {
        get { return "IsHUDEnabled"; }
    }
    
    public static string IsLevelStatsEnabledKey
    {
        get { return "IsLevelStatsEnabled"; }
    }
    
    public static string IsDinoStatsEnabledKey
    {
        get { return "IsDinoStatsEnabled"; }
    }

    public static string IsCrosshairEnabledKey
    {
        get { return "IsCrosshairEnabled"; }
    }

    public static string IsMessagesEnabledKey
    {
        get { return "IsMessagesEnabled"; }
    }

    public static string IsTutorialMessagesEnabledKey
    {
        get { return "IsTutorialMessagesEnabled"; }
    }
    public static string IsMusicTrackDetailsEnabledKey
    {
        // The stored string again includes the "Key" suffix, so it differs from the property name
        // minus "Key".
        get { return "IsMusicTrackDetailsEnabledKey"; }
    }

    public static string IsAutoSwitchingEnabledKey
    {
        get { return "IsAutoSwitchingEnabled"; }
    }
    
    public static string IsEndlessModeHintEnabledKey
    {
        get { return "IsEndlessModeHintEnabled"; }
    }
    
    public static string IsChallengesHintEnabledKey
    {
        get { return "IsChallengesHintEnabled"; }
    }

    public static string IsStrafeTiltingEnabledKey
    {
        // The stored string doubles part of the name. What matters is that it stays the same
        // wherever it is read or written.
        get { return "IsStrafeTiltingEnabledKeyEnabled"; }
    }
    
    public static string IsFlashlightRotateEffectEnabledKey
    {
        get { return "IsFlashlightRotateEffectEnabled"; }
    }

    public static string IsShowDeadEnemiesEnabledEnabledKey
    {
        // "Enabled" appears twice in both the property name and the string; callers must use this
        // exact property name.
        get { return "IsShowDeadEnemiesEnabledEnabled"; }
    }
    
    public static string IsWeaponAnimationEnabledKey
    {
        get { return "IsWeaponAnimationEnabled"; }
    }

    public static string IsScreenshakeEnabledEnabledKey
    {
        // As with the show-dead-enemies key, the doubled "Enabled" is part of both the name and
        // the stored string.
        get { return "IsScreenshakeEnabledEnabled"; }
    }
    
    public static string FullscreenModeKey
    {
        get { return "FullscreenMode"; }
    }
    
    public static string VsyncModeIndexKey
    {
        get { return "VsyncModeIndex"; }
    }
    
    
    /// <summary>
    /// Start never reads this key; it sets isDynamicLOD to false directly.
    /// </summary>
    public static string IsDynamicLODKey
    {
        get { return "IsDynamicLOD"; }
    }

    public static string IsSwitchingEmptyWeaponEnabledKey
    {
        // This string matches the property name including "Key".
        get { return "IsSwitchingEmptyWeaponEnabledKey"; }
    }

    public static string FramerateCapIndexKey
    {
        get { return "FramerateCapIndex"; }
    }

    public static string IsVHSGameplayEffectKey
    {
        get { return "IsVHSGameplayEffect"; }
    }

    public static string IsGrainEffectKey
    {
        get { return "IsGrainEffect"; }
    }

    public static string IsAmbientOcclusionKey
    {
        get { return "IsAmbientOcclusion"; }
    }

    public static string IsGlowKey
    {
        get { return "IsGlow"; }
    }
    
    public static string IsShadowsEnabledKey
    {
        get { return "IsShadowsEnabled"; }
    }

    public static string ResolutionScaleLevelKey
    {
        // ResolutionScaleLevelKey and BrightnessLevelKey both store their strings with the "Key"
        // suffix.
        get { return "ResolutionScaleLevelKey"; }
    }

    public static string BrightnessLevelKey
    {
        get { return "BrightnessLevelKey"; }
    }
    
    public static string ColorCorrectionLevelkey
    {
        // The property name ends in a lowercase "k", while the stored string is
        // "ColorCorrectionLevel".
        get { return "ColorCorrectionLevel"; }
    }
    
    public static string QualityLevelKey
    {
        // Stores an index into the QualitySettings levels, read by Start with the project's
        // current level as the default.
        get { return "QualityLevel"; }
    }
    
    public static string MusicVolumeKey
    {
        get { return "MusicVolume"; }
    }
    
    public static string MainVolumeKey
    {
        get { return "MainVolume"; }
    }
    
    public static string FovValueKey
    {
        get { return "FovValue"; }
    }
    
    public static string UIVolumeKey
    {
        // GetPlayerPrefsKey also returns this string for EffectsVolumeLevelKey.
        get { return "UIVolume"; }
    }
    
    public static string VoiceVolumeKey
    {
        get { return "VoiceVolume"; }
    }
    
    public static string IsInvertXAxisEnabledKey
    {
        get { return "IsInvertXAxisEnabled"; }
    }
    
    public static string IsInvertYAxisEnabledKey
    {
        get { return "IsInvertYAxisEnabled"; }
    }

    public static string X_AxisSensitivityKey
    {
        get { return "X_AxisSensitivity"; }
    }
    
    public static string Y_AxisSensitivityKey
    {
        get { return "Y_AxisSensitivity"; }
    }
    
    public static string isInvertMouseWheelEnabledKey
    {
        // The stored string ends in "Enable", not "Enabled", and starts lowercase, so saves are
        // keyed exactly by "isInvertMouseWheelEnable".
        get { return "isInvertMouseWheelEnable"; }
    }

    /// <summary>
    /// Explicit values are set at SoundEnabledKey (3) and SelectedLanguageKey (7), so 2 and 6
    /// belong to no member. Later members count up from there: IsActionHintsEnabledKey is 8 and
    /// IsMusicTrackDetailsEnabledKey is 26. Inserting a member in the middle renumbers every member
    /// after it.
    /// </summary>
    public enum PlayerPrefKey
    {
        Undefined,
        SaveFileKey,
        SoundEnabledKey = 3,
        MusicEnabledKey,
        NotificationsEnabledKey,
        SelectedLanguageKey = 7,
        IsActionHintsEnabledKey,
        IsHUDEnabledKey,
        IsLevelStatsEnabledKey,
        IsMessagesEnabledKey,
        IsTutorialMessagesEnabledKey,
        IsAutoSwitchingEnabledKey,
        IsStrafeTiltingEnabledKey,
        IsWeaponAnimationEnabledKey,
        IsScreenshakeEnabledEnabledKey,
        FullscreenModeKey,
        /// <summary>
        /// Has no "Key" suffix, unlike its neighbours; it maps to VsyncModeIndexKey.
        /// </summary>
        VSyncModeIndex,
        IsDynamicLODKey,
        FramerateCapIndexKey,
        IsVHSGameplayEffectKey,
        ResolutionScaleLevelKey,
        MusicVolumeLevelKey,
        MainVolumeLevelKey,
        /// <summary>
        /// Maps to UIVolumeKey, the same "UIVolume" string Start reads into uiVolumeLevel.
        /// </summary>
        EffectsVolumeLevelKey,
        IsMusicTrackDetailsEnabledKey
    }

    /// <summary>
    /// Only settings with an enum member can be looked up here; fov and crosshair, for example,
    /// have properties but no member. SelectedLanguageKey, and any number outside the enum, has no
    /// case and reaches the final return, the same result as Undefined.
    /// </summary>
    public static string GetPlayerPrefsKey(PlayerPrefKey prefKey)
    {
        switch (prefKey)
        {
            case PlayerPrefKey.Undefined:
                return "";

            case PlayerPrefKey.SaveFileKey:
                return SaveFileKey;

            case PlayerPrefKey.SoundEnabledKey:
                return SoundEnabledKey;

            case PlayerPrefKey.MusicEnabledKey:
                return MusicEnabledKey;

            case PlayerPrefKey.NotificationsEnabledKey:
                return NotificationsEnabledKey;

            case PlayerPrefKey.IsActionHintsEnabledKey:
                return IsActionHintsEnabledKey;

            case PlayerPrefKey.IsHUDEnabledKey:
                return IsHUDEnabledKey;

            case PlayerPrefKey.IsLevelStatsEnabledKey:
                return IsLevelStatsEnabledKey;

            case PlayerPrefKey.IsMessagesEnabledKey:
                return IsMessagesEnabledKey;

            case PlayerPrefKey.IsTutorialMessagesEnabledKey:
                return IsTutorialMessagesEnabledKey;

            case PlayerPrefKey.IsAutoSwitchingEnabledKey:
                return IsAutoSwitchingEnabledKey;
            case PlayerPrefKey.IsStrafeTiltingEnabledKey:
                return IsStrafeTiltingEnabledKey;
            case PlayerPrefKey.IsWeaponAnimationEnabledKey:
                return IsWeaponAnimationEnabledKey;
            case PlayerPrefKey.IsScreenshakeEnabledEnabledKey:
                return IsScreenshakeEnabledEnabledKey;

            case PlayerPrefKey.FullscreenModeKey:
                return FullscreenModeKey;
            case PlayerPrefKey.VSyncModeIndex:
                return VsyncModeIndexKey;
            case PlayerPrefKey.IsDynamicLODKey:
                return IsDynamicLODKey;
            case PlayerPrefKey.FramerateCapIndexKey:
                return FramerateCapIndexKey;

            case PlayerPrefKey.IsVHSGameplayEffectKey:
                return IsVHSGameplayEffectKey;

            case PlayerPrefKey.ResolutionScaleLevelKey:
                return ResolutionScaleLevelKey;
            
            case PlayerPrefKey.MusicVolumeLevelKey:
                // The enum names end in "LevelKey", while the strings returned are those Start
                // reads for the music and main volume levels.
                return MusicVolumeKey;
            
            case PlayerPrefKey.MainVolumeLevelKey:
                return MainVolumeKey;
            
            case PlayerPrefKey.EffectsVolumeLevelKey:
                return UIVolumeKey;
            
            case PlayerPrefKey.IsMusicTrackDetailsEnabledKey:
                return IsMusicTrackDetailsEnabledKey;
        }

        return "";
    }
}
