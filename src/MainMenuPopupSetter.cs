/*
 * Holds serialized references to the locked and unlocked endless objects.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

public class MainMenuPopupSetter : MonoBehaviour
{
    [SerializeField]
    private GameObject endlessLocked;
    [SerializeField]
    private GameObject endlessUnlocked;
}
