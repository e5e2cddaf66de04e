/*
 * Overrides the global fog setting only while this camera renders, saving it before rendering and
 * restoring it afterwards.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class NoFogOnCamera : MonoBehaviour
{
    public bool AllowFog;

    private bool FogOn;

    void OnPreRender()
    {
        FogOn = RenderSettings.fog;
        RenderSettings.fog = AllowFog;
    }

    void OnPostRender()
    {
        RenderSettings.fog = FogOn;
    }
}
