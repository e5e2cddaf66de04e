/*
 * Post-process on a camera that blends the rendered image toward a fog colour by distance, using a
 * shader-built material. The start and end distances and the colour are pushed to the material
 * each frame.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FogFadeEffect : MonoBehaviour
{
    public Shader distanceFadeShader;
    private Material fadeMaterial;
    
    [Range(0, 200)] public float fadeStart = 50;
    [Range(0, 500)] public float fadeEnd = 100;
    public Color fogColor = Color.black;
        
    void OnEnable()
    {
        // Adds the depth flag without clearing any other depth modes already requested.
        GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // The material is built once, the first time a shader is present.
        if (fadeMaterial == null && distanceFadeShader != null)
        {
            fadeMaterial = new Material(distanceFadeShader);
        }
            
        if (fadeMaterial != null)
        {
            fadeMaterial.SetFloat("_FadeStart", fadeStart);
            fadeMaterial.SetFloat("_FadeEnd", fadeEnd);
            fadeMaterial.SetColor("_FogColor", fogColor);
            Graphics.Blit(src, dest, fadeMaterial);
        }
        else
        {
            // Without a shader, the image is copied through unchanged.
            Graphics.Blit(src, dest);
        }
    }
}
