/*
 * Holds one battery's color and its current slot position, and recolors the battery's colored
 * child mesh.
 */
using UnityEngine;
using UnityEngine.Events;

public class GeneratorBattery : MonoBehaviour
{
    /// <summary>
    /// Slot position rather than the live transform: GeneratorCircuit fills it at start and swaps
    /// it on each exchange.
    /// </summary>
    [SerializeField] public Vector3 position;
    [SerializeField] public GeneratorCircuit.BatteryColor batteryColor;
    [SerializeField] private GameObject gbatteryColorObject;

    public void Set(GeneratorCircuit.BatteryColor color, Material mat)
    {
        gbatteryColorObject.GetComponent<MeshRenderer>().material = mat;
        batteryColor = color;
    }
}
