/*
 * Distorts the camera's frame with a liquid-wave material. Awake creates that material from a
 * shader found by name, and each render pushes the current frequency, scale and amplitude fields
 * to it before blitting the frame.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PostRendererUnderwater : MonoBehaviour
{
    public Material _material;
    [SerializeField] private float intensity, scale, amplitude;
    [SerializeField] private Texture _tex;
    [SerializeField] private RenderTexture source;

    void Awake()
    {
        // Shader.Find only locates shaders that are included in the build.
        _material = new Material(Shader.Find("Unlit/QuakeLiquid"));
        _material.SetTexture("Texture", _tex);
        _material.SetFloat("Wave Frequency", intensity);
        _material.SetFloat("Wave Scale", scale);
        _material.SetFloat("Wave Amplitude", amplitude);
    }

    public void OnRenderImage(RenderTexture source, RenderTexture destination) //Метод для постэффектов: отрисовка материалом _material кадра source в инструмент отрисовки destination
    {
        // The values are re-pushed every frame so that inspector edits and SetIntensivity take
        // effect without rebuilding the material.
        _material.SetFloat("Wave Frequency", intensity);
        _material.SetFloat("Wave Scale", scale);
        _material.SetFloat("Wave Amplitude", amplitude);
        
        Graphics.Blit(source, destination, _material);
    }

    public void SetIntensivity(float val) => intensity = val;
}
