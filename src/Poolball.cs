/*
 * A pool ball that takes a push through ChangeSelection, raises one event when hit and another on
 * touching another ball, and saves its transform. Awake captures the starting position and
 * rotation, Update refreshes them every frame, and GetSaveData hands them out. LoadFromString
 * finds the entry carrying this object's save ID and restores the transform from it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Poolball : MonoBehaviour, IArcadeCard, ISaveLoadObject
{
    [SerializeField] private UnityEvent onHit;
    [SerializeField] private UnityEvent onHitWithOther;
    [SerializeField] private bool ignorePlayerCollision = true;
    
    private Rigidbody _rigidbody;

    [Serializable]
    public class PoolbalSaveData : BaseSaveData
    {
        [SerializeField] public Vector3 position;
        /// <summary>
        /// The quaternion is stored as x, y, z, w and rebuilt in the same order on load.
        /// </summary>
        [SerializeField] public Vector4 rotation;
    }
    private PoolbalSaveData saveData;

    public bool IsLocked { get; set; }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        // Created in Awake so the save data exists before Start assigns its ID and before any
        // load.
        saveData = new PoolbalSaveData()
        {
            position = transform.position,
            rotation = new Vector4(transform.rotation.x, transform.rotation.y, transform.rotation.z, transform.rotation.w)
        };
    }

    public void Init()
    {
    }

    private void Start()
    {
        InitSaveID();
    }

    public void ChangeSelection(Vector3 direction)
    {
        if (_rigidbody != null)
        {
            // A unit direction applies 600 units of force with the default force mode; a longer
            // vector pushes proportionally harder.
            _rigidbody.AddForce(direction * 600);
        }

        onHit?.Invoke();
    }

    public void Select()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject != null)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                if (ignorePlayerCollision)
                {
                    // Turns off collision between this ball and every collider under the player
                    // object, so after first contact the player passes through the ball.
                    var colliders = collision.gameObject.GetComponentsInChildren<Collider>();
                    foreach (var collider in colliders)
                    {
                        Physics.IgnoreCollision(collider, GetComponent<Collider>());
                    }
                }
            } else if (collision.gameObject.GetComponent<Poolball>() != null)
            {
                onHitWithOther?.Invoke();
            }
        }
    }

    private void Update()
    {
        // Save data follows the live transform every frame, so GetSaveData always returns the
        // latest pose.
        CacheSaveData();
    }

    #region SaveSystem

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }
    
    private void InitSaveID()
    {
        var idComponent = GetComponent<SaveIDComponent>();
        if (idComponent != null)
        {
            // Without a SaveIDComponent, the ID is left unchanged.
            saveData.saveID = idComponent.saveID;
        }
    }

    public void LoadFromString(GameData data)
    {
        // Assigning the ID here as well lets matching work even if loading runs before Start.
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (var levelObject in data.levelSaveData.levelObjects)
                {
                    if (levelObject.saveID == saveData.saveID)
                    {
                        // The cast assumes the matching entry is a PoolbalSaveData. From here on
                        // saveData is that loaded object, which CacheSaveData keeps updating.
                        // Every matching entry is applied in turn, so the last match wins.
                        saveData = (PoolbalSaveData) levelObject;

                        transform.position = saveData.position;
                        // The components are copied exactly as stored, with no normalization.
                        Quaternion rotation = new Quaternion();
                        rotation.x = saveData.rotation.x;
                        rotation.y = saveData.rotation.y;
                        rotation.z = saveData.rotation.z;
                        rotation.w = saveData.rotation.w;
                        transform.rotation = rotation;
                    }
                }
            }
        }
    }

    private void CacheSaveData()
    {
        var tr = transform;
        saveData.position = tr.position;
        saveData.rotation = new Vector4(tr.rotation.x, tr.rotation.y, tr.rotation.z, tr.rotation.w);
    }

    #endregion
}
