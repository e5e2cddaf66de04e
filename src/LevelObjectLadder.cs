/*
 * Switches the player between ground and ladder movement. While an object on the named layer is
 * inside this trigger, the ladder flag is on and the ground flag is off. Leaving the trigger
 * restores both flags.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class LevelObjectLadder : MonoBehaviour
{
    [SerializeField] private string collideLayerName = "ThirdPerson";
    [SerializeField] private BoolVariable isGroundMovementEnabled;
    [SerializeField] private BoolVariable isLadderMovementEnabled;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer(collideLayerName))
        {
            isGroundMovementEnabled.Value = false;
            isLadderMovementEnabled.Value = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer(collideLayerName))
        {
            isGroundMovementEnabled.Value = true;
            isLadderMovementEnabled.Value = false;
        }
    }
}
