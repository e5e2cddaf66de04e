/*
 * Set copies this component's fog distances into LevelController's static fog range and applies
 * the fog colour globally.
 */
using UnityEngine;


public class WaterEffect : MonoBehaviour
{
    [SerializeField] private float _MinDist, _MaxDist;
    [SerializeField] private Color32 _Color;

    public void Set()
    {
        LevelController.FOG_START = _MinDist;
        LevelController.FOG_END = _MaxDist;
        RenderSettings.fogColor = _Color;
    }
}
