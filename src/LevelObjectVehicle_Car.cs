/*
 * Runs a drivable car that the player can get into and out of. Interact flips saveData.isMounted.
 * When mounting, it sets the vehicle field of view and hands the player to the mount pivot. When
 * dismounting, it picks a place on the ground beside the car for the player. FixedUpdate reads
 * saveData.isMounted each physics step: while mounted, input becomes motor torque, brake torque,
 * steering and camera-pivot rotation; after a dismount the car coasts to a stop; before any
 * dismount it stays braked. Awake must run before Start and before any interaction, because it
 * creates saveData, which every later method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using ScriptableObjectArchitecture;
using Steamworks;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using TalnoDex.Scripts.Player;

/// <summary>
/// Implements the save and interaction interfaces; mount state lives in saveData, and WasInteracted
/// mirrors it.
/// </summary>
public class LevelObjectVehicle_Car : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    #region Variables

    /// <summary>
    /// When true, Interact does not raise the localized hint event.
    /// </summary>
    [Header("Main")]
    [SerializeField] public bool _disableActionCheck = false;
    [SerializeField] public string _ActionText;
    [SerializeField] public string _ActionHintText;
    /// <summary>
    /// Copied into RequiredPlayerLevel in Awake; this class only stores it.
    /// </summary>
    [SerializeField] public int _RequiredPlayerLevel = 0;

    /// <summary>
    /// Starting light state, applied in Awake and flipped by the lights button while mounted.
    /// </summary>
    [SerializeField] public bool _LightsEnabled=true;
    [SerializeField] public Transform _mountPivot;
    /// <summary>
    /// Dismount candidates, tried in order 1 to 4 by GetSafeUnmountPosition.
    /// </summary>
    [SerializeField] public Transform _unMountPivot1;
    [SerializeField] public Transform _unMountPivot2;
    [SerializeField] public Transform _unMountPivot3;
    [SerializeField] public Transform _unMountPivot4;
    /// <summary>
    /// One shared transform that each dismount search moves and returns, so callers always get this
    /// same object.
    /// </summary>
    [SerializeField] public Transform _unMountCachedPivot;
    [SerializeField] public Transform _sensor;

    /// <summary>
    /// Multiplied by vertical input to give motor torque, which goes to the two front wheels only.
    /// </summary>
    [SerializeField] public float _Acceleration = 500f;
    [SerializeField] public float _BreakingForce = 300f;
    /// <summary>
    /// Steering angle in degrees at full horizontal input.
    /// </summary>
    [SerializeField] public float _MaxTurnAngle = 15f;
    [SerializeField] public float _GravityAcceleration = 1f;
    /// <summary>
    /// Scales the difference in suspension extension between the two wheels of an axle into a
    /// levelling force.
    /// </summary>
    [SerializeField] public float _AntiRollStiffness = 5000f;
    /// <summary>
    /// Degrees added to the camera yaw or pitch per physics step for each unit of look input.
    /// </summary>
    [SerializeField] public float _CamRotationSpeed = 2f;
    /// <summary>
    /// Field of view set on mount; the previous value is restored on dismount.
    /// </summary>
    [SerializeField] public int _VehicleFOV = 80;

    [SerializeField] public WheelCollider _frontWheelLeft;
    [SerializeField] public WheelCollider _frontWheelRight;
    [SerializeField] public WheelCollider _backWheelLeft;
    [SerializeField] public WheelCollider _backWheelRight;

    [SerializeField] public Transform _frontLeftMesh;
    [SerializeField] public Transform _frontRightMesh;
    [SerializeField] public Transform _rearLeftMesh;
    [SerializeField] public Transform _rearRightMesh;

    [SerializeField] public GameObject _lightLeft;
    [SerializeField] public GameObject _lightRight;

    [SerializeField] public LayerMask groundLayers;
    [SerializeField] public Rigidbody _rigidbody;
    [SerializeField] public Transform _rotatePiv;
    [SerializeField] public Transform _kierownicaPiv;

    [Header("SOA")]
    [SerializeField] private GameObjectVariable playerTarget;
    [SerializeField] private PlayerInputActionsVariable _PlayerInputActions;
    [SerializeField] private StringGameEvent OnActionTriggered;
    [SerializeField] private StringGameEvent OnRequiredLevelTriggered;
    [SerializeField] private IntVariable fovValue;

    [Header("Event")]
    [SerializeField] private UnityEvent onAwake;
    [SerializeField] private UnityEvent onMount;
    [SerializeField] private UnityEvent onUnMount;
    [SerializeField] private UnityEvent onMove;
    [SerializeField] private UnityEvent onStop;
    [SerializeField] private UnityEvent onFoundInSave;

    /// <summary>
    /// Set through SetIsInRange; Interact does nothing while this is false.
    /// </summary>
    private bool isInRange = false;
    private bool fromSave = false;
    private float currentAcceleration = 0;
    private float currentBreakForce = 0;
    private float currentTurnAngle = 0;
    private bool isSlowingDown = false;
    private float _currentYaw = 0f;
    private float _currentPitch = 0f;
    private float _currentKierownica = 0f;
    /// <summary>
    /// Rate per second at which motor torque falls toward zero after a dismount; 500 torque at 300
    /// per second reaches zero in about 1.67 seconds.
    /// </summary>
    private float deceleration = 300f;
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Camera pivot limits in degrees, applied after each step's input.
    /// </summary>
    [SerializeField] private float _minYaw = -60f;
    [SerializeField] private float _maxYaw = 60f;
    [SerializeField] private float _minPitch = -30f;
    [SerializeField] private float _maxPitch = 30f;
    public bool WasInteracted { get; set; }
    public bool WasCollected { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    public bool IsGrounded { get; set; }
    /// <summary>
    /// Holds the field of view from before mounting so dismounting can restore it.
    /// </summary>
    private int _cachedFov = 0;

    // Save data to allow saving
    LevelObjectVehicleSaveData saveData;
    private PlayerController cachedPlayerController;
    private RaycastHit groundHit;
    [Serializable]
    public class LevelObjectVehicleSaveData : BaseSaveData
    {
        [SerializeField] public bool isMounted = false;
        [SerializeField] public bool isInRange = false;
    }

    public enum VehicleMovementAxis
    {
        None = 0,
        Global = 1,
        Local = 2,
        Wheels = 3,
    }

    [Flags]
    public enum VehicleMovementMode
    {
        None = 0,
        Transform = 1,
        Rotate = 2,
        All = 4,
    }

    #endregion

    #region Unity Life Cycle

    /// <summary>
    /// Copies inspector values into the interface properties and creates saveData. The sideways
    /// friction and light state are applied once here, before any physics step.
    /// </summary>
    public void Awake()
    {
        ActionText = _ActionText;
        RequiredPlayerLevel = _RequiredPlayerLevel;
        saveData = new()
        {
            isMounted = WasInteracted
        };
        AdjustWheelFriction(_frontWheelLeft);
        AdjustWheelFriction(_frontWheelRight);
        AdjustWheelFriction(_backWheelLeft);
        AdjustWheelFriction(_backWheelRight);
        // SetActive is called only when the state actually differs.
        if (_lightLeft.activeSelf!=_LightsEnabled)
        {
            _lightLeft.SetActive(_LightsEnabled);
        }
        if (_lightRight.activeSelf!=_LightsEnabled)
        {
            _lightRight.SetActive(_LightsEnabled);
        }
        onAwake?.Invoke();
        

    }

    void Start()
    {
        InitSaveID();
        // The player controller is looked up once. If playerTarget has no value at Start, it stays
        // null and Interact only toggles the flags.
        if (this.cachedPlayerController == null)
        {
            if (this.playerTarget?.Value != null)
            {
                this.cachedPlayerController = this.playerTarget.Value.GetComponent<PlayerController>();
            }
        }
        
        // Moves the centre of mass half a unit below the body's local origin, which makes the car
        // less likely to tip over.
        _rigidbody.centerOfMass = new Vector3(0f, -0.5f, 0f);
        
    }

    // From SaveLoadObject
    void InitSaveID()
    {
        // Without a SaveIDComponent the save ID keeps its default value.
        SaveIDComponent saveIDComponent = GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
        {
            this.saveData.saveID = saveIDComponent.saveID;
        }
    }

    // From IObjectInteractable
    public void Interact()
    {
        if (!isInRange && !fromSave)
        {
            return;
        }
        if (!_disableActionCheck){
            if((!string.IsNullOrEmpty(_ActionHintText)))
                {
                    string actionHintString = LocalizationManager.GetTranslation(_ActionHintText);
                    OnActionTriggered?.Raise(actionHintString);
                }
        }   
        // Toggles the flag and mirrors it into saveData; this happens even when no player
        // controller is cached.
        saveData.isMounted = WasInteracted = !WasInteracted;
        if (this.cachedPlayerController != null)
        {
            if (this.saveData.isMounted)
            {
                velocity = Vector3.zero;
                // The current field of view must be cached before it is overwritten; the dismount
                // branch restores it.
                _cachedFov = fovValue.Value;
                fovValue.Value = _VehicleFOV;
                _rotatePiv.transform.localRotation = Quaternion.Euler(Vector3.zero);
                this.cachedPlayerController.MoutVehicle(_mountPivot.transform); //mount vehicle
                // Removes all rigidbody constraints so the car can move freely once driven.
                _rigidbody.constraints = RigidbodyConstraints.None;
                onMount?.Invoke();
                return;
            }
            fovValue.Value = _cachedFov;
            // Player and car colliders ignore each other for one second, so the player placed
            // beside the car is not pushed by it; the coroutine then turns collisions back on.
            IgnoreCollisionWithPlayer(true);
            StartCoroutine(EnableCollisionAfterDelay(1f));
            Transform forwardSafeChecked=GetSafeUnmountPosition();
            this.cachedPlayerController.UnMountVehicle(forwardSafeChecked);//unmount vehicle
            _rotatePiv.transform.localRotation = Quaternion.Euler(Vector3.zero);
            velocity = Vector3.zero;
            // Makes FixedUpdate let the car coast down instead of using the parked branch.
            isSlowingDown = true;
            onUnMount?.Invoke();
        }
    }

    /// <summary>
    /// Tries each dismount pivot with a small random offset, then eight ring points around the car,
    /// and finally a spot straight above the car.
    /// </summary>
    private Transform GetSafeUnmountPosition()
    {
        Transform[] searchTransforms = new Transform[] {
            this._unMountPivot1,
            this._unMountPivot2,
            this._unMountPivot3,
            this._unMountPivot4
        };

        foreach (var baseTransform in searchTransforms)
        {
            Transform optimalUnmountTransform = GetValidatedUnmountPosition(baseTransform, 0.25f);
            if (optimalUnmountTransform != null)
            {
                return optimalUnmountTransform;
            }
        }

        // 5. Brak bezpiecznej pozycji – szukamu w okolicach pojazdu
        Vector3 searchDir = Vector3.right;
        float searchDistance = 1.5f;

        // Tests eight directions 45 degrees apart, starting from world right rather than the car's
        // right, each 1.5 units out. For example, j = 2 rotates right by 90 degrees about Y,
        // giving world back.
        for (int j = 0; j < 8; j++)
        {
            Vector3 testDirection = Quaternion.Euler(0, j * 45, 0) * searchDir;
            if (NavMesh.SamplePosition(transform.position + testDirection * searchDistance, out NavMeshHit navHit, 1f, NavMesh.AllAreas))
            {
                if (Physics.Raycast(navHit.position + Vector3.up * 1f, Vector3.down, out RaycastHit hit, 2f))
                {
                    // Pushes the found ground point another 0.5 units outward, away from the car.
                    this._unMountCachedPivot.transform.position = hit.point + testDirection.normalized * 0.5f;
                    this._unMountCachedPivot.transform.rotation = Quaternion.Euler(0, this.transform.eulerAngles.y, 0);
                    return this._unMountCachedPivot;
                }
            }
        }

        // 6. Fallback – jeśli nic nie znaleziono, awaryjne wypuszczenie
        Debug.LogWarning("Brak bezpiecznej pozycji do wysiadania – zwracam pozycję awaryjną.");
        // Last resort: one unit above the car's origin, keeping only the car's yaw.
        this._unMountCachedPivot.transform.position = transform.position + Vector3.up * 1f;
        this._unMountCachedPivot.transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        return this._unMountCachedPivot;
    }

    /// <summary>
    /// Picks a random horizontal point within radius of the pivot, snaps it to the NavMesh within
    /// that same radius, then raycasts down from 0.5 above it for 2 units. The result sits 0.5
    /// units along the pivot's forward and uses the pivot's yaw. Before picking the point it
    /// reseeds Unity's global random generator with the current UTC millisecond, a value from 0 to
    /// 999.
    /// </summary>
    private Transform GetValidatedUnmountPosition(Transform transformToCheck, float radius)
    {
        // 2. Losowe sprawdzenie otoczenia w promieniu
        DateTime now = DateTime.UtcNow;
        UnityEngine.Random.InitState(now.Millisecond);
        Vector3 offset = UnityEngine.Random.insideUnitSphere * radius;
        offset.y = 0;
        offset += transformToCheck.position;
        if (NavMesh.SamplePosition(offset, out NavMeshHit hit2, radius, NavMesh.AllAreas))
        {
            if (Physics.Raycast(hit2.position + Vector3.up * 0.5f, Vector3.down, out RaycastHit rayHit, 2f))
            {
                this._unMountCachedPivot.transform.position = rayHit.point + transformToCheck.forward * 0.5f; // Lekko przesunięte od obiektu
                this._unMountCachedPivot.transform.rotation = Quaternion.Euler(0, transformToCheck.eulerAngles.y, 0);
                return this._unMountCachedPivot;
            }
        }
        return null;
    }
    /// <summary>
    /// Changes only the sideways friction curve; forward friction keeps its existing settings.
    /// </summary>
    private void AdjustWheelFriction(WheelCollider wheel)
    {
        WheelFrictionCurve frictionCurve = wheel.sidewaysFriction;
        frictionCurve.extremumValue = 1f; // Zwiększ przyczepność
        frictionCurve.asymptoteValue = 0.75f;
        frictionCurve.stiffness = 1f;
        wheel.sidewaysFriction = frictionCurve;
    }

    /// <summary>
    /// Travel is how far each wheel's suspension is extended, as a fraction of suspensionDistance;
    /// a wheel that is not touching the ground counts as 1. Example: left 0.3, right 0.7, stiffness
    /// 5000 gives a force of -2000. The left wheel is pushed up by 2000 and the right wheel down by
    /// 2000, which levels the body. Forces are applied only to wheels that touch the ground.
    /// </summary>
    private void ApplyAntiRollBar(WheelCollider leftWheel, WheelCollider rightWheel)
    {
        WheelHit hit;
        float leftTravel = 1.0f;
        float rightTravel = 1.0f;

        bool leftGrounded = leftWheel.GetGroundHit(out hit);
        if (leftGrounded)
        {
            leftTravel = (-leftWheel.transform.InverseTransformPoint(hit.point).y - leftWheel.radius) / leftWheel.suspensionDistance;
        }

        bool rightGrounded = rightWheel.GetGroundHit(out hit);
        if (rightGrounded)
        {
            rightTravel = (-rightWheel.transform.InverseTransformPoint(hit.point).y - rightWheel.radius) / rightWheel.suspensionDistance;
        }

        float antiRollForce = (leftTravel - rightTravel) * _AntiRollStiffness;

        if (leftGrounded)
        {
            _rigidbody.AddForceAtPosition(leftWheel.transform.up * -antiRollForce, leftWheel.transform.position);
        }
        if (rightGrounded)
        {
            _rigidbody.AddForceAtPosition(rightWheel.transform.up * antiRollForce, rightWheel.transform.position);
        }
    }

    /// <summary>
    /// Copies each wheel collider's world pose onto its mesh, so the visible wheels follow the
    /// suspension and steering.
    /// </summary>
    private void UpdateWheelVisual(WheelCollider collider, Transform wheelTransform)
    {
        Vector3 pos;
        Quaternion rot;
        collider.GetWorldPose(out pos, out rot);
        wheelTransform.position = pos;
        wheelTransform.rotation = rot;
    }

    /// <summary>
    /// The lights toggle is read here, once per rendered frame, and only while mounted.
    /// </summary>
    void Update()
    {
        if (this.saveData.isMounted)
        {
            if (_PlayerInputActions.Value.GetButtonDown(PlayerInputActions.InputActionIndex.GAME_IMPULSE_VECHICLE_LIGHTS))
            {
                _LightsEnabled = !_LightsEnabled;
                if (_lightLeft.activeSelf!=_LightsEnabled)
                {
                    _lightLeft.SetActive(_LightsEnabled);
                }
                if (_lightRight.activeSelf!=_LightsEnabled)
                {
                    _lightRight.SetActive(_LightsEnabled);
                }
            }
        }
    }
    /// <summary>
    /// Uses one of three branches: mounted and driven, coasting after a dismount, or parked. After
    /// that, every step applies torques, steering, anti-roll and wheel visuals.
    /// </summary>
    void FixedUpdate()
    {
        Vector2 input_axis_vector = Vector2.zero;
        if (this.saveData.isMounted)
        {
            // x steers and y is throttle; a negative y gives negative motor torque.
            input_axis_vector = _PlayerInputActions.Value.GetAxis2D(PlayerInputActions.InputActionIndex.GAME_IMPULSE_VECHICLE_MOVE_RIGHT, PlayerInputActions.InputActionIndex.GAME_IMPULSE_VECHICLE_MOVE_LEFT);
            
            
            if (_PlayerInputActions.Value.GetButton(PlayerInputActions.InputActionIndex.GAME_IMPULSE_VECHICLE_BRAKE))
            {
                currentBreakForce = _BreakingForce;
            } 
            else
            {
                currentBreakForce = 0f;
            }
            
            Vector2 mouseInput = _PlayerInputActions.Value.GetAxis2D(PlayerInputActions.InputActionIndex.GAME_IMPULSE_VECHICLE_CAM_ROTATE_HORIZONTAL, PlayerInputActions.InputActionIndex.GAME_IMPULSE_VECHICLE_CAM_ROTATE_VERTICAL);

            // Example: with speed 2 and a horizontal input of 10, yaw rises by 20 per step until
            // the clamp stops it at 60.
            _currentYaw += mouseInput.x * _CamRotationSpeed;
            _currentPitch -= mouseInput.y * _CamRotationSpeed;

            _currentYaw = Mathf.Clamp(_currentYaw, _minYaw, _maxYaw);
            _currentPitch = Mathf.Clamp(_currentPitch, _minPitch, _maxPitch);

            _rotatePiv.localRotation = Quaternion.Euler(_currentPitch, _currentYaw, 0f);
            // Eases the steering pivot toward -30 degrees times the steering input. At a 0.02
            // fixed step, the factor 0.1 closes 10 percent of the remaining gap each step.
            _currentKierownica = Mathf.Lerp(_currentKierownica, -input_axis_vector.x*30f, Time.fixedDeltaTime * 5f);
            _kierownicaPiv.localRotation = Quaternion.Euler(0f, 0f, _currentKierownica);
            currentAcceleration = _Acceleration * input_axis_vector.y;
            isSlowingDown = false;
        }
        else if (isSlowingDown)
        {
            // Torque drops by deceleration times the step each time, 6 at a 0.02 step, while the
            // brake eases toward full.
            currentAcceleration = Mathf.MoveTowards(currentAcceleration, 0f, deceleration * Time.fixedDeltaTime );
            currentBreakForce = Mathf.Lerp(currentBreakForce, _BreakingForce, Time.fixedDeltaTime );
        }
        else
        {
            // Reached only before the first dismount, because isSlowingDown is cleared only while
            // mounted.
            currentAcceleration = 0f;
            currentBreakForce = _BreakingForce;
        }

        _frontWheelRight.motorTorque = currentAcceleration;
        _frontWheelLeft.motorTorque = currentAcceleration;
        
        _frontWheelRight.brakeTorque = currentBreakForce;
        _frontWheelLeft.brakeTorque = currentBreakForce;
        _backWheelRight.brakeTorque = currentBreakForce;
        _backWheelLeft.brakeTorque = currentBreakForce;

        var multip=input_axis_vector.y >= 0 ? 1f : 1f;
        // Steering applies only while mounted; for example, 15 times 0.5 input gives 7.5 degrees.
        currentTurnAngle = (saveData.isMounted) ? _MaxTurnAngle * input_axis_vector.x * multip : 0f;
        _frontWheelLeft.steerAngle = currentTurnAngle;
        _frontWheelRight.steerAngle = currentTurnAngle;

        
        // Runs every step for both axles, whether or not the car is mounted.
        ApplyAntiRollBar(_frontWheelLeft, _frontWheelRight);
        ApplyAntiRollBar(_backWheelLeft, _backWheelRight);

        
        UpdateWheelVisual(_frontWheelLeft, _frontLeftMesh);
        UpdateWheelVisual(_frontWheelRight, _frontRightMesh);
        UpdateWheelVisual(_backWheelLeft, _rearLeftMesh);
        UpdateWheelVisual(_backWheelRight, _rearRightMesh);
    }
    /// <summary>
    /// Sets the ignore state for every pair of one player collider and one collider under the car.
    /// </summary>
    private void IgnoreCollisionWithPlayer(bool ignore)
    {
        Collider[] playerCollider = cachedPlayerController.GetComponentsInChildren<Collider>();
        Collider[] combinedObjectCollider = GetComponentsInChildren<Collider>();
        foreach (var pcol in playerCollider)
        {
            foreach (var col in combinedObjectCollider)
            {
                Physics.IgnoreCollision(pcol, col, ignore);
            }
        }
    }
    private System.Collections.IEnumerator EnableCollisionAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        IgnoreCollisionWithPlayer(false);
    }

    #endregion

    // From SaveLoadObject
    public BaseSaveData GetSaveData()
    {
        return this.saveData;
    }

    /// <summary>
    /// Ignores data and only refreshes the save ID; mount state is not restored here.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();
    }

    // From IObjectInteractable
    public void SetIsInRange(bool inRange)
    {
        this.saveData.isInRange = isInRange = inRange;
    }
    public bool IsInRange()
    {
        return this.isInRange;
    }
    /// <summary>
    /// Clears both mount flags without restoring the field of view or moving the player.
    /// </summary>
    public void ResetInteracted()
    {
        this.WasInteracted = false;
        this.saveData.isMounted = false;
    }
    public void TriggerChallengeEvent()
    {
    }
}
