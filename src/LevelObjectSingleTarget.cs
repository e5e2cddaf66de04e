/*
 * Tracks whether a shooting target can be hit and raises an event at each lifecycle step. Destroy
 * clears the flag, spawn and end both set it, and SetReadyToShootState sets it directly.
 */
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts;
using TalnoDex.Scripts.Player;
using Lean.Pool;
using DG.Tweening;

public class LevelObjectSingleTarget : MonoBehaviour {
    public int points = 1;
    public bool isReadyToShoot;

    [SerializeField]
    UnityEvent onInstaDestroy;
    [SerializeField]
    UnityEvent onSpawn;
    [SerializeField]
    UnityEvent onEnd;

    public void InstaDestroy()
    {
        isReadyToShoot = false;
        onInstaDestroy?.Invoke();
    }


    public void InstaSpawn()
    {
        isReadyToShoot = true;
        onSpawn?.Invoke();
    }


    public void InstaEnd()
    {
        isReadyToShoot = true;
        onEnd?.Invoke();
    }

    public void SetReadyToShootState(bool isReady)
    {
        isReadyToShoot = isReady;
    }


}
