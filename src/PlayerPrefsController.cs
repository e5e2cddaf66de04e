/*
 * Loads every saved player setting at startup and applies the ones the engine needs right away.
 * Start first makes sure the save folder under the user's Documents exists. It then starts the
 * FBPP store with a file name tied to the Steam user, and only after that reads each setting
 * through GetBoolValue and GetIntValue into the shared variable assets. After loading, it turns
 * the stored indices for fullscreen mode, frame cap, quality, vsync and shadows into Screen,
 * Application and QualitySettings values, and sets the localization language. The static getters
 * and setters share one encoding: booleans are stored as the ints 1 and 0, and the language is
 * stored as a string under "LANG".
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;

public class PlayerPrefsController : MonoBehaviour
{
    /// <summary>
    /// Every field here is a shared variable asset assigned in the Inspector. Start overwrites the
    /// Value of each one, from the save, from a default or from the screen, so a value typed into
    /// the asset in the editor does not last into play.
    /// </summary>
    [BackgroundColorELVARO(0f, 0f, 1f, 1f)] [SerializeField]
    private BoolVariable isHUDEnabled;

    [SerializeField] private BoolVariable isMessageEnabled;
    [SerializeField] private BoolVariable isLevelStatsEnabled;
    [SerializeField] private BoolVariable isDinoStatsEnabled;
    [SerializeField] private BoolVariable isCrosshairEnabled;
    [SerializeField] private BoolVariable isComboStatsEnabled;
    [SerializeField] private BoolVariable isActionHintsEnabled;

    [SerializeField] private BoolVariable isTutorialMessageEnabled;
    [SerializeField] private BoolVariable isAutoSwitchingEnabled;

    [SerializeField] private BoolVariable isSwitchingEmptyWeaponEnabledKey;
    [SerializeField] private BoolVariable isEndlessModeHintEnabled;
    [SerializeField] private BoolVariable isChallengesHintEnabled;

    // --- VIDEO:GAMEPLAY
    [SerializeField] private BoolVariable isStrafeTiltingEnabled;
    [SerializeField] private BoolVariable IsWeaponAnimationEnabled;
    [SerializeField] private BoolVariable isScreenshakeEnabled;
    [SerializeField] private BoolVariable isFlashlightRotateEffectEnabled;
    [SerializeField] private BoolVariable isShowDeadEnemiesEnabled;
    // ---

    // --- VIDEO:GENERAL
    [SerializeField] private IntVariable fullscreenMode;
    /// <summary>
    /// Index from 0 to 3 that the switch in Start turns into a frame rate; any other number is
    /// treated as 60.
    /// </summary>
    [SerializeField] private IntVariable framerateCapIndex;
    /// <summary>
    /// Index from 0 to 2 that Start copies straight into QualitySettings.vSyncCount; any other
    /// number gives 0.
    /// </summary>
    [SerializeField] private IntVariable vsyncModeIndex;
    [SerializeField] private BoolVariable isDynamicLOD;

    [SerializeField] private BoolVariable isVHSGameplayEffect;
    [SerializeField] private BoolVariable isGrainEffect;
    [SerializeField] private BoolVariable isAmbientOcclusionEnabled;
    [SerializeField] private BoolVariable isGlowEffectEnabled;
    [SerializeField] private BoolVariable isShadowsEnabled;
    /// <summary>
    /// Loaded as plain levels (defaults 17 and 12); this class only stores them and does not apply
    /// them to the renderer.
    /// </summary>
    [SerializeField] private IntVariable resolutionScaleLevel;
    [SerializeField] private IntVariable brightnessLevel;
    [SerializeField] private BoolVariable isMusicTrackDetailsEnabled;
    // ---

    // --- CONTROLS:MOUSE
    [SerializeField] private BoolVariable isInvertXAxisEnabled;
    [SerializeField] private BoolVariable isInvertYAxisEnabled;
    [SerializeField] private BoolVariable isInvertMouseWheelEnabled;
    [SerializeField] private IntVariable xAxisSensitivityLevel;
    [SerializeField] private IntVariable yAxisSensitivityLevel;
    [SerializeField] private IntVariable fovValue;
    [SerializeField] private IntVariable colorCorrectionLevel;
    // ---

    // --- AUDIO
    [SerializeField] private IntVariable musicVolumeLevel;
    [SerializeField] private IntVariable mainVolumeLevel;
    [SerializeField] private IntVariable uiVolumeLevel;
    [SerializeField] private IntVariable voiceVolumeLevel;
    // ---

    [SerializeField] private IntVariable selectedResolutionIndex;

    /// <summary>
    /// Index into the QualitySettings levels, applied in Start with SetQualityLevel.
    /// </summary>
    [SerializeField] private IntVariable qualityIndex;
    /// <summary>
    /// Holds a language code such as "en" or "zh-CN", as returned by GetLanguage.
    /// </summary>
    [SerializeField] private StringVariable languageTag;


    /// <summary>
    /// The order of steps matters: FBPP.Start must run before any Get call, because every read goes
    /// through FBPP.
    /// </summary>
    public void Start()
    {
        // Path to the save
        var dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/DinoTrauma";

        // Check that the directory exists, and create it, if its not
        if (!System.IO.Directory.Exists(dataPath))
            System.IO.Directory.CreateDirectory(dataPath);

        // Runs after the directory check because SaveFilePath points into that folder. GetSaveName
        // supplies a per-account file name, so each Steam account reads its own settings.
        FBPP.Start(new FBPPConfig
        {
            SaveFileName = GetSaveName(),
            AutoSaveData = true,
            ScrambleSaveData = true,
            SaveFilePath = dataPath
        });

        // --- HUD

        isHUDEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsHUDEnabledKey, true);
        // The second argument is used only when the key was never saved, so a stored 0 still wins
        // over a default of true.
        isMessageEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsMessagesEnabledKey, true);
        isLevelStatsEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsLevelStatsEnabledKey, false);
        isDinoStatsEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsDinoStatsEnabledKey, false);
        isCrosshairEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsCrosshairEnabledKey, true);
        isComboStatsEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsComboStatsEnabledKey, true);
        isActionHintsEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsActionHintsEnabledKey, true);
        isTutorialMessageEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsTutorialMessagesEnabledKey, true);
        isAutoSwitchingEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsAutoSwitchingEnabledKey, true);
        isEndlessModeHintEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsEndlessModeHintEnabledKey, true);
        isChallengesHintEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsChallengesHintEnabledKey, true);

        // --- GAMEPLAY

        isSwitchingEmptyWeaponEnabledKey.Value = GetBoolValue(PlayerPrefsKeys.IsSwitchingEmptyWeaponEnabledKey, true);


        // --- VIDEO

        isFlashlightRotateEffectEnabled.Value =
            GetBoolValue(PlayerPrefsKeys.IsFlashlightRotateEffectEnabledKey, false);
        isShowDeadEnemiesEnabled.Value =
            GetBoolValue(PlayerPrefsKeys.IsShowDeadEnemiesEnabledEnabledKey, false);
        isStrafeTiltingEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsStrafeTiltingEnabledKey, true);
        IsWeaponAnimationEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsWeaponAnimationEnabledKey, true);
        isScreenshakeEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsScreenshakeEnabledEnabledKey, true);
        isVHSGameplayEffect.Value = GetBoolValue(PlayerPrefsKeys.IsVHSGameplayEffectKey, false);
        isGrainEffect.Value = GetBoolValue(PlayerPrefsKeys.IsGrainEffectKey, true);
        isAmbientOcclusionEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsAmbientOcclusionKey, true);
        isGlowEffectEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsGlowKey, true);
        isShadowsEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsShadowsEnabledKey, true);

        fullscreenMode.Value = GetIntValue(PlayerPrefsKeys.FullscreenModeKey, 1);
        vsyncModeIndex.Value = GetIntValue(PlayerPrefsKeys.VsyncModeIndexKey, 0);
        // Set to false on every start; nothing stored under IsDynamicLODKey is read here.
        isDynamicLOD.Value = false;
        resolutionScaleLevel.Value = GetIntValue(PlayerPrefsKeys.ResolutionScaleLevelKey, 17);

        brightnessLevel.Value = GetIntValue(PlayerPrefsKeys.BrightnessLevelKey, 12);

        colorCorrectionLevel.Value = GetIntValue(PlayerPrefsKeys.ColorCorrectionLevelkey, 0);

        // --- AUDIO

        musicVolumeLevel.Value = GetIntValue(PlayerPrefsKeys.MusicVolumeKey, 10);
        mainVolumeLevel.Value = GetIntValue(PlayerPrefsKeys.MainVolumeKey, 10);
        uiVolumeLevel.Value = GetIntValue(PlayerPrefsKeys.UIVolumeKey, 10);
        voiceVolumeLevel.Value = GetIntValue(PlayerPrefsKeys.VoiceVolumeKey, 10);

        isMusicTrackDetailsEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsMusicTrackDetailsEnabledKey, false);

        // --- CONTROLS:MOUSE

        fovValue.Value = GetIntValue(PlayerPrefsKeys.FovValueKey, 65);
        isInvertXAxisEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsInvertXAxisEnabledKey, false);
        isInvertYAxisEnabled.Value = GetBoolValue(PlayerPrefsKeys.IsInvertYAxisEnabledKey, false);
        isInvertMouseWheelEnabled.Value = GetBoolValue(PlayerPrefsKeys.isInvertMouseWheelEnabledKey, false);
        // X and Y are read under separate keys, each defaulting to 15, so the two axes can differ.
        xAxisSensitivityLevel.Value = GetIntValue(PlayerPrefsKeys.X_AxisSensitivityKey, 15);

        yAxisSensitivityLevel.Value = GetIntValue(PlayerPrefsKeys.Y_AxisSensitivityKey, 15);

        // A stored 0 gives exclusive fullscreen, 1 a borderless fullscreen window and 2 windowed.
        // Any other number, such as 5 or -1, falls to FullScreenWindow, the same as the default 1.
        switch (fullscreenMode.Value)
        {
            case 0:
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                break;
            case 1:
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
            case 2:
                Screen.fullScreenMode = FullScreenMode.Windowed;
                break;

            default:
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
        }

        // Read just before it is applied. The default index 2 gives a cap of 60.
        framerateCapIndex.Value = GetIntValue(PlayerPrefsKeys.FramerateCapIndexKey, 2);
        // Index 0 sets -1, Unity's platform default rate. Indices 1, 2 and 3 give 30, 60 and 120,
        // and anything else gives 60. Unity ignores targetFrameRate while vSyncCount is nonzero,
        // so with a vsync index of 1 or 2 this cap has no effect.
        switch (framerateCapIndex.Value)
        {
            case 0:
                Application.targetFrameRate = -1;
                break;
            case 1:
                Application.targetFrameRate = 30;
                break;
            case 2:
                Application.targetFrameRate = 60;
                break;
            case 3:
                Application.targetFrameRate = 120;
                break;
            default:
                Application.targetFrameRate = 60;
                break;
        }

        // Not read from the save. This is the position of the display mode the screen is running
        // now within Screen.resolutions.
        selectedResolutionIndex.Value = GetCurrentResolutionIndex();

        // The default is the level the project is on now, so a first run keeps it. Passing true
        // also applies the expensive changes.
        qualityIndex.Value = GetIntValue(PlayerPrefsKeys.QualityLevelKey, QualitySettings.GetQualityLevel());
        QualitySettings.SetQualityLevel(qualityIndex.Value, true);

        languageTag.Value = GetLanguage();

        // Kept after SetQualityLevel, because switching the quality level applies that level's own
        // vSyncCount and shadow setting. Run earlier, this choice and the shadow choice below
        // would be overwritten.
        switch (vsyncModeIndex.Value)
        {
            case 0:
                QualitySettings.vSyncCount = 0;
                break;
            case 1:
                QualitySettings.vSyncCount = 1;
                break;
            case 2:
                QualitySettings.vSyncCount = 2;
                break;

            default:
                QualitySettings.vSyncCount = 0;
                break;
        }

        // There are only two outcomes, hard shadows or none; the toggle never selects soft
        // shadows.
        if (isShadowsEnabled.Value)
        {
            QualitySettings.shadows = ShadowQuality.HardOnly;
        }
        else
        {
            QualitySettings.shadows = ShadowQuality.Disable;
        }

        // Last, so languageTag already holds the saved or Steam-derived code.
        LocalizationManager.CurrentLanguageCode = languageTag.Value;
    }

    /// <summary>
    /// When Steam is initialized the name embeds the account's Steam ID, as in
    /// "dino_trauma_&lt;id&gt;_save.sav". Otherwise every user shares the default file.
    /// </summary>
    private string GetSaveName()
    {
        if (SteamManager.Initialized)
        {
            return "dino_trauma_" + Steamworks.SteamUser.GetSteamID().ToString() + "_save.sav";
        }
        else
        {
            return "dino_trauma_default_save.sav";
        }
    }

    /// <summary>
    /// Only a stored 1 yields true; any other stored int, such as 0, 2 or -1, yields false.
    /// defaultVal is returned only when the key is absent. This matches the 1/0 written by
    /// SetBoolValue.
    /// </summary>
    public static bool GetBoolValue(string key, bool defaultVal)
    {
        if (FBPP.HasKey(key))
        {
            var intValue = FBPP.GetInt(key, 0);
            switch (intValue)
            {
                case 1:
                    return true;

                default:
                    return false;
            }
        }

        return defaultVal;
    }

    /// <summary>
    /// The stored value is returned with no range check; the switches in Start map out-of-range
    /// indices to fallbacks.
    /// </summary>
    public static int GetIntValue(string key, int defaultVal)
    {
        if (FBPP.HasKey(key))
        {
            return FBPP.GetInt(key, 0);
        }

        return defaultVal;
    }

    /// <summary>
    /// Once SetLanguage has written "LANG", that stored value is returned and Steam is no longer
    /// consulted. Otherwise Steam's language name is mapped to a code, for example "schinese"
    /// becomes "zh-CN" and "koreana" becomes "ko". Any unlisted name gives "en".
    /// </summary>
    public static string GetLanguage()
    {
        if (FBPP.HasKey("LANG"))
        {
            return FBPP.GetString("LANG", "");
        }

        switch (Steamworks.SteamApps.GetCurrentGameLanguage())
        {
            case "english":
                return "en";
            case "french":
                return "fr";
            case "italian":
                return "it";
            case "polish":
                return "pl";
            case "russian":
                return "ru";
            case "ukrainian":
                return "uk";
            case "spanish":
                return "es";
            case "german":
                return "de";
            case "koreana":
                return "ko";
            case "hungarian":
                return "hu";
            case "japanese":
                return "ja";
            case "schinese":
                return "zh-CN";
            default:
                return "en";
        }
    }

    /// <summary>
    /// Writes the same "LANG" key that GetLanguage reads. It changes neither languageTag nor
    /// LocalizationManager, so the value only matters on the next GetLanguage call.
    /// </summary>
    public static void SetLanguage(string languageKey)
    {
        FBPP.SetString("LANG", languageKey);
    }

    /// <summary>
    /// Stores true as 1 and false as 0, which GetBoolValue reads back.
    /// </summary>
    public static void SetBoolValue(string key, bool value)
    {
        FBPP.SetInt(key, value ? 1 : 0);
    }

    public static void SetIntValue(string key, int value)
    {
        FBPP.SetInt(key, value);
    }

    /// <summary>
    /// Scans for an entry matching the current width, height and refresh rate exactly. With no
    /// match, or an empty list, it returns 0, which looks the same as a match on the first entry.
    /// </summary>
    public static int GetCurrentResolutionIndex()
    {
        var currentResolutions = Screen.resolutions;
        for (var i = 0; i < currentResolutions.Length; i++)
        {
            if (currentResolutions[i].width == Screen.currentResolution.width)
            {
                if (currentResolutions[i].height == Screen.currentResolution.height)
                {
                    if (currentResolutions[i].refreshRate == Screen.currentResolution.refreshRate)
                    {
                        return i;
                    }
                }
            }
        }

        return 0;
    }
}
