/*
 * Resizes a shared render texture from a resolution scale level and a retro mode. It can also
 * pause a camera's rendering by detaching its target texture and lowering its render settings.
 * Start caches the camera's original settings, and UnPauseRenderTexture puts them back.
 */
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Rendering;

public class CameraRenderTextureSetter : MonoBehaviour
{
    [SerializeField]
    private IntVariable resolutionScaleLevel;

    [SerializeField]
    private RenderTexture source;

    [SerializeField] private int retroMode;
    [SerializeField] private bool isMainMenu;
    [SerializeField] private bool isPausesRenderEnabled = true;
    [SerializeField] private bool isPausesRenderingPathEnabled = true;
    [SerializeField] private Camera camera;
    
    
    private RenderingPath cachedRenderingPath;
    private RenderTexture cachedTexture;
    private bool cachedUseOcclusionCulling;
    private DepthTextureMode cachedDepthTextureMode;
    private OpaqueSortMode cachedOpaqueSortMode;

    public void Start()
    {
        // Replaces the serialized camera with the one on this object; if there is none, the field
        // becomes null and both pause methods do nothing.
        camera = GetComponent<Camera>();
        if (camera != null)
        {
            cachedTexture = camera.targetTexture;
            cachedRenderingPath = camera.renderingPath;
            
            cachedUseOcclusionCulling = camera.useOcclusionCulling;
            cachedDepthTextureMode = camera.depthTextureMode;
            cachedOpaqueSortMode = camera.opaqueSortMode;
        }
    }

    public void Set()
    {
        // The texture is released before its size changes and recreated afterwards, so the new
        // width and height take effect.
        source.Release();

        if (retroMode == 0)
        {
            // Level 10 is the base size. Level 12 gives addx 36.6 and addy 19.2, so 503x283, or
            // width (467+36.6)*0.66 = 332 in the main menu.
            float addx = (resolutionScaleLevel.Value - 10) * 18.3f;
            float addy = (resolutionScaleLevel.Value - 10) * 9.6f;
    
            source.width = isMainMenu ? (int)((467f + addx) * 0.66f) : 467 + (int)addx;
            source.height = 264 + (int)addy;
        }
        else
        {
            // Retro sizing grows more slowly: level 12 gives addx 13 and addy 6, so 598x336.
            float addx = (resolutionScaleLevel.Value - 10) * 6.5f;
            float addy = (resolutionScaleLevel.Value - 10) * 3;
    
            source.width = isMainMenu ? (int)((585f + addx) * 0.66f) : 585 + (int)addx;
            source.height = 330 + (int)addy;
        }
        
        source.Create();
    }

    public void PauseRenderTexture()
    {
        if (isPausesRenderEnabled && camera != null)
        {
            camera.targetTexture = null;
        }

        if (isPausesRenderingPathEnabled && camera != null)
        {
            camera.renderingPath = RenderingPath.DeferredShading;
            camera.useOcclusionCulling = false;
            camera.depthTextureMode = DepthTextureMode.None;
            camera.opaqueSortMode = OpaqueSortMode.FrontToBack;
        }
    }

    /// <summary>
    /// Restores only what Start cached; if Start has not run yet, the cached defaults are applied
    /// instead.
    /// </summary>
    public void UnPauseRenderTexture()
    {
        if (isPausesRenderEnabled && camera != null)
        {
            camera.targetTexture = cachedTexture;
        }

        if (isPausesRenderingPathEnabled && camera != null)
        {
            camera.renderingPath = cachedRenderingPath;
            camera.useOcclusionCulling = cachedUseOcclusionCulling;
            camera.depthTextureMode = cachedDepthTextureMode;
            camera.opaqueSortMode = cachedOpaqueSortMode;
        }
    }
}
