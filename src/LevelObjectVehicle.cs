/*
 * A mountable vehicle that the player toggles on and off through Interact. Mounting saves and
 * replaces the camera FOV value, moves the player onto the mount pivot, and enables the character
 * controller for the chosen axis. Unmounting reverses these steps. While the mount flag is set,
 * FixedUpdate reads the 2D move input, using y to drive forward or back and x to turn. The Global
 * path also applies a ground check with gravity. Awake must create the save data before Start,
 * Interact or SetIsInRange touch it. Start caches the PlayerController from the shared player
 * target.
 */
using System;
using DG.Tweening;
using TalnoDex;
using TalnoDex.Scripts.Player;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Environment = System.Environment;
using Random = UnityEngine.Random;

public class LevelObjectVehicle : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    [Header("Main")]
    [SerializeField]
    public bool _disableActionCheck;
    [SerializeField]
    public string _ActionText;
    [SerializeField]
    public string _ActionHintText;
    [SerializeField]
    public int _RequiredPlayerLevel;

    /// <summary>
    /// Selects which controller and movement routine are used. None enables nothing and moves
    /// nothing.
    /// </summary>
    [SerializeField]
    public VehicleMovementAxis movementAxis = VehicleMovementAxis.Global;
    /// <summary>
    /// A flag set: Transform allows forward and back, and Rotate allows turning.
    /// </summary>
    [SerializeField]
    public VehicleMovementMode movementMode = VehicleMovementMode.All;

    [SerializeField]
    public Transform _mountPivot,_unMountPivot;
    
    [SerializeField]
    public Transform _sensor;
    
    [SerializeField]
    public CharacterController _globalCharacterController;
    [SerializeField]
    public Rigidbody _globalRigidbody;
    
    [SerializeField]
    public CharacterController _localCharacterController;
    [SerializeField]
    public Rigidbody _localRigidbody;
    
    [SerializeField]
    public bool _OverrideVehicleFog;
    [SerializeField]
    public float _VehicleFOGMaxDist;
    
    [SerializeField]
    public float _speed = 10.0f;
    [SerializeField]
    public float _rotationSpeed = 5.0f;
    [SerializeField]
    public float _gravityAcceleration = 1.0f;
    [SerializeField]
    public float _rotationAcceleration = 5.0f;

    [SerializeField]
    public int _VehicleFOV = 80;
    
    [SerializeField]
    public LayerMask groundLayers;
    /// <summary>
    /// The turn angle in degrees applied every fixed step, eased toward the input target.
    /// </summary>
    float currentRotationSpeed;
    bool isInRange;
    bool fromSave = false;
    /// <summary>
    /// Holds the FOV from before mounting so it can be restored on unmount.
    /// </summary>
    int cachedFov;

    [Header("SOA")]
    [SerializeField]
    GameObjectVariable playerTarget;
    [SerializeField]
    PlayerInputActionsVariable _PlayerInputActions;
    [SerializeField]
    IntVariable fovValue;
    [SerializeField]
    StringGameEvent OnActionTriggered;
    [SerializeField]
    StringGameEvent OnRequiredLevelTriggered;
    [SerializeField]
    LevelInfoVariable currentLevel;

    [Header("Event")]
    [SerializeField]
    UnityEvent onAwake;
    [SerializeField]
    UnityEvent onMount;
    [SerializeField]
    UnityEvent onUnMount;
    [SerializeField]
    UnityEvent onMove;
    [SerializeField]
    UnityEvent onStop;
    [SerializeField]
    UnityEvent onFoundInSave;

    LevelObjectVehicleSaveData saveData;
    PlayerController cachedPlayerController;
    public bool WasInteracted { get; set; }
    public bool WasCollected { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }
    public bool IsGrounded { get; set; }
    
    /// <summary>
    /// Falling displacement applied directly per step by GroundCheck. It is zeroed on both mount
    /// and unmount.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private RaycastHit groundHit;

    public void Awake()
    {
        ActionText = _ActionText;
        RequiredPlayerLevel = _RequiredPlayerLevel;

        // The mount flag starts from WasInteracted, which is false unless it was set before Awake.
        saveData = new LevelObjectVehicleSaveData {
          isMounted = WasInteracted
        };

       onAwake?.Invoke(); 
    }

    private void Start()
    {
        InitSaveID();
        // The controller is cached only if the player target already has a value at Start. Without
        // it, Interact still flips the mount flag but skips the whole mount and unmount body.
        if (cachedPlayerController == null)
        {
            if (playerTarget?.Value != null)
            {
                cachedPlayerController = playerTarget.Value.GetComponent<PlayerController>();
            }
        }
    }

    void InitSaveID()
    {
        var saveIDComponent = GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
        {
            saveData.saveID = saveIDComponent.saveID;
        }
    }

    public void Interact() 
    {
        if (isInRange || fromSave)
        {       
            if (!_disableActionCheck)
            {
                // Unless the action check is disabled, a non-empty hint key is translated and
                // broadcast as a string event.
                if (!String.IsNullOrEmpty(_ActionHintText))
                {
                    string selectedAction = LocalizationManager.GetTranslation(_ActionHintText);
                    OnActionTriggered?.Raise(selectedAction);
                }
            }

            // Each call toggles the mount state, keeping the saved flag and the property equal.
            saveData.isMounted = WasInteracted = !WasInteracted;

            if (cachedPlayerController != null)
            {
                if (saveData.isMounted)
                {
                    // Clears leftover fall speed and turn speed so the vehicle does not start with
                    // old momentum.
                    velocity = Vector3.zero;
                    currentRotationSpeed = 0;
                          
                    cachedFov = fovValue.Value;
                    fovValue.Value = _VehicleFOV;

                    // Moves the player onto the mount pivot before the controller is enabled.
                    cachedPlayerController.MoutVehicle(_mountPivot.transform);
           
                    // Only the controller for the chosen axis is turned on. A missing controller
                    // is skipped.
                    switch (movementAxis)
                    {
                        case VehicleMovementAxis.Global:
                        if (_globalCharacterController != null)
                        {
                            _globalCharacterController.enabled = true;
                        }
                        break;
                        case VehicleMovementAxis.Local:
                        if (_localCharacterController != null)
                        {
                            _localCharacterController.enabled = true;
                        }
                        break;
                    }
                    onMount?.Invoke();
                }
                else
                {
                    // Restores the FOV captured at mount time.
                    fovValue.Value = cachedFov;
                    switch (movementAxis)
                    {
                        case VehicleMovementAxis.Global:
                        if (_globalCharacterController != null)
                        {
                            _globalCharacterController.enabled = false;
                        }
                        break;
                        case VehicleMovementAxis.Local:
                        if (_localCharacterController != null)
                        {
                            _localCharacterController.enabled = false;
                        }
                        break;
                    }
                    
                    // The player is released at the unmount pivot only after the vehicle
                    // controller has been disabled.
                    cachedPlayerController.UnMountVehicle(_unMountPivot.transform);
                    
                    velocity = Vector3.zero;
                    currentRotationSpeed = 0;

                    onUnMount?.Invoke();
                }
            }
        }   
    }

    private void FixedUpdate()
    { 
        // Movement runs only while mounted. Speed is scaled by TimeScaleController.DeltaTime
        // rather than by the fixed step.
        if (saveData.isMounted)
        {
            switch (movementAxis)
            {
                case VehicleMovementAxis.Global:
                    GlobalMovementUpdate();
                    break;
                case VehicleMovementAxis.Local:
                    LocalMovementUpdate();
                    break;
            }
        }
    }

    private void GlobalMovementUpdate()
    {
        // The ground check runs before the enabled check, so gravity is applied on every mounted
        // step of the Global path.
        GroundCheck();
        if (_globalCharacterController != null && _globalCharacterController.enabled)
        {
            var movement = _PlayerInputActions.Value.GetAxis2D(ActionKeys.GroupMovement, ActionKeys.Move);
            // With the mode set to Rotate only (2), HasFlag(Transform) is false, so y is zeroed
            // and the vehicle can only turn in place.
            if (!movementMode.HasFlag(VehicleMovementMode.Transform))
            {
                movement.y = 0;
            }
            if (!movementMode.HasFlag(VehicleMovementMode.Rotate))
            {
                movement.x = 0;
            }

            // Negative y reverses along the controller's current facing.
            Vector3 forwardMove = _globalCharacterController.transform.forward * movement.y;
            
            // onMove and onStop fire on every fixed step, not only when the state changes.
            if (movement.y != 0)
            {
                onMove?.Invoke();
            }
            else
            {
                onStop?.Invoke();
            }
            
            // With y = 1, speed 10 and a delta of 0.02, the vehicle moves 0.2 units this step.
            _globalCharacterController.Move(forwardMove * (TimeScaleController.DeltaTime * _speed));
            
            float rotationSpeed = movement.x * _rotationSpeed;
            // Turning ramps up gradually. With _rotationSpeed 5, x = 1, acceleration 5 and a delta
            // of 0.02, the speed rises by 0.1 per step and reaches 5 degrees per step after 50
            // steps.
            currentRotationSpeed = Mathf.MoveTowards(currentRotationSpeed, rotationSpeed, _rotationAcceleration * TimeScaleController.DeltaTime);
            
            var rot = Quaternion.AngleAxis(currentRotationSpeed, Vector3.up);
            var q = _globalCharacterController.transform.localRotation;
            // Multiplying on the right rotates the vehicle about its own up axis.
            q *= rot;
            _globalCharacterController.transform.localRotation = q;
        }
    }
    
    /// <summary>
    /// Same routine as the Global path on the local controller, but without a ground check, so no
    /// gravity is applied.
    /// </summary>
    private void LocalMovementUpdate()
    {
        if (_localCharacterController != null && _localCharacterController.enabled)
        {
            var movement = _PlayerInputActions.Value.GetAxis2D(ActionKeys.GroupMovement, ActionKeys.Move);
            if (!movementMode.HasFlag(VehicleMovementMode.Transform))
            {
                movement.y = 0;
            }
            if (!movementMode.HasFlag(VehicleMovementMode.Rotate))
            {
                movement.x = 0;
            }

            Vector3 forwardMove = _localCharacterController.transform.forward * movement.y;
            
            if (movement.y != 0)
            {
                onMove?.Invoke();
            }
            else
            {
                onStop?.Invoke();
            }
            
            _localCharacterController.Move(forwardMove * (TimeScaleController.DeltaTime * _speed));
            
            float rotationSpeed = movement.x * _rotationSpeed;
            currentRotationSpeed = Mathf.MoveTowards(currentRotationSpeed, rotationSpeed, _rotationAcceleration * TimeScaleController.DeltaTime);
            
            var rot = Quaternion.AngleAxis(currentRotationSpeed, Vector3.up);
            var q = _localCharacterController.transform.localRotation;
            q *= rot;
            _localCharacterController.transform.localRotation = q;
        }
    }

    public BaseSaveData GetSaveData() 
    {
        return saveData;
    }
    /// <summary>
    /// Reads nothing from the data. It only refreshes the ID and, for the Global or Local axis,
    /// makes both rigidbodies kinematic and stops them.
    /// </summary>
    public void LoadFromString(GameData data) 
    {
        InitSaveID();

        switch (movementAxis)
        {
            case VehicleMovementAxis.Global:
            case VehicleMovementAxis.Local:
                if (_globalRigidbody != null)
                {
                    _globalRigidbody.isKinematic = true;
                    _globalRigidbody.velocity = Vector3.zero;
                }
                if (_localRigidbody != null)
                {
                    _localRigidbody.isKinematic = true;
                    _localRigidbody.velocity = Vector3.zero;
                }
                break;
        }
    }

    public void SetIsInRange(bool inRange)
    {
        // Range is mirrored into the save data. Interact is accepted only while this is true.
        saveData.isInRange = isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    /// <summary>
    /// Only clears the flags. The FOV, the controllers and the player's mount state stay as they
    /// are.
    /// </summary>
    public void ResetInteracted()
    {
        WasInteracted = false;
        saveData.isMounted = false;
    }

    public void TriggerChallengeEvent() { }
    
    /// <summary>
    /// Casts 0.5 units along the sensor's forward direction against groundLayers. On a hit the
    /// vehicle counts as grounded and is not moved.
    /// </summary>
    private void GroundCheck()
    {
        if (_sensor == null) return;
        if (Physics.Raycast(_sensor.position, _sensor.TransformDirection(Vector3.forward), out groundHit, 0.5f, groundLayers))
        {
            Debug.DrawRay(_sensor.position, _sensor.TransformDirection(Vector3.forward), Color.red);
            IsGrounded = true;
            return;
        }
        // Fall speed grows by the full acceleration each step, without time scaling. Past a
        // magnitude of 10 it is clamped to 15, so with an acceleration of 1 it grows to -16 on the
        // sixteenth step and is held at -15 from then on.
        velocity.y -= _gravityAcceleration;
        if (velocity.magnitude > 10f)
        {
            velocity = Vector3.ClampMagnitude(velocity, 15f);
        }
        // The velocity is applied as a displacement for this step.
        _globalCharacterController.Move(velocity);
        IsGrounded = false;
    }

    /// <summary>
    /// The per-vehicle record handed to the save system.
    /// </summary>
    [System.Serializable]
    public class LevelObjectVehicleSaveData : BaseSaveData 
    {
        [SerializeField]
        public bool isMounted;

        [SerializeField]
        public bool isInRange;
    }
    
    /// <summary>
    /// Flag values combine, so All equals 3 and enables both movement parts.
    /// </summary>
    [Flags]
    public enum VehicleMovementMode
    {
        None = 0,
        Transform = 1,
        Rotate = 2,
        All = Transform | Rotate,
    }
    
    public enum VehicleMovementAxis
    {
        None,
        Global,
        Local
    }
}
