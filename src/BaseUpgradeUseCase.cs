/*
 * An empty MonoBehaviour base that lets the save upgrade steps live on GameObjects as components.
 */
using UnityEngine;

public abstract class BaseUpgradeUseCase : MonoBehaviour
{
}
