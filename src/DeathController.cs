/*
 * A component whose public LevelEnd method has an empty body, so calling it has no effect.
 */
using UnityEngine;

public class DeathController : MonoBehaviour
{
    public void LevelEnd()
    {
    }
}
