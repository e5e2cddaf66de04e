/*
 * Runs the camera's rendered frame through an assigned material each frame, pushing the current
 * intensity and radius onto it first; with no material assigned, the frame is copied through
 * unchanged.
 */
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(Camera))]
public class CustomSSAOEffect : MonoBehaviour
{
    public Material ssaoMaterial;
    [Range(0, 2)] public float intensity = 1.0f;
    [Range(0, 1)] public float radius = 0.3f;

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (ssaoMaterial != null)
        {
            ssaoMaterial.SetFloat("_Intensity", intensity);
            ssaoMaterial.SetFloat("_Radius", radius);
            Graphics.Blit(src, dest, ssaoMaterial);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }
}
