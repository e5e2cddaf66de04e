/*
 * Runs a rideable port crane. The platform turns on its yaw axis, and two physics ropes built from
 * HingeJoint chains hold a hook that can be raised or lowered. Interact toggles mounting, which
 * swaps the FOV and fog and moves the player onto the crane. While mounted, FixedUpdate turns
 * movement input into rotation and lift, with limits from the cargo collision detector. Update
 * spins the valves to match the yaw change, re-attaches the hook joints and hides rope segments
 * above a mask point. Either Start or LoadFromString builds the ropes once; isInitialized records
 * that it has been done. Rotation, lift offset and mount state go into the save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalnoDex.Scripts.Player;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using Rewired;



/// <summary>
/// Vehicle portal crane
/// </summary>
public class LevelObjectVehicle_PortCrane : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    [Header("Main")]
    [SerializeField] public bool _disableActionCheck = default;
    [SerializeField] public string _ActionText = default;
    [SerializeField] public string _ActionHintText = default;
    [SerializeField] public int _RequiredPlayerLevel = default;
    [SerializeField] public float _speed = 10f;
    [SerializeField] public float _rotationSpeed = 5f;
    [SerializeField] public float _gravityAcceleration = 1f;
    [SerializeField] public float _rotationAcceleration = 5f;
    [SerializeField] public bool _freezeRigidbodyPosY = true;
    [SerializeField] public int _VehicleFOV = 80;

    [SerializeField] public Transform _mainPivot = default;
    [SerializeField] public Transform _mountPivot = default;
    [SerializeField] public Transform _unMountPivot = default;


    [Header("Crane Rope Settings")]
    [SerializeField] public GameObject ropeSegmentPrefab;
    [SerializeField] public Transform startPointL;
    [SerializeField] public Transform startPointR;
    [SerializeField] public Transform ropeMaskPoint;
    [SerializeField] public int segmentCount = 15;
    [SerializeField] public float segmentLength = 0.2f;
    [SerializeField] public float valveSpeedMultiplier = 1f;
    [SerializeField] public Transform hook;
    [SerializeField] public Transform cargoPivot;
    [SerializeField] public Transform valveL;
    [SerializeField] public Transform valveR;

    // Физика
    [SerializeField] public float massMultiplier = 1f;               // Множитель массы звена верёвки
    [SerializeField] public float dragMultiplier = 1f;               // Множитель линейного сопротивления
    [SerializeField] public float angularDragMultiplier = 1f;        // Множитель углового сопротивления
    [SerializeField] public float defaultJointMassMultiplier = 1f;   // Множитель массы верёвки на joint

    [Header("Cargo Object Settings")]
    [SerializeField] private CraneCollisionDetector cargoCollisionDetector;
    [SerializeField] private float defaultHookYOffset;

    [Header("SOA")]
    [SerializeField] private GameObjectVariable playerTarget = default;
    [SerializeField] private PlayerInputActionsVariable _PlayerInputActions;
    [SerializeField] private IntVariable fovValue = default;
    [SerializeField] private StringGameEvent OnActionTriggered = default;
    [SerializeField] private StringGameEvent OnRequiredLevelTriggered = default;
    [SerializeField] private LevelInfoVariable currentLevel = default;
    [SerializeField] private IntGameEvent OnResetFog = default;

    [Header("Event")]
    [SerializeField] private UnityEvent onAwake;
    [SerializeField] private UnityEvent onMount;
    [SerializeField] private UnityEvent onUnMount;
    [SerializeField] private UnityEvent onMove;
    [SerializeField] private UnityEvent onStop;
    [SerializeField] private UnityEvent onFoundInSave;

    /// <summary>
    /// Save record for one crane. It is matched by saveID in LoadFromString and cast back to this
    /// type there.
    /// </summary>
    [Serializable]
    public class LevelObjectVehiclePortCraneSaveData : BaseSaveData
    {
        public bool isMounted;                    // Находится ли игрок в кране
        public bool isInRange;                  // В зоне взаимодействия с краном
        public float rotation;                // Вращение крана в мире
        public float hookYOffset;
    }

    /// <summary>
    /// Seconds the hook keeps simulating after the player leaves, before it is frozen as kinematic
    /// again.
    /// </summary>
    public float timeBeforeKinematic = 2.0f;

    private List<HingeJoint> ropeL;
    private List<HingeJoint> ropeR;
    private List<HingeJoint> allRope; // Плоский список всех шарниров для удобства
    private Rigidbody hookRb;
    private Coroutine kinematicCoroutine;
    private FixedJoint jointL;
    private FixedJoint jointR;
    private Vector3 initStartPointLPos;
    private Vector3 initStartPointRPos;
    private Vector3 initHookPos;
    private Vector3 currentStartPointLPos;
    private Vector3 currentStartPointRPos;
    private Vector3 currentHookPos;

    public bool WasInteracted { get; set; }
    public bool WasCollected { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }
    public bool IsGrounded { get; set; }

    private float previousYaw; // чтобы вычислять дельту вращения
    private float currentRotationSpeed = 0f;
    private bool isInRange;
    private bool fromSave;
    private int cachedFov;
    private bool isInitialized = false;

    /// <summary>
    /// Top limit for how far the rope anchors may be lifted above their starting height. It is set
    /// in Start.
    /// </summary>
    private float maxLiftDistance;
    private PlayerController cachedPlayerController;
    LevelObjectVehiclePortCraneSaveData saveData;

    public void Awake()
    {
        ActionText = _ActionText;
        RequiredPlayerLevel = _RequiredPlayerLevel;
        WasInteracted = false;
        saveData = new LevelObjectVehiclePortCraneSaveData
        {
            isMounted = false,
            rotation = _mainPivot != null ? _mainPivot.transform.eulerAngles.y : 0,
            hookYOffset = defaultHookYOffset
        };

        onAwake?.Invoke();
    }

    void Start()
    {
        InitSaveID();

        if (hook != null)
        {
            hookRb = hook.GetComponent<Rigidbody>();
        }

        if (cachedPlayerController == null)
        {
            if (playerTarget?.Value != null)
            {
                cachedPlayerController = playerTarget.Value.GetComponent<PlayerController>();
            }
        }

        // 90% of the total rope length. For example, 15 segments of 0.2 give 3.0 × 0.9 = 2.7 units
        // of lift.
        maxLiftDistance = (segmentCount * segmentLength) * 0.9f;

        // Инициализация только одного раза
        if (!isInitialized)
        {
            // Zero offsets place the anchors and hook at their scene positions. SetupRopes then
            // moves the hook to the rope ends, so the defaults are recorded again afterwards. That
            // makes later lift limits and offsets measure from the built rig.
            InitDefaultStartPoints();
            InitStartPointOffset(0);
            InitDefaultHookPoints();
            InitHookPointOffset(0);
            SetupRopes();
            InitDefaultStartPoints();
            InitDefaultHookPoints();
            previousYaw = _mainPivot != null ? _mainPivot.transform.eulerAngles.y : 0;
            isInitialized = true;
        }
    }

    private void InitSaveID()
    {
        SaveIDComponent saveIDComponent = GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
            saveData.saveID = saveIDComponent.saveID;
    }

    public void Interact()
    {
        // fromSave lets a crane restored from a save be toggled even when the player is not in the
        // trigger zone.
        if (isInRange || fromSave)
        {
            // Cancels a pending freeze from an earlier dismount so the hook is not made kinematic
            // while it is being ridden again.
            if (kinematicCoroutine != null)
            {
                StopCoroutine(kinematicCoroutine);
                kinematicCoroutine = null;
            }

            if (!_disableActionCheck && !string.IsNullOrEmpty(_ActionHintText))
            {
                string actionString = LocalizationManager.GetTranslation(_ActionHintText);
                OnActionTriggered?.Raise(actionString);
            }

            // The mount flag and the save record flip even when no PlayerController is cached.
            // Only the FOV, fog and player changes below depend on it.
            WasInteracted = !WasInteracted;
            saveData.isMounted = WasInteracted;
            if (cachedPlayerController != null)
            {
                if (WasInteracted)
                {
                    // Сразу включаем физику для крюка
                    if (hook != null && hookRb != null)
                    {
                        hookRb.isKinematic = false;
                    }

                    currentRotationSpeed = 0f; // сброс при входе
                    // The current FOV is stored so the dismount branch can restore it exactly.
                    cachedFov = fovValue.Value;
                    fovValue.Value = _VehicleFOV;
                    OnResetFog?.Raise((int)FogDataInfo.FogType.Vehicle);
                    cachedPlayerController.MoutVehicle(_mountPivot.transform);

                    onMount?.Invoke();
                }
                else
                {
                    // Restores the FOV cached when mounting. The hook keeps simulating until
                    // SetHookKinematicAfterDelay freezes it.
                    fovValue.Value = cachedFov;
                    OnResetFog?.Raise((int)FogDataInfo.FogType.Default);
                    cachedPlayerController.UnMountVehicle(_unMountPivot.transform);
                    currentRotationSpeed = 0f;

                    // Задержка перед kinematic
                    kinematicCoroutine = StartCoroutine(SetHookKinematicAfterDelay(timeBeforeKinematic));

                    onUnMount?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Repeats the mount side effects for a crane whose restored save says it is mounted. It does
    /// not flip WasInteracted, because LoadFromString has already set it from the save.
    /// </summary>
    public void SyncPlayerMountState()
    {
        if (saveData.isMounted)
        {
            if (kinematicCoroutine != null)
            {
                StopCoroutine(kinematicCoroutine);
                kinematicCoroutine = null;
            }

            if (cachedPlayerController == null)
            {
                if (playerTarget?.Value != null)
                {
                    cachedPlayerController = playerTarget.Value.GetComponent<PlayerController>();
                }
            }

            // Сразу включаем физику для крюка
            if (hook != null && hookRb != null)
            {
                hookRb.isKinematic = false;
            }

            currentRotationSpeed = 0f; // сброс при входе
            cachedFov = fovValue.Value;
            fovValue.Value = _VehicleFOV;
            OnResetFog?.Raise((int)FogDataInfo.FogType.Vehicle);
            cachedPlayerController.MoutVehicle(_mountPivot.transform);

            onMount?.Invoke();
        }
    }

    /// <summary>
    /// The hook is frozen only after the delay, so the rope can settle first. Interact and
    /// OnDestroy cancel it by stopping kinematicCoroutine.
    /// </summary>
    private IEnumerator SetHookKinematicAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (hook != null && hookRb != null)
        {
            hookRb.isKinematic = true;
        }
    }

    void FixedUpdate()
    {
        LocalMovementUpdate();
    }

    /// <summary>
    /// Valve and rope checks run every frame, while movement runs in FixedUpdate.
    /// </summary>
    void Update()
    {
        UpdateValvesRotation();

        // При необходимости повторно присоединяем физические связи
        if (jointL == null)
        {
            // Unity's overloaded null check also reports a destroyed joint as null, so a missing
            // hook joint is recreated on the next frame. Before the ropes exist, the Attach
            // methods return early and this check repeats each frame.
            AttachJointL();
        }
        if (jointR == null)
        {
            AttachJointR();
        }

        UpdateRopeVisibility();
    }
    
    void LocalMovementUpdate()
    {
        if (!isInitialized)
            return;

        // Nothing moves until initialization has finished, input is available and the player is
        // mounted.
        if (_PlayerInputActions.Value is not null)
        {
            if (WasInteracted)
            {
                // Вращение платформы по Y (game)
                Vector2 input = _PlayerInputActions.Value.GetAxis2D(ActionKeys.GroupMovement, ActionKeys.Move);

                // Only the lift axis is clamped here. Horizontal input is used as received.
                input.y = Mathf.Clamp(input.y, -1f, 1f);

                if(cargoCollisionDetector != null)
                {
                    // When the cargo is blocked below, lowering and all rotation stop, but raising
                    // still works. Otherwise only rotation toward a blocked side is cancelled.
                    if (cargoCollisionDetector.IsBlockedBottom)
                    {
                        if (input.y < 0f)
                            input.y = 0f;

                        input.x = 0f;
                    }
                    else
                    {
                        if (input.x > 0f && cargoCollisionDetector.IsBlockedRight)
                        {
                            input.x = 0f;
                        }
                        else if (input.x < 0f && cargoCollisionDetector.IsBlockedLeft)
                        {
                            input.x = 0f;
                        }
                    }
                }

                // currentRotationSpeed is applied as degrees per physics step, not scaled by delta
                // time.
                float targetRotationSpeed = input.x * _rotationSpeed;

                // Плавное ускорение
                currentRotationSpeed = Mathf.MoveTowards(currentRotationSpeed, targetRotationSpeed, _rotationAcceleration * TimeScaleController.DeltaTime);

                // One of these events fires on every physics step while mounted, not only when
                // motion starts or stops.
                if(currentRotationSpeed != 0f)
                    onMove?.Invoke();
                else
                    onStop?.Invoke();

                // Поворот платформы
                Quaternion deltaRotation = Quaternion.AngleAxis(currentRotationSpeed, Vector3.up);
                // The turn is applied in local space and builds on the current rotation. For
                // example, with _rotationSpeed 5, full input, _rotationAcceleration 5 and delta
                // time 0.02, the speed rises by 0.1 per step and reaches 5 degrees per step after
                // 50 steps.
                Quaternion newRotation = _mainPivot.transform.localRotation;
                newRotation *= deltaRotation;
                _mainPivot.transform.localRotation = newRotation;
                saveData.rotation = _mainPivot.transform.eulerAngles.y;

                float vertical = input.y;
                // Example: _speed 10, full up input and delta time 0.02 give a lift of 0.1 units
                // per step.
                float liftDelta = vertical * _speed *0.5f * TimeScaleController.DeltaTime;

                // Подъём и опускание платформы
                if (startPointL != null && startPointR != null && hook != null)
                {
                    // The limits are measured on the left anchor only. If it sits 2.65 above minY
                    // and maxLiftDistance is 2.7, a lift of 0.1 is cut to 0.05.
                    float minY = initStartPointLPos.y;              // нижний предел
                    float maxY = initStartPointLPos.y + maxLiftDistance; // верхний предел

                    // Только ограничиваем startPointL
                    float clampedDelta = Mathf.Clamp(startPointL.position.y + liftDelta, minY, maxY) - startPointL.position.y;

                    // Применяем одинаковый delta ко всем точкам
                    startPointL.position += Vector3.up * clampedDelta;
                    // The same clamped delta moves the right anchor and the hook, so the rig keeps
                    // its shape.
                    startPointR.position += Vector3.up * clampedDelta;
                    hook.position += Vector3.up * clampedDelta;

                    // Обновляем кэш текущих позиций
                    currentStartPointLPos = startPointL.position;
                    currentStartPointRPos = startPointR.position;
                    // The saved offset is the left anchor's height above its starting point.
                    // LoadFromString reapplies it to both anchors and the hook.
                    currentHookPos = hook.position;

                    // Обновляем saveData
                    saveData.hookYOffset = currentStartPointLPos.y - initStartPointLPos.y;
                }
            }
        }
    }

    /// <summary>
    /// Builds both ropes and attaches the hook. On a fresh build the current yaw is also written to
    /// the save data. When restoring, the saved yaw is kept, because LoadFromString has already
    /// applied it to the pivot.
    /// </summary>
    private void SetupRopes(bool isFromSave = false)
    {
        // Инициализация начального yaw
        if (!isFromSave)
        {
            saveData.rotation = previousYaw = _mainPivot.transform.eulerAngles.y;
        }
        else
        {
            previousYaw = _mainPivot.transform.eulerAngles.y;
        }

        // Проверка наличия всех необходимых компонентов
        if (ropeSegmentPrefab == null ||
            !ropeSegmentPrefab.GetComponent<HingeJoint>() ||
            !ropeSegmentPrefab.GetComponent<Rigidbody>())
        {
            // previousYaw is already updated when this early exit is taken. Without ropes, nothing
            // else is built.
            return;
        }

        if (startPointL == null || startPointR == null || hook == null)
        {
            return;
        }

        // Убеждаемся, что точки подвеса имеют кинематическое Rigidbody
        EnsureKinematicRigidbody(startPointL);
        // The anchors must have a kinematic Rigidbody before CreateRope, because the first segment
        // of each rope connects to it.
        EnsureKinematicRigidbody(startPointR);

        // Создаём левую и правую верёвку
        ropeL = CreateRope(startPointL, segmentCount, segmentLength);
        ropeR = CreateRope(startPointR, segmentCount, segmentLength);

        // Создаём плоский список всех шарниров для удобства
        allRope = new List<HingeJoint>();
        if (ropeL != null)
            allRope.AddRange(ropeL);
        if (ropeR != null)
            allRope.AddRange(ropeR);

        // Позиционируем хук исходя из последних звеньев верёвок
        if (ropeL.Count > 0 && ropeR.Count > 0)
        {
            // The hook is placed midway between the last segments of the two ropes before the
            // fixed joints are added.
            Vector3 hookPosition = (ropeL[ropeL.Count - 1].transform.position +
                                    ropeR[ropeR.Count - 1].transform.position) * 0.5f;
            hook.position = hookPosition;
        }

        // Настроим Rigidbody хука
        hookRb = hook.GetComponent<Rigidbody>();
        // The hook is reparented under this object. If _freezeRigidbodyPosY is set, its vertical
        // position is left to the lift code rather than gravity.
        if (hookRb == null)
            hookRb = hook.gameObject.AddComponent<Rigidbody>();

        // Сразу делаем хук дочерним для LevelObject
        hook.transform.SetParent(transform);

        if (_freezeRigidbodyPosY)
        {
            hookRb.constraints = RigidbodyConstraints.FreezePositionY;
        }

        // Присоединяем хук к последним звеньям верёвок
        AttachHookJoints();

        // Делаем хук кинематическим
        hookRb.isKinematic = true;
    }

    /// <summary>
    /// Segments above ropeMaskPoint are hidden. The connected mass scale of every joint then
    /// follows the share of visible segments.
    /// </summary>
    private void UpdateRopeVisibility()
    {
        int hiddenCount = 0;

        // Обработка левого списка
        if (ropeL != null)
        {
            foreach (HingeJoint hinge in ropeL)
            {
                if (hinge == null) continue;

                Renderer renderer = hinge.GetComponentInChildren<Renderer>();

                if (renderer == null) continue;

                // hiddenCount is taken from the left rope only, and the resulting scale is applied
                // to both ropes.
                bool shouldBeVisible = hinge.transform.position.y <= ropeMaskPoint.position.y;
                renderer.enabled = shouldBeVisible;

                if (!shouldBeVisible)
                    hiddenCount++;
            }
        }

        // Обработка правого списка
        if (ropeR != null)
        {
            foreach (HingeJoint hinge in ropeR)
            {
                if (hinge == null) continue;

                Renderer renderer = hinge.GetComponentInChildren<Renderer>();

                if (renderer == null) continue;

                bool shouldBeVisible = hinge.transform.position.y <= ropeMaskPoint.position.y;

                renderer.enabled = shouldBeVisible;
            }
        }

        // Обновляем массу всех шарниров
        if (allRope != null && allRope.Count > 0)
        {
            // Example: 15 segments with 5 hidden give 10/15 ≈ 0.67, multiplied by
            // defaultJointMassMultiplier. This code runs only when ropes exist, so segmentCount is
            // then above zero.
            float visibleFraction = Mathf.Clamp((float)(segmentCount - hiddenCount) / segmentCount, 0f, 1f);
            float computedMassScale = visibleFraction * defaultJointMassMultiplier;

            for (int i = 0; i < allRope.Count; i++)
            {
                if (allRope[i] != null)
                {
                    allRope[i].connectedMassScale = computedMassScale;
                }
            }
        }
    }

    private void AttachHookJoints()
    {
        AttachJointL();
        AttachJointR();
    }

    /// <summary>
    /// Replaces any existing joint, so there is at most one left fixed joint on the hook. It
    /// connects the hook to the last segment of the left rope.
    /// </summary>
    private void AttachJointL()
    {
        if (ropeL == null || ropeL.Count == 0) return;

        if (jointL != null)
        {
            Destroy(jointL);
        }

        jointL = hook.gameObject.AddComponent<FixedJoint>();
        jointL.connectedBody = ropeL[ropeL.Count - 1].GetComponent<Rigidbody>();
    }

    private void AttachJointR()
    {
        if (ropeR == null || ropeR.Count == 0) return;

        if (jointR != null)
        {
            Destroy(jointR);
        }

        jointR = hook.gameObject.AddComponent<FixedJoint>();
        jointR.connectedBody = ropeR[ropeR.Count - 1].GetComponent<Rigidbody>();
    }

    /// <summary>
    /// The divide and multiply by delta time cancel out when delta time is nonzero. The valves turn
    /// by the yaw change times valveSpeedMultiplier. For example, a yaw change from 350 to 10 is a
    /// DeltaAngle of 20, so the valves turn 20 degrees about their local X axis.
    /// </summary>
    private void UpdateValvesRotation()
    {
        float currentYaw = _mainPivot.transform.eulerAngles.y;
        float delta = Mathf.DeltaAngle(previousYaw, currentYaw) / TimeScaleController.DeltaTime;
        float rotationX = delta * TimeScaleController.DeltaTime * valveSpeedMultiplier;

        if (valveL != null)
        {
            valveL.Rotate(Vector3.right, rotationX, Space.Self);
        }
        if (valveR != null)
        {
            valveR.Rotate(Vector3.right, rotationX, Space.Self);
        }

        previousYaw = currentYaw;
    }

    /// <summary>
    /// Segment i spawns i × length below the anchor; with length 0.2, segment 3 spawns 0.6 below.
    /// Each segment's hinge connects to the segment above it, and the first connects to the
    /// anchor's Rigidbody.
    /// </summary>
    private List<HingeJoint> CreateRope(Transform startPoint, int count, float length)
    {
        List<HingeJoint> ropeJoints = new List<HingeJoint>();
        HingeJoint prev = null;

        // Создаём count звеньев
        for (int i = 0; i < count; i++)
        {
            // Рассчитываем позицию нового звена чуть ниже предыдущего (или startPoint для первого)
            Vector3 spawnPos = startPoint.position + Vector3.down * length * i;

            // Инстанцируем звено как дочерний от LevelObject
            GameObject segmentObj = Instantiate(ropeSegmentPrefab, spawnPos, Quaternion.identity);
            segmentObj.transform.SetParent(transform);

            // Настроим Rigidbody звена
            Rigidbody segmentRb = segmentObj.GetComponent<Rigidbody>();
            segmentRb.mass = 1f * massMultiplier;                 // легче, чтобы лучше свисала
            segmentRb.drag = 1f * dragMultiplier;
            segmentRb.angularDrag = 0.5f * angularDragMultiplier;

            // Настраиваем HingeJoint, чтобы сегмент вращался только вперёд/назад
            HingeJoint joint = segmentObj.GetComponent<HingeJoint>();
            // A forward hinge axis lets each segment swing only in one plane. The anchors sit at
            // ±0.5 on local Y, whatever the segment length.
            joint.axis = Vector3.forward;
            joint.useLimits = true;
            joint.anchor = new Vector3(0f, 0.5f, 0f);
            joint.connectedAnchor = new Vector3(0f, -0.5f, 0f);

            // Соединяем текущее звено с предыдущим (или с точкой подвеса для первого)
            joint.connectedBody = (i == 0)
                ? startPoint.GetComponent<Rigidbody>()
                : prev.GetComponent<Rigidbody>();

            prev = joint;
            ropeJoints.Add(joint);
        }

        return ropeJoints;
    }

    /// <summary>
    /// Убеждаемся у точки подвеса (startPointL / startPointR), что на них есть
    /// кинематический Rigidbody, чтобы HingeJoint работал.
    /// </summary>
    private void EnsureKinematicRigidbody(Transform point)
    {
        Rigidbody rb = point.GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = point.gameObject.AddComponent<Rigidbody>();
        }
        rb.isKinematic = true;
    }

    public void SetIsInRange(bool inRange)
    {
        // The range flag is also written to the save record.
        saveData.isInRange = isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    /// <summary>
    /// Clears the mount flags only. The FOV, fog and player state are left unchanged.
    /// </summary>
    public void ResetInteracted()
    {
        WasInteracted = false;
        saveData.isMounted = false;
    }

    public void TriggerChallengeEvent()
    {

    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    /// <summary>
    /// Looks for a saved entry with this crane's ID. Any entry with a matching ID must be a
    /// LevelObjectVehiclePortCraneSaveData, or the cast throws. If no entry matches, the ropes are
    /// built at defaultHookYOffset.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();

        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (BaseSaveData save in data.levelSaveData.levelObjects)
                {
                    if (save.saveID == saveData.saveID)
                    {
                        saveData = (LevelObjectVehiclePortCraneSaveData)save;

                        if (_mainPivot != null)
                        {
                            // Only the yaw comes from the save. The pivot's current X and Z angles
                            // are kept.
                            _mainPivot.transform.rotation = Quaternion.Euler(_mainPivot.transform.eulerAngles.x, saveData.rotation, _mainPivot.transform.eulerAngles.z);
                        }

                        // previousYaw is synced so the valves do not spin on the next frame from
                        // the jump in yaw.
                        previousYaw = _mainPivot != null ? _mainPivot.transform.eulerAngles.y : 0;
                        WasInteracted = saveData.isMounted;
                        // Mount side effects are not applied here. SyncPlayerMountState does that
                        // when isMounted is true.
                        fromSave = true;

                        InitDefaultStartPoints();
                        InitStartPointOffset(saveData.hookYOffset);

                        InitDefaultHookPoints();
                        InitHookPointOffset(saveData.hookYOffset);

                        // Passing true keeps the restored yaw in the save data. Setting
                        // isInitialized makes Start skip its own rope build if it runs later.
                        SetupRopes(true);
                        isInitialized = true;
                        return;
                    }
                }
            }
        }

        InitDefaultStartPoints();
        InitStartPointOffset(defaultHookYOffset);

        InitDefaultHookPoints();
        InitHookPointOffset(defaultHookYOffset);

        SetupRopes();
        isInitialized = true;
    }

    private void InitDefaultStartPoints()
    {
        if (startPointL != null)
        {
            initStartPointLPos = startPointL.position;
            currentStartPointLPos = startPointL.position;
        }
        if (startPointR != null)
        {
            initStartPointRPos = startPointR.position;
            currentStartPointRPos = startPointR.position;
        }
    }

    private void InitDefaultHookPoints()
    {
        if (hook != null)
        {
            initHookPos = hook.position;
            currentHookPos = hook.position;
        }
    }

    /// <summary>
    /// Moves both anchors to their recorded start height plus the offset. For example, a start
    /// height of 5 with an offset of 1.2 puts them at 6.2.
    /// </summary>
    private void InitStartPointOffset(float offset)
    {
        if (startPointL != null)
        {
            currentStartPointLPos = initStartPointLPos + Vector3.up * offset;
            startPointL.position = currentStartPointLPos;
        }

        if (startPointR != null)
        {
            currentStartPointRPos = initStartPointRPos + Vector3.up * offset;
            startPointR.position = currentStartPointRPos;
        }
    }

    private void InitHookPointOffset(float offset)
    {
        if (hook != null)
        {
            currentHookPos = initHookPos + Vector3.up * offset;
            hook.position = currentHookPos;
        }
    }

    /// <summary>
    /// Stops a pending hook freeze so it does not run after the crane is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        if (kinematicCoroutine != null)
        {
            StopCoroutine(kinematicCoroutine);
            kinematicCoroutine = null;
        }
    }
}
