/*
 * Builds the video options popup: it shows each setting's current value on its button and binds
 * click handlers that step that value through a fixed cycle. Each handler updates a shared
 * scriptable-object variable and saves it through PlayerPrefsController. Some handlers also push
 * the value into Unity's Screen, QualitySettings or Application. Every handler ends by calling Set
 * again, so labels and handlers are rebuilt from the new state. Set must run once to fill the
 * popup, and clicks keep it current after that. Resolution choice walks Screen.resolutions through
 * GetNextResolution, which wraps an out-of-range index to the other end of the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Engine.UI;
using ScriptableObjectArchitecture;


public class VideoOptionsPopupSetter : BasicPopupSetter
{
    /// <summary>
    /// Window mode index: 0 is exclusive fullscreen, 1 is a fullscreen window and 2 is windowed.
    /// Any other value is shown and applied as a fullscreen window.
    /// </summary>
    [SerializeField]
    private IntVariable fullscreenMode = null;
    [SerializeField]
    private BoolVariable isDynamicLOD = null;
    /// <summary>
    /// Colour correction step, cycled from -2 up to 1 and then back to -2 by the button handler.
    /// </summary>
    [SerializeField]
    private IntVariable collorCorrectionIndex = null;
    [SerializeField]
    private BoolVariable isVHSGameplayEffect = null;
    [SerializeField]
    private BoolVariable isGrainEffect = null;
    [SerializeField]
    private BoolVariable isAmbientOcclusion = null;
    [SerializeField]
    private BoolVariable isGlowEffect = null;
    [SerializeField]
    private BoolVariable isShadowsEnabled = null;
    /// <summary>
    /// Resolution scale step; the arrow handlers keep it within 0..20 and wrap it past either end.
    /// </summary>
    [SerializeField]
    private IntVariable resolutionScaleLevel = null;
    /// <summary>
    /// Brightness step, kept within 0..20 by the same wrapping as the resolution scale.
    /// </summary>
    [SerializeField]
    private IntVariable brightnessLevel = null;
    [Space]
    [SerializeField]
    private IntVariable selectedResolutionIndex = null;
    [SerializeField]
    private IntVariable framerateCapIndex = null;
    [SerializeField]
    private IntVariable qualityIndex = null;
    /// <summary>
    /// Used directly as QualitySettings.vSyncCount, so 0, 1 and 2 mean no sync, every vertical
    /// blank and every second blank.
    /// </summary>
    [SerializeField]
    private IntVariable vsyncModeIndex = null;
    [Space]
    [SerializeField]
    private SaveItem fullscreenButton = null;
    [SerializeField]
    private SaveItem qualityButton = null;
    [SerializeField]
    private SaveItem framerateButton = null;
    [SerializeField]
    private SaveItem vsyncButton = null;
    [SerializeField]
    private SaveItem resolutionButton_left = null;
    [SerializeField]
    private SaveItem resolutionButton_right = null;
    [SerializeField]
    private SaveItem dynamicLODButton = null;
    [SerializeField]
    private SaveItem collorCorrectionButton = null;
    [SerializeField]
    private SaveItem vhsEffectButton = null;
    [SerializeField]
    private SaveItem grainEffectButton = null;
    [SerializeField]
    private SaveItem ambientOcclusionButton = null;
    [SerializeField]
    private SaveItem glowButton = null;
    [SerializeField]
    private SaveItem shadowsButton = null;
    [SerializeField]
    private SaveItem resolutionScaleButton_Left = null;
    [SerializeField]
    private SaveItem resolutionScaleButton_Right = null;
    [SerializeField]
    private Doozy.Engine.Progress.Progressor resolutionScaleProgressor = null;
    [SerializeField]
    private SaveItem brightnessButton_Left = null;
    [SerializeField]
    private SaveItem brightnessButton_Right = null;
    [SerializeField]
    private Doozy.Engine.Progress.Progressor brightnessProgressor = null;
    [SerializeField]
    private Text resolutionText = null;

    //==================================================
    public void Set()
    {
        // Maps the 0..20 step onto the progressor's 0..1 range; for example, level 10 gives 10 /
        // 20 = 0.5.
        resolutionScaleProgressor.SetValue((float)resolutionScaleLevel.Value / (float)20);
        brightnessProgressor.SetValue((float)brightnessLevel.Value / (float)20);
        string _label = string.Empty;
        switch (fullscreenMode.Value)                                                              
        {
            case 0 :
            _label = I2.Loc.LocalizationManager.GetTranslation("WINDOW_MODE_EXCLUSIVE_FULLSCREEN").ToUpper();
            break;
            case 1 :
            _label = I2.Loc.LocalizationManager.GetTranslation("WINDOW_MODE_FULLSCREEN").ToUpper();
            break;
            case 2 :
            _label = I2.Loc.LocalizationManager.GetTranslation("WINDOW_MODE_WINDOWED").ToUpper();
            break;
            default :
            _label = I2.Loc.LocalizationManager.GetTranslation("WINDOW_MODE_FULLSCREEN").ToUpper();
            break;
        }
        // The handler reads fullscreenMode at click time, not the value captured when Set built
        // the label.
        fullscreenButton?.Set(labelText: string.Empty, valueText: _label, buttonAction: () => 
        {
            // Advances the mode and wraps it; from 2 the value becomes 3 and is then reset to 0.
            fullscreenMode.Value = fullscreenMode.Value + 1;
            if (fullscreenMode.Value > 2)
            {
                fullscreenMode.Value = 0;
            }
            // The new mode is saved before it is applied, so the stored value matches even if the
            // later switch falls to its default.
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.FullscreenModeKey, fullscreenMode.Value);
            switch (fullscreenMode.Value)                                                                    
            {
                case 0 :
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                break;
                case 1 :
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
                case 2 :
                Screen.fullScreenMode = FullScreenMode.Windowed;
                break;
                default :
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
            }
            // Re-running Set refreshes this button's label and every other label from the updated
            // variables.
            Set();
        }, labelAction: null);       

        // Toggles the flag and saves it; nothing in this handler applies the VHS effect itself.
        vhsEffectButton?.Set(labelText: string.Empty, valueText: isVHSGameplayEffect.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), buttonAction: ()=>
        {
            isVHSGameplayEffect.Value = !isVHSGameplayEffect.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsVHSGameplayEffectKey, isVHSGameplayEffect.Value);
            Set();
        }, labelAction: null);

        grainEffectButton?.Set(labelText: string.Empty, valueText: isGrainEffect.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), buttonAction: ()=>
        {
            isGrainEffect.Value = !isGrainEffect.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsGrainEffectKey, isGrainEffect.Value);
            Set();
        }, labelAction: null);

        ambientOcclusionButton?.Set(labelText: string.Empty, valueText: isAmbientOcclusion.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), buttonAction: ()=>
        {
            isAmbientOcclusion.Value = !isAmbientOcclusion.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsAmbientOcclusionKey, isAmbientOcclusion.Value);
            Set();
        }, labelAction: null);

        glowButton?.Set(labelText: string.Empty, valueText: isGlowEffect.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), buttonAction: ()=>
        {
            isGlowEffect.Value = !isGlowEffect.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsGlowKey, isGlowEffect.Value);
            Set();
        }, labelAction: null);

        shadowsButton?.Set(labelText: string.Empty, valueText: isShadowsEnabled.Value ? I2.Loc.LocalizationManager.GetTranslation("ON").ToUpper() : I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper(), buttonAction: ()=>
        {
            isShadowsEnabled.Value = !isShadowsEnabled.Value;
            PlayerPrefsController.SetBoolValue(PlayerPrefsKeys.IsShadowsEnabledKey, isShadowsEnabled.Value);

            // When shadows are enabled, Unity's shadow quality is set to hard shadows only; when
            // disabled, shadows are turned off.
            QualitySettings.shadows = isShadowsEnabled.Value? ShadowQuality.HardOnly : ShadowQuality.Disable;
            Set();
        }, labelAction: null);


        resolutionScaleButton_Left?.Set(labelText: string.Empty, valueText: string.Empty, buttonAction: ()=>
        {
            // Steps the scale down and wraps it; from 0 the value becomes -1 and is then set to
            // 20.
            resolutionScaleLevel.Value = resolutionScaleLevel.Value-1;
            if (resolutionScaleLevel.Value < 0)
            {
                resolutionScaleLevel.Value = 20;
            }
            resolutionScaleProgressor.SetValue((float)resolutionScaleLevel.Value / (float)10);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.ResolutionScaleLevelKey, resolutionScaleLevel.Value);
            Set();
        }, labelAction: null);

        resolutionScaleButton_Right?.Set(labelText: string.Empty, valueText: string.Empty, buttonAction: ()=>
        {
            // Steps the scale up and wraps it; from 20 the value becomes 21 and is then reset to
            // 0.
            resolutionScaleLevel.Value = resolutionScaleLevel.Value+1;
            if (resolutionScaleLevel.Value > 20)
            {
                resolutionScaleLevel.Value = 0;
            }
            resolutionScaleProgressor.SetValue((float)resolutionScaleLevel.Value / (float)10);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.ResolutionScaleLevelKey, resolutionScaleLevel.Value);
            Set();
        }, labelAction: null);

        ///brightness
        brightnessButton_Left?.Set(labelText: string.Empty, valueText: string.Empty, buttonAction: ()=>
        {
            // Same downward wrap as the resolution scale, from 0 to 20.
            brightnessLevel.Value = brightnessLevel.Value-1;
            if (brightnessLevel.Value < 0)
            {
                brightnessLevel.Value = 20;
            }
            brightnessProgressor.SetValue((float)brightnessLevel.Value / (float)10);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.BrightnessLevelKey, brightnessLevel.Value);
            Set();
        }, labelAction: null);

        brightnessButton_Right?.Set(labelText: string.Empty, valueText: string.Empty, buttonAction: ()=>
        {
            // Same upward wrap as the resolution scale, from 20 to 0.
            brightnessLevel.Value = brightnessLevel.Value+1;
            if (brightnessLevel.Value > 20)
            {
                brightnessLevel.Value = 0;
            }
            brightnessProgressor.SetValue((float)brightnessLevel.Value / (float)10);
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.BrightnessLevelKey, brightnessLevel.Value);
            Set();
        }, labelAction: null);

        // Resolves the stored index to an actual resolution for display only; the stored index
        // itself is not rewritten here.
        Resolution _nextResolution = GetNextResolution(selectedResolutionIndex.Value, out int _nextResolutionIndex);
        // Builds text such as "1920x1080 [60Hz]" from the resolved entry.
        string _resolutionString = _nextResolution.width + "x" + _nextResolution.height + " [" + _nextResolution.refreshRate + "Hz]";
        resolutionText.text = _resolutionString;
        resolutionButton_left?.Set(labelText: string.Empty, valueText: _resolutionString, buttonAction: ()=>
        {
            // Moves one entry back; from index 0 this asks for -1, which GetNextResolution wraps
            // to the last resolution.
            int currentResoultionIndex = selectedResolutionIndex.Value - 1;
            Resolution resolutionLeft = GetNextResolution(currentResoultionIndex, out int resolutionLeftIndex);
            // Stores the wrapped index, so the variable always holds a valid position after a
            // click.
            selectedResolutionIndex.Value = resolutionLeftIndex;

            // Uses the same window-mode mapping as the fullscreen button, so a resolution change
            // keeps the current mode.
            FullScreenMode fullScreenModeOut = FullScreenMode.FullScreenWindow;
            switch (fullscreenMode.Value)                                                                    
            {
                case 0 :
                fullScreenModeOut = FullScreenMode.ExclusiveFullScreen;
                break;
                case 1 :
                fullScreenModeOut = FullScreenMode.FullScreenWindow;
                break;
                case 2 :
                fullScreenModeOut = FullScreenMode.Windowed;
                break;
                default :
                fullScreenModeOut = FullScreenMode.FullScreenWindow;
                break;
            }
            // Applies the new size, mode and refresh rate together in a single
            // Screen.SetResolution call.
            Screen.SetResolution(resolutionLeft.width, resolutionLeft.height, fullScreenModeOut, resolutionLeft.refreshRate);
            Set();
        }, labelAction: null);
        
        resolutionButton_right?.Set(labelText: string.Empty, valueText: _resolutionString, buttonAction: ()=>
        {
            // Moves one entry forward; past the last entry, GetNextResolution wraps to index 0.
            int currentResoultionIndex = selectedResolutionIndex.Value + 1;
            Resolution resolutionRight = GetNextResolution(currentResoultionIndex, out int resolutionRightIndex);
            selectedResolutionIndex.Value = resolutionRightIndex;

            FullScreenMode fullScreenModeOut = FullScreenMode.FullScreenWindow;
            switch (fullscreenMode.Value)                                                                    
            {
                case 0 :
                fullScreenModeOut = FullScreenMode.ExclusiveFullScreen;
                break;
                case 1 :
                fullScreenModeOut = FullScreenMode.FullScreenWindow;
                break;
                case 2 :
                fullScreenModeOut = FullScreenMode.Windowed;
                break;
                case 3 :
                fullScreenModeOut = FullScreenMode.Windowed;
                break;
                default :
                fullScreenModeOut = FullScreenMode.FullScreenWindow;
                break;
            }
            
            Screen.SetResolution(resolutionRight.width, resolutionRight.height, fullScreenModeOut, resolutionRight.refreshRate);
            Set();
        }, labelAction: null);

        // Maps -2 to grayscale, -1 to cold and 0 to standard. Any other value, including 1, is
        // labelled warm.
        string collorCorrectText = string.Empty;
        switch (collorCorrectionIndex.Value) 
        {
            case -2 :
            collorCorrectText = I2.Loc.LocalizationManager.GetTranslation("GRAYSCALE").ToUpper();
            break;
            case -1 :
            collorCorrectText = I2.Loc.LocalizationManager.GetTranslation("COLD").ToUpper();
            break;
            case 0 :
            collorCorrectText = I2.Loc.LocalizationManager.GetTranslation("STANDARD").ToUpper();
            break;
            default :
            collorCorrectText = I2.Loc.LocalizationManager.GetTranslation("WARM").ToUpper();
            break;
        }

        collorCorrectionButton?.Set(labelText: string.Empty, valueText: collorCorrectText, buttonAction: ()=>
        {
            // Cycles the value -2, -1, 0, 1; from 1 it becomes 2 and is then reset to -2.
            collorCorrectionIndex.Value = collorCorrectionIndex.Value+1;
            if (collorCorrectionIndex.Value > 1)
            {
                collorCorrectionIndex.Value = -2;
            }
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.ColorCorrectionLevelkey, collorCorrectionIndex.Value);
            Set();
        }, labelAction: null);

        // Cap labels are plain numbers, and only the "off" case goes through localization.
        string framerateText = string.Empty;
        switch (framerateCapIndex.Value) 
        {
            case 0 :
            framerateText = I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper();
            break;
            case 1 :
            framerateText = 30.ToString();
            break;
            case 2 :
            framerateText = 60.ToString();
            break;
            case 3 :
            framerateText = 120.ToString();
            break;
            default :
            framerateText = 60.ToString();
            break;
        }
        framerateButton?.Set(labelText: string.Empty, valueText: framerateText, buttonAction: ()=>
        {
            // Cycles the index 0 to 3 and wraps back to 0.
            framerateCapIndex.Value = framerateCapIndex.Value+1;
            if (framerateCapIndex.Value > 3)
            {
                framerateCapIndex.Value = 0;
            }
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.FramerateCapIndexKey, framerateCapIndex.Value);
            switch (framerateCapIndex.Value)                                                                    
            {
                case 0 :
                    // A target frame rate of -1 removes the cap and leaves the platform default.
                    Application.targetFrameRate = -1;
                break;
                case 1 :
                    Application.targetFrameRate = 30;
                break;
                case 2 :
                    Application.targetFrameRate = 60;
                break;
                case 3 :
                    Application.targetFrameRate = 120;
                break;
                default :
                    Application.targetFrameRate = 60;
                break;
            }
            Set();
        }, labelAction: null);

        // The two sync modes show fixed upper-case text rather than a localized string.
        string vsyncText = string.Empty;
        switch (vsyncModeIndex.Value) 
        {
            case 0 :
            vsyncText = I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper();
            break;
            case 1 :
            vsyncText = "VBlank".ToUpper();
            break;
            case 2 :
            vsyncText = "Second_VBlank".ToUpper();
            break;
            default :
            vsyncText = I2.Loc.LocalizationManager.GetTranslation("OFF").ToUpper();
            break;
        }
        vsyncButton?.Set(labelText: string.Empty, valueText: vsyncText, buttonAction: ()=>
        {
            vsyncModeIndex.Value = vsyncModeIndex.Value+1;
            if (vsyncModeIndex.Value > 2)
            {
                vsyncModeIndex.Value = 0;
            }
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.VsyncModeIndexKey, vsyncModeIndex.Value);
            // The index is written straight to QualitySettings.vSyncCount, so the index and the
            // actual sync setting stay identical.
            QualitySettings.vSyncCount = vsyncModeIndex.Value;
            Set();
        }, labelAction: null);

        string _levelText = string.Empty;
        switch (qualityIndex.Value)                                               
        {
            case 0 :
            _levelText = I2.Loc.LocalizationManager.GetTranslation("QUALITY_LOW").ToUpper();
            break;
            case 1 :
            _levelText = I2.Loc.LocalizationManager.GetTranslation("QUALITY_MEDIUM").ToUpper();
            break;
            case 2 :
            _levelText = I2.Loc.LocalizationManager.GetTranslation("QUALITY_HIGH").ToUpper();
            break;
            case 3 :
            _levelText = I2.Loc.LocalizationManager.GetTranslation("QUALITY_VERY_HIGH").ToUpper();
            break;
            default :
            _levelText = I2.Loc.LocalizationManager.GetTranslation("QUALITY_HIGH").ToUpper();
            break;
        }

        qualityButton?.Set(labelText: string.Empty, valueText: _levelText, buttonAction: ()=>
        {
            // The handler cycles the index 0, 1, 2; it wraps as soon as the value passes 2.
            qualityIndex.Value = qualityIndex.Value+1;
            if (qualityIndex.Value > 2)
            {
                qualityIndex.Value = 0;
            }
            PlayerPrefsController.SetIntValue(PlayerPrefsKeys.QualityLevelKey, qualityIndex.Value);
            // The second argument asks Unity to apply expensive changes as well, such as
            // anti-aliasing, immediately.
            QualitySettings.SetQualityLevel(qualityIndex.Value, true);
            // Unity quality levels carry their own vSync setting, so the user's choice is applied
            // again after switching levels.
            QualitySettings.vSyncCount = vsyncModeIndex.Value;
            Set();
        }, labelAction: null);
    }
    /// <summary>
    /// Returns the resolution at index, or the wrapped entry when index is out of range, and
    /// reports the index actually used. For example, with 5 resolutions, 5 gives index 0 and -1
    /// gives index 4. Screen.resolutions needs at least one entry, because element 0 or the last
    /// element is read in every branch.
    /// </summary>
    private Resolution GetNextResolution(int index, out int outIndex)
    {
        Resolution[] resolutions = Screen.resolutions;
        if(index>=resolutions.Length)
        {
            outIndex = 0;
            return resolutions[0];
        }
        if(index<0)
        {
            outIndex = resolutions.Length-1;
            return resolutions[resolutions.Length-1];
        }
        outIndex = index;
        return resolutions[index];
    }
}
