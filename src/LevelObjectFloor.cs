/*
 * Holds the footstep surface type of this object, changeable at runtime from an integer.
 */
using System;
using TalnoDex.Scripts.Player.FootstepSound;
using UnityEngine;

public class LevelObjectFloor : MonoBehaviour
{
    [SerializeField]
    public FootStepType floorType;

    public void OverrideFloorType(int floor)
    {
        // Integers not defined in FootStepType are ignored, keeping the current type.
        if (Enum.IsDefined(typeof(FootStepType), floor))
        {
            floorType = (FootStepType)floor;
        }
    }
}
