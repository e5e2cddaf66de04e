/*
 * Each frame, in the editor as well as in play, writes Time.unscaledTime into the image material's
 * _UnscaledTime property when the material has it, so the shader keeps animating even with a time
 * scale of zero.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
[RequireComponent(typeof(Image))]
public class PassUnscaledTimeToShader : MonoBehaviour
{
    [SerializeField] private Image rend;

    private static readonly int UnscaledTime = Shader.PropertyToID("_UnscaledTime");

    private void Update()
    {
        if (rend.material.HasProperty(UnscaledTime)) rend.material.SetFloat(UnscaledTime, Time.unscaledTime);
    }
}
