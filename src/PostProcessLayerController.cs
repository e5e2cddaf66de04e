/*
 * Applies the player's graphics options to a post-processing volume when Set is called. The volume
 * is enabled first, and its grain, bloom, ambient-occlusion and colour-grading settings are
 * fetched. Each setting that exists in the profile is then driven by a shared bool or int
 * variable, and any setting the profile lacks is skipped.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessLayerController : MonoBehaviour
{
    [SerializeField] PostProcessVolume volume;
    [SerializeField] private BoolVariable isGrainEffect, isGlow, isAmbientOcclusion;
    [SerializeField] private IntVariable colorCorrectionLevel, brightnessLevel;

    private Bloom bloomLayer = null;
    private Grain grainLayer = null;
    private AmbientOcclusion ambientOcclusionLayer;
    private ColorGrading colorGrading;
    /// <summary>
    /// Call this again after an option variable changes, because values are only copied across here
    /// and never watched.
    /// </summary>
    public void Set()
    {
        volume.enabled = true;
        volume.profile.TryGetSettings(out grainLayer);
        volume.profile.TryGetSettings(out bloomLayer);
        volume.profile.TryGetSettings(out ambientOcclusionLayer);
        volume.profile.TryGetSettings(out colorGrading);

        if (grainLayer != null) grainLayer.active = isGrainEffect.Value;
        if (bloomLayer != null) bloomLayer.active = isGlow.Value;
        if (ambientOcclusionLayer != null) ambientOcclusionLayer.active = isAmbientOcclusion.Value;
        
        if (colorGrading != null)
        {
            // Colour level -2 maps to saturation -100, -1 maps to -43, and 0 maps to -10. Any
            // other value, including positive or below -2, maps to 40.
            switch (colorCorrectionLevel.Value)
        {
            case -2:
                colorGrading.saturation.value = -100;
                break;
            case -1:
                colorGrading.saturation.value = -43;
                break;
            case 0:
                colorGrading.saturation.value = -10;
                break;
            default:
                colorGrading.saturation.value = 40;
                break;
        }
        // This simplifies to 0.22 + 0.04 × (brightness − 10): a brightness of 10 gives a gamma w
        // of 0.22, and a brightness of 15 gives 0.42.
        colorGrading.gamma.value.w = 0.46f + 0.04f * (brightnessLevel.Value -10) - 0.24f;
        // Brightness 10 is neutral contrast, so a brightness of 15 raises contrast by 5.
        colorGrading.contrast.value = (brightnessLevel.Value-10);
        }
    }
}
