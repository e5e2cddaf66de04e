using UnityEngine;

public class MaskRenderer : MonoBehaviour
{
    private Camera maskCamera;
    [SerializeField]
    private Material terrainMaterial; // Материал, на котором видна маска

    void Awake()
    {
        // Получаем компонент камеры
        maskCamera = GetComponent<Camera>();
    }
    private void Update()
    {
        // Re-assigned every frame so a replaced camera target texture is picked up. A Camera must
        // be on this object.
        terrainMaterial.SetTexture("_MaskTexture", maskCamera.targetTexture);
    }
}
