/*
 * Tags a game object with one GameLevelObjectType value; at most one such component is allowed per
 * object.
 */
using UnityEngine;

[DisallowMultipleComponent]
[ExcludeFromPreset]
public class LevelObjectType : MonoBehaviour
{
    public GameLevelObjectType objectType;
}
