/*
 * Drives one enemy character: Awake caches components, base speeds and sound volumes, resolves a
 * randomized movement mode and creates an NPC_AI seeded with an initial state. Each frame, Update
 * does nothing but refresh the save snapshot until isSet becomes true. After that it steps the AI,
 * swaps agent speed on off-mesh links, moves the vertical pivot of swimming enemies and refreshes
 * the snapshot again. Public setters let other code change animation, sound, underground state and
 * shooting. Save and load go through ISaveLoadObject: GetSaveData hands out the snapshot, and the
 * two load methods restore health, pose and AI state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Demo._10_Kart.Scripts;
using FIMSpace.Basics;
using GameInput;
using TalnoDex.Scripts.Gadgets;
using TalnoDex.Scripts.HUD;
using TalnoDex.Scripts.LocalLevel;
using TalnoDex.Scripts.Player;
using KartGame.KartSystems;
using Plugins.Runtime.Animators;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Sounds;
using UG.Scripts.HighlightSubsystem;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Animations;
using UnityEngine.Serialization;
using RandomNameGenerator;
using TalnoDex.Scripts.NonPlayer.FootStepSounds;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts.Saving;
using UnityEngine.Events;
using UnityEngine.Profiling;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// Owns this enemy's NPC_AI instance and its EnemySaveData record. The class itself only calls
    /// enemyAI.Init, Update and Notify, and reads the AI's current state.
    /// </summary>
    public class NonPlayerController : MonoBehaviour, ISaveLoadObject
    {
        /// <summary>
        /// Filled from GetComponent in Awake. Update and SetWalkingAnim check it for null before
        /// use.
        /// </summary>
        [HideInInspector]
        public NavMeshAgent NavMeshAgentProperty;

        [SerializeField] private NonPlayerDamageInfliction _CharacterDamageInfliction;

        [SerializeField] public ContactDetectionWithPlayer _CharacterPlayerContactDetection;
        [SerializeField] public Transform yawEnd;
        [SerializeField] private GameObject body;
        [SerializeField] private SkinnedMeshFlinch meshFlinch;

        [SerializeField] private Renderer _Skin;
        [SerializeField] private Animator AnimatorProperty;

        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField]
        public MovementMode _MovementMode = MovementMode.Randomized;

        [SerializeField] [BackgroundColorELVARO]
        private float _AgentOffMeshLinkSpeed = 5;

        /// <summary>
        /// Copied into _cachedHitToStun in Awake, and copied again whenever a STUN notification
        /// arrives.
        /// </summary>
        [SerializeField] private int _HitToStun = 3;

        /// <summary>
        /// In Rage mode, extra run speed applies only once health falls below MaximumHealth * (1 -
        /// threshold). With 0.5 and a maximum of 100, that is below 50.
        /// </summary>
        [BackgroundColorELVARO] [SerializeField] private float _RageThreshold = 0.5f;

        [BackgroundColorELVARO] [SerializeField] public float _WanderingAttackRange = 10f;

        [SerializeField] public float _WaitingForPlayerInRange = 6f;

        [SerializeField] public bool _HasWaitingForPlayerDelay = true;
        [SerializeField] public float _WaitingForPlayerMinDelay;
        [SerializeField] public float _WaitingForPlayerMaxDelay = 1.5f;
        [SerializeField] private float _DistanceRotationSpeed = 5;
        [SerializeField] public float _TargetTimeChange;
        [SerializeField] public float _RunTimeChange = 0.5f;

        /// <summary>
        /// -1 leaves the agent's own avoidance priority unchanged.
        /// </summary>
        [SerializeField] public int navMeshAvoidenOvoidancePriority = -1;
        [SerializeField] private float _AgentExtraRunSpeed;
        [SerializeField] public bool _LockMovementTillAttackAnimEnd;

        /// <summary>
        /// Looked up by mode, and the first entry with a matching mode wins. Supplies the body
        /// material and the projectile and particle prefabs.
        /// </summary>
        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField]
        private List<MovementModeSkin> _MovementModeSkins;

        [BackgroundColorELVARO(0f, 0f, 1f)]
        [SerializeField]
        public GameObjectVariable playerTarget;

        [SerializeField] public ScentCollection playerScents;

        [SerializeField] private GameObjectCollection enemyArrowTargets;
        [SerializeField] private DifficultyLevelVariable _difficultyLevelVariable;
        [SerializeField] private PlayerDeathVariable _TargetPlayerDeath;
        [SerializeField] public BoolVariable isPlayerSwimming;
        [SerializeField] private CapsuleColliderVariable playerCapsuleCollider;
        [SerializeField] private bool _SetOnAwake;

        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField]
        private AIState _InitAIState;

        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField]
        public List<AIStateTransformData> _TranstormAIStateInfo;

        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField]
        public LoadAIStateMode _LoadAIStateMode;

        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField] 
        public List<AIStateTransformData> _AIStateOverridesOnLoad;

        [BackgroundColorELVARO]
        [SerializeField]
        public bool _HasDistanceAttack;

        [SerializeField] public bool _HasSnareAttack;
        [SerializeField] public float _SnareTimer;

        [SerializeField] public float _MinPlayerAttack = 3;
        [SerializeField] public float _MaxPlayerAttack = 10;
        [SerializeField] public float _SnareCooldown = 10;
        [SerializeField] public float _SnareRadius = 5f;
        [SerializeField] public float _SnareDuration = 2f;
        [SerializeField] public LayerMask _DistanceMask;
        [SerializeField] private Transform _DistanceProjectileParent;
        [SerializeField] private Vector3 _DistanceProjectileOffset;

        [SerializeField] private float _DistanceProjectileShootDelay = 1f;
        [SerializeField] [Range(0, 1f)] public float _TargetTimeFirstPhasePercent;
        [SerializeField] [Range(0, 1f)] public float _TargetTimeSecondPhasePercent;

        [BackgroundColorELVARO(1f, 0f, 0f)]
        [SerializeField]
        public LayerMask _SoundMask;

        [SerializeField] public LayerMask _FlyingMask;

        [BackgroundColorELVARO]
        [SerializeField]
        public bool _IsUndergroundEnemy;

        [SerializeField] private Transform _UndergroundPivot;
        [SerializeField] private Transform _UndergroundPos;
        [SerializeField] public float _DigSpeed = 1f;
        [SerializeField] public float _UnDigSpeed = 2f;
        [SerializeField] public float _UndergroundDistanceMin = 4f;
        [SerializeField] public float _UndergroundDistanceMax = 4f;
        [SerializeField] public bool _IsSwimmingEnemy;
        [SerializeField] private Transform _VerticalPivot;
        [SerializeField] private Transform _VerticalPivotEdge;

        [SerializeField] private SoundyProxy _MoveSound;
        [SerializeField] private SoundyProxy _RunSound;
        [SerializeField] private SoundyProxy _IdleSound;
        [SerializeField] private SoundyProxy _AttackSound;
        [SerializeField] private UnityEvent onFoundDeadInSave;
        [SerializeField] private UnityEvent onFoundAliveInSave;
        [SerializeField] private UnityEvent onAttack;
        [SerializeField] private UnityEvent onDistanceAttack;
        [SerializeField] private UnityEvent<bool> onWaitingForPlayerInRange;
        [SerializeField] private UnityEvent<bool> onUnderground;
        [SerializeField] private UnityEvent onIdle;
        [SerializeField] private UnityEvent onMove;
        [SerializeField] private UnityEvent<bool> onMoveMode;
        [SerializeField] private UnityEvent onStun;
        [SerializeField] private UnityEvent onSpawnFromWave;
        [SerializeField] private UnityEvent<AIState> onAIStateOverridedFromLoad;

        private static readonly int IsWalking = Animator.StringToHash("IsWalking");
        private static readonly int IsRangeAttack = Animator.StringToHash("IsRangeAttack");
        private static readonly int IsWaitingForPlayer = Animator.StringToHash("IsWaitingForPlayer");
        private static readonly int IsUnderground = Animator.StringToHash("IsUnderground");
        private static readonly int InstantDeath = Animator.StringToHash("InstantDeath");
        private static readonly int InstantIdle = Animator.StringToHash("InstantIdle");
        private static readonly int IsStun = Animator.StringToHash("IsStun");
        private static readonly int RunMultiplier = Animator.StringToHash("RunMultiplier");

        [SerializeField]
        public Transform[] BoxEdges;

        /// <summary>
        /// Refreshed from the AI state manager at the end of each active Update and stored as an
        /// int in the save data.
        /// </summary>
        public AIState currentAIState;

        /// <summary>
        /// Gates Update. It becomes true through _SetOnAwake, Set, OnRespawnEnd, or Spawn when
        /// _SetOnAwake is set.
        /// </summary>
        private bool isSet;

        /// <summary>
        /// Decreases by scaled delta time each active frame. ShootIfPossible fires only when it is
        /// at or below zero.
        /// </summary>
        private float _currentShootDelay;

        /// <summary>
        /// Rest local position of _VerticalPivot, taken in Awake. Swimming movement lerps around
        /// this point.
        /// </summary>
        private Vector3 cachedCurrentPivot;

        /// <summary>
        /// Scales the base agent speed whenever agent speed is assigned; Awake starts it at 1.
        /// </summary>
        public float AgentSpeedMultiplierFromAnimation { get; set; }

        /// <summary>
        /// Position at the end of the previous active Update, used to pin the enemy while the
        /// player is in the contact trigger.
        /// </summary>
        private Vector3 LastPosition { get; set; }

        /// <summary>
        /// Agent speed from Awake plus a random offset of up to 10%, so enemies of one prefab move
        /// at slightly different speeds.
        /// </summary>
        private float OriginalAgentSpeed { get; set; }

        /// <summary>
        /// Records which speed was last applied, so Update can tell normal speed from off-mesh-link
        /// speed.
        /// </summary>
        private float CurrentAgentSpeed { get; set; }

        /// <summary>
        /// Vector3.zero is read as no cached position by the swimming logic.
        /// </summary>
        public Vector3 CachedPlayerPosition { get; set; }

        private void Awake()
        {
            AgentSpeedMultiplierFromAnimation = 1f;
            if (_VerticalPivot != null)
                cachedCurrentPivot = _VerticalPivot.transform.localPosition;
            // Hands the player's capsule collider and death variable to the contact detector
            // before any frame runs.
            _CharacterPlayerContactDetection.ApplyTargetPlayerDataOnAwake(playerCapsuleCollider.Value,
                _TargetPlayerDeath);
            randomAnimBehaviours = AnimatorProperty.GetBehaviours<AnimatorRandomBehaviour>()?.ToList();
            NavMeshAgentProperty = GetComponent<NavMeshAgent>();
            if (NavMeshAgentProperty != null)
            {
                // Overrides the agent's avoidance priority only when a value other than -1 is
                // configured.
                if (navMeshAvoidenOvoidancePriority != -1)
                    NavMeshAgentProperty.avoidancePriority = navMeshAvoidenOvoidancePriority;
                // Base for SetWalkingAnim, which adds the run bonus on top of this value.
                _cachedNavMeshSpeed = NavMeshAgentProperty.speed;
            }
            else
                _cachedNavMeshSpeed = 0;

            if (_MoveSound != null)
            {
                _cachedMoveSoundDelay = _MoveSound.availableAgainTime;
                _cachedMoveSoundVolume = _MoveSound.GetVolume();
            }

            if (_IdleSound != null)
                _cachedIdleSoundVolume = _IdleSound.GetVolume();

            if (_RunSound != null)
                _cachedRunSoundVolume = _RunSound.GetVolume();

            if (NavMeshAgentProperty != null)
            {
                // Random offset in [0, speed * 0.1). For example, speed 3.5 gives an offset below
                // 0.35.
                var ranOff = UnityEngine.Random.Range(0, NavMeshAgentProperty.speed * 0.1f);

                OriginalAgentSpeed = NavMeshAgentProperty.speed + ranOff;
            }
            else
            {
                OriginalAgentSpeed = 0f;
            }


            // An enemy with _SetOnAwake runs its AI from the first frame; others wait for Set,
            // OnRespawnEnd or Spawn.
            if (_SetOnAwake)
            {
                isSet = true;
            }

            // Initial snapshot uses the start health and the spawn pose; saveID is filled later by
            // InitSaveID in Start.
            saveData = new EnemySaveData
            {
                health = GetComponent<Health>().GetStartHealth(),
                position = transform.position,
                rotation = new Vector4(transform.rotation.x, transform.rotation.y, transform.rotation.z,
                    transform.rotation.w)
            };
            // Randomized mode is resolved to Run or Normal before the AI is created with this
            // controller.
            RandomizeMovementMode();
            enemyAI = new NPC_AI();
            enemyAI.Init(gameObject, this, _InitAIState);
            // Starts the stun hit counter at the configured value.
            _cachedHitToStun = _HitToStun;
        }

        public void SpawnFromWave()
        {
            // Only raises the event; it does not change isSet or the AI.
            onSpawnFromWave?.Invoke();
        }

        void Start()
        {
            // Runs in Start so the SaveIDComponent, if any, is read once all components have
            // awoken.
            InitSaveID();
        }

        /// <summary>
        /// Persisted in save data; the load methods restore them.
        /// </summary>
        public bool _IsPointsGained;
        public bool _IsChallengeUpdated;
        private int _cachedHitToStun;

        private void Update()
        {
            // Health is fetched lazily; later code in Update reads it without a null check.
            if (cachedHealth == null)
                cachedHealth = GetComponent<Health>();
            // While inactive, only the save snapshot is refreshed; currentAIState keeps its last
            // value.
            if (!isSet)
            {
                CacheSaveData();
                return;
            }

            // Pushes the enemy back to last frame's position while the player is inside the
            // contact trigger, so it cannot move into the player.
            if (_CharacterPlayerContactDetection.IsPlayerInTrigger)
                transform.position = LastPosition;
            if (NavMeshAgentProperty != null)
            {
                if (NavMeshAgentProperty.enabled)
                {
                    // AI steps only while the player is alive and no level-end cutscene plays.
                    // Otherwise the enemy stops walking and its destination is set to its own
                    // position.
                    if (!_TargetPlayerDeath.Value.IsDead && !StartLevelEndCutscene.isPlaying)
                    {
                        // While an Attack state or a random-attack substate plays, the AI is not
                        // stepped. Instead a TRIGGERED notification is sent each frame and the
                        // agent is held in place.
                        if (_LockMovementTillAttackAnimEnd)
                        {
                            if (!AnimatorIsPlaying("Attack") &&
                                !IsAnimatorSubstateMachineTag(RandonBehaviourAnimHash.RandomAttack))
                            {
                                enemyAI.Update();
                            }
                            else
                            {
                                Notify((int)NPC_AI.StateNotifications.TRIGGERED, null);
                                AnimatorProperty.SetBool("IsWalking", false);
                                NavMeshAgentProperty.SetDestination(transform.position);
                            }
                        }
                        else
                        {
                            enemyAI.Update();
                        }
                    }
                    else
                    {
                        AnimatorProperty.SetBool("IsWalking", false);
                        NavMeshAgentProperty.SetDestination(transform.position);
                    }


                    // Entering a link applies link speed times the animation multiplier. The swap
                    // happens only when CurrentAgentSpeed exactly equals OriginalAgentSpeed, and
                    // SetWalkingAnim also writes CurrentAgentSpeed.
                    if (NavMeshAgentProperty.isOnOffMeshLink)
                    {
                        if (CurrentAgentSpeed == OriginalAgentSpeed)
                        {
                            NavMeshAgentProperty.velocity = Vector3.zero;
                            NavMeshAgentProperty.speed = _AgentOffMeshLinkSpeed * AgentSpeedMultiplierFromAnimation;
                            Debug.LogError("AgentSpeedMultiplierFromAnimation 1 " +
                                           AgentSpeedMultiplierFromAnimation);
                            CurrentAgentSpeed = _AgentOffMeshLinkSpeed;
                        }
                    }

                    // Leaving a link restores OriginalAgentSpeed times the animation multiplier,
                    // but only if link speed was the last one recorded. Velocity is zeroed on both
                    // swaps.
                    if (!NavMeshAgentProperty.isOnOffMeshLink)
                    {
                        if (CurrentAgentSpeed == _AgentOffMeshLinkSpeed)
                        {
                            NavMeshAgentProperty.velocity = Vector3.zero;
                            NavMeshAgentProperty.speed = OriginalAgentSpeed * AgentSpeedMultiplierFromAnimation;
                            Debug.LogError("AgentSpeedMultiplierFromAnimation 2" +
                                           AgentSpeedMultiplierFromAnimation);
                            CurrentAgentSpeed = OriginalAgentSpeed;
                        }
                    }
                }
            }


            if (_IsSwimmingEnemy)
            {
                // Living swimmer: an upward ray from the pivot edge on layer mask 1 << 17 that
                // hits within 0.1 sinks the pivot slowly toward rest minus (1,1,1).
                if (cachedHealth.HealthCount > 0)
                {
                    RaycastHit hit;
                    Physics.Raycast(_VerticalPivotEdge.transform.position, Vector3.up, out hit, Mathf.Infinity,
                        1 << 17);

                    if (hit.collider != null && hit.distance < 0.1f)
                    {
                        _VerticalPivot.localPosition = Vector3.Lerp(_VerticalPivot.localPosition,
                            cachedCurrentPivot - Vector3.one, TimeScaleController.DeltaTime * 0.1f);
                    }
                    else
                    {
                        // Otherwise, any collider named "WaterCollider" within 1.7 units counts as
                        // being in water.
                        var hitColliders = Physics.OverlapSphere(_VerticalPivotEdge.position, 1.7f);
                        var isInWater = false;

                        foreach (var coll in hitColliders)
                        {
                            if (String.Equals(coll.transform.gameObject.name, "WaterCollider"))
                            {
                                isInWater = true;
                            }
                        }

                        if (isInWater)
                        {
                            // In water, a swimming player with a cached position draws the pivot's
                            // height toward the player's height at a random rate between 0.1 and
                            // 0.5 times delta time.
                            if (CachedPlayerPosition != Vector3.zero &&
                                isPlayerSwimming.Value)
                            {
                                _VerticalPivot.position = new Vector3(_VerticalPivot.position.x,
                                    Mathf.Lerp(_VerticalPivot.position.y, CachedPlayerPosition.y,
                                        TimeScaleController.DeltaTime * UnityEngine.Random.Range(0.1f, 0.5f)),
                                    _VerticalPivot.position.z);
                            }
                            else if (Vector3.Distance(_VerticalPivot.position, playerTarget.Value.transform.position) >
                                     5f)
                            {
                                _VerticalPivot.localPosition = Vector3.Lerp(_VerticalPivot.localPosition,
                                    cachedCurrentPivot + new Vector3(
                                        0f, UnityEngine.Random.Range(0f, 1.5f), 0f),
                                    TimeScaleController.DeltaTime * UnityEngine.Random.Range(0.1f, 0.5f));
                            }
                        }
                        else
                        {
                            // Out of water, the pivot sinks slowly toward rest minus (1,1,1).
                            _VerticalPivot.localPosition = Vector3.Lerp(_VerticalPivot.localPosition,
                                cachedCurrentPivot - Vector3.one, TimeScaleController.DeltaTime * 0.1f);
                        }
                    }
                }
                else
                {
                    // Dead swimmer: if nothing on the mask lies within 0.25 above the pivot, the
                    // pivot rises by up to one unit per second for each overlapping water
                    // collider, so the body floats up.
                    RaycastHit hit;
                    Physics.Raycast(_VerticalPivot.transform.position, Vector3.up, out hit, Mathf.Infinity,
                        1 << 17);
                    if (hit.collider == null || hit.distance > 0.25f)
                    {
                        var hitColliders = Physics.OverlapSphere(_VerticalPivot.position, 1.7f);

                        foreach (var coll in hitColliders)
                        {
                            if (String.Equals(coll.transform.gameObject.name, "WaterCollider"))
                            {
                                _VerticalPivot.position = new Vector3(_VerticalPivot.position.x,
                                    Mathf.Lerp(_VerticalPivot.position.y,
                                        _VerticalPivot.position.y + 1, TimeScaleController.DeltaTime),
                                    _VerticalPivot.position.z);
                            }
                        }
                    }
                }
            }

            // Each frame while dead, sounds are stopped and the enemy is removed from the
            // arrow-hint target list.
            if (cachedHealth.IsDead)
            {
                _RunSound?.StopPlayingAllSounds(1);
                _IdleSound?.StopPlayingAllSounds(1);
                _MoveSound?.StopPlayingAllSounds(1);
                if (enemyArrowTargets.List.Contains(gameObject))
                {
                    enemyArrowTargets.List.Remove(gameObject);
                }
            }

            // Stored after the contact-trigger pin, so next frame's pin returns to this frame's
            // final position.
            LastPosition = transform.position;
            _currentShootDelay -= TimeScaleController.DeltaTime;
            currentAIState = enemyAI.stateManager.State.GetState();
            CacheSaveData();
        }

        /// <summary>
        /// Activates Update's full logic; it is never reset here.
        /// </summary>
        public void Set()
        {
            isSet = true;
        }

        /// <summary>
        /// Copies live health, flags, AI state and pose into saveData. Rotation is stored as a
        /// Vector4 holding the quaternion's x, y, z and w.
        /// </summary>
        private void CacheSaveData()
        {
            saveData.health = GetComponent<Health>().HealthCount;
            saveData.isPointsGained = _IsPointsGained;
            saveData.aiState = (int)currentAIState;
            saveData.isChallengeUpdated = _IsChallengeUpdated;
            var tran = transform;
            saveData.position = tran.position;
            saveData.rotation = new Vector4(tran.rotation.x, tran.rotation.y, tran.rotation.z, tran.rotation.w);
        }

        /// <summary>
        /// The cooldown resets even when the current skin lacks prefabs. In Run mode three
        /// projectiles fire, at -15, 0 and 15 degrees of yaw.
        /// </summary>
        public void ShootIfPossible()
        {
            if (_currentShootDelay <= 0)
            {
                var skin = GetMovementSkin();
                if (skin != null && skin.distanceProjectile != null && skin.distanceParticleGameObject != null)
                {
                    SpawnProjectile(0f, skin.distanceProjectile, skin.distanceParticleGameObject);

                    if (_MovementMode == MovementMode.Run)
                    {
                        SpawnProjectile(-15f, skin.distanceProjectile, skin.distanceParticleGameObject);
                        SpawnProjectile(15f, skin.distanceProjectile, skin.distanceParticleGameObject);
                    }

                    onDistanceAttack?.Invoke();
                }

                _currentShootDelay = _DistanceProjectileShootDelay;
            }
        }

        /// <summary>
        /// Returns the first skin whose mode equals the current _MovementMode, or null if there is
        /// none.
        /// </summary>
        public MovementModeSkin GetMovementSkin()
        {
            for (var i = 0; i < _MovementModeSkins.Count; i++)
            {
                if (_MovementModeSkins[i].mode == _MovementMode)
                    return _MovementModeSkins[i];
            }

            return null;
        }

        /// <summary>
        /// The projectile is placed at the projectile parent's position and rotated by the enemy's
        /// facing plus angle. Both prefabs must be set, and the projectile needs a Bullet component
        /// whose BoxCollider is set to ignore every collider on this enemy.
        /// </summary>
        private void SpawnProjectile(float angle, GameObject distanceProjectile, GameObject distanceParticleGameObject)
        {
            var projectileGameObject = Instantiate(distanceProjectile,
                transform.position + _DistanceProjectileOffset, Quaternion.identity,
                null);

            projectileGameObject.transform.position = _DistanceProjectileParent.transform.position;

            var rot = transform.rotation * Quaternion.Euler(0, angle, 0);
            projectileGameObject.transform.rotation = rot;
            var particle = Instantiate(distanceParticleGameObject,
                transform.position + _DistanceProjectileOffset, Quaternion.identity,
                _DistanceProjectileParent);
            particle.transform.localPosition = Vector3.zero;
            // The -90 yaw base turns the particle to match the firing direction, and the shot's
            // angle is applied on top.
            particle.transform.localRotation = Quaternion.Euler(0f, -90f, 0f) * Quaternion.Euler(0, angle, 0);
            foreach (var childCollider in transform.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(childCollider,
                    projectileGameObject.GetComponent<Bullet>().BoxCollider);
            }

            foreach (var childCollider in transform.GetComponents<Collider>())
            {
                Physics.IgnoreCollision(childCollider,
                    projectileGameObject.GetComponent<Bullet>().BoxCollider);
            }
        }


        /// <summary>
        /// Turns only around the vertical axis, because the direction's y is dropped. It covers
        /// part of the remaining angle each call, scaled by _DistanceRotationSpeed.
        /// </summary>
        public void RotateTowards(Transform target)
        {
            var direction = (target.position - transform.position).normalized;
            var lookRotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation,
                TimeScaleController.DeltaTime * _DistanceRotationSpeed);
        }

        /// <summary>
        /// A collision with another enemy sends TRIGGERED to both AIs; the other side is notified
        /// only if it has this controller.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == (int)GameLayers.Enemy)
            {
                var nc = collision.gameObject.GetComponent<NonPlayerController>();
                if (nc != null)
                {
                    nc.enemyAI.Notify((int)NPC_AI.StateNotifications.TRIGGERED, null);
                }

                enemyAI?.Notify((int)NPC_AI.StateNotifications.TRIGGERED, null);
            }
        }

        /// <summary>
        /// Same as collision: touching an enemy trigger alerts both AIs.
        /// </summary>
        private void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.layer == (int)GameLayers.Enemy)
            {
                var nc = collider.gameObject.GetComponent<NonPlayerController>();
                if (nc != null)
                {
                    nc.enemyAI.Notify((int)NPC_AI.StateNotifications.TRIGGERED, null);
                }


                enemyAI?.Notify((int)NPC_AI.StateNotifications.TRIGGERED, null);
            }
        }

        /// <summary>
        /// Tries random points in a sphere. The radius shrinks per attempt: with 5 attempts, i=0
        /// uses r and i=4 uses 0.6r. A point is accepted if an upward ray on _FlyingMask hits
        /// nothing or hits a FlyingZoneCollider, and the agent finds a complete path to it. The raw
        /// point is returned, not a NavMesh sample.
        /// </summary>
        public Vector3 RandomNavmeshLocationForFlyingEnemy(float radius, int attempts = 5)
        {
            var origin = transform.position;
            for (var i = 0; i < attempts; i++)
            {
                var lerpedRadius = Mathf.Lerp(radius, radius * 0.5f, (float)i / attempts);
                var randomDirection = (UnityEngine.Random.onUnitSphere * lerpedRadius);
                randomDirection += transform.position;

                Physics.Raycast(randomDirection, Vector3.up, out var hit, Mathf.Infinity, _FlyingMask);
                var shouldTryRandomize = hit.collider == null;
                if (!shouldTryRandomize && hit.collider != null &&
                    hit.collider.gameObject.GetComponent<FlyingZoneCollider>() != null)
                {
                    shouldTryRandomize = true;
                }

                if (shouldTryRandomize)
                {
                    var myNavMeshPath = new NavMeshPath();
                    NavMeshAgentProperty.CalculatePath(randomDirection, myNavMeshPath);

                    if (myNavMeshPath.status == NavMeshPathStatus.PathComplete)
                    {
                        return randomDirection;
                    }
                }
            }

            // After all attempts fail, it retries at 75% of the radius while the radius exceeds 1.
            // Radius 2 goes 1.5, 1.125, 0.84375, then returns the current position.
            if (radius > 1f)
            {
                return RandomNavmeshLocationForFlyingEnemy(radius * 0.75f, attempts);
            }

            return origin;
        }

        /// <summary>
        /// Keeps the farthest candidate that snaps to the NavMesh within 2 units and has a complete
        /// path. It returns the current position if none qualify.
        /// </summary>
        public Vector3 RandomNavmeshLocation(float radius, int attempts = 5)
        {
            var origin = transform.position;
            Vector3 bestPosition = origin;
            float bestDistance = 0f;

            NavMeshPath path = new NavMeshPath();

            for (int i = 0; i < attempts; i++)
            {
                // Raising the random value to the 0.25 power biases it toward 1, so most samples
                // lie near the full radius. For example, value 0.0625 gives 0.5, so the radius is
                // 0.8r; the range is [0.6r, r].
                float lerpedRadius = Mathf.Lerp(radius * 0.6f, radius, Mathf.Pow(UnityEngine.Random.value, 0.25f));
                Vector3 randomDirection = UnityEngine.Random.onUnitSphere * lerpedRadius + origin;

                if (NavMesh.SamplePosition(randomDirection, out var navMeshHit, 2f, NavMesh.AllAreas))
                {
                    if (NavMeshAgentProperty.CalculatePath(navMeshHit.position, path) &&
                        path.status == NavMeshPathStatus.PathComplete)
                    {
                        float dist = Vector3.Distance(origin, navMeshHit.position);

                        if (dist > bestDistance)
                        {
                            bestDistance = dist;
                            bestPosition = navMeshHit.position;
                        }
                    }
                }
            }

            return bestPosition;
        }

        /// <summary>
        /// Adds this enemy to the arrow-hint list at most once; Update removes it on death.
        /// </summary>
        public void UpdateArrowHint()
        {
            if (!enemyArrowTargets.List.Contains(gameObject))
            {
                enemyArrowTargets.List.Add(gameObject);
            }
        }

        /// <summary>
        /// Only enemies with _SetOnAwake become active at once; others stay idle until OnRespawnEnd
        /// or Set.
        /// </summary>
        public void Spawn()
        {
            isSet = _SetOnAwake;
            AnimatorProperty.SetTrigger("IsSpawn");
        }

        public void SpawnOnIdle()
        {
            AnimatorProperty.SetTrigger(InstantIdle);
        }

        public void OnRespawnEnd()
        {
            isSet = true;
        }

        /// <summary>
        /// Returns the live record that CacheSaveData updates every frame.
        /// </summary>
        public BaseSaveData GetSaveData()
        {
            return saveData;
        }

        /// <summary>
        /// Linear scan of the animator's parameters for a hash match.
        /// </summary>
        private bool HasParameter(int paramHash)
        {
            foreach (var param in AnimatorProperty.parameters)
            {
                if (param.nameHash == paramHash)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only for Randomized. A difficulty-based chance picks Run, otherwise Normal, then
        /// the first matching skin's material is applied.
        /// </summary>
        private void RandomizeMovementMode()
        {
            if (_MovementMode == MovementMode.Randomized)
            {
                var chance = AlgorithmsHolder.GetDifficulityMultiplier_ForEnemyRandomizedWalkState(
                    _difficultyLevelVariable.Value);

                if (UnityEngine.Random.Range(0f, 1f) < chance)
                {
                    _MovementMode = MovementMode.Run;
                }
                else
                {
                    _MovementMode = MovementMode.Normal;
                }

                for (var i = 0; i < _MovementModeSkins.Count; i++)
                {
                    if (_MovementModeSkins[i].mode == _MovementMode)
                    {
                        _Skin.sharedMaterial = _MovementModeSkins[i].skin;
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Swaps only the material; _MovementMode and projectile selection stay unchanged.
        /// </summary>
        public void OverrideSkin(MovementMode movementMode)
        {
            for (var i = 0; i < _MovementModeSkins.Count; i++)
            {
                if (_MovementModeSkins[i].mode == movementMode)
                {
                    _Skin.sharedMaterial = _MovementModeSkins[i].skin;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets walk state, run-speed bonus, animator run multiplier and sound together. Example:
        /// Run mode, _AgentExtraRunSpeed 2, multiplier 0.5 gives a runSpeed of 1. Agent speed
        /// becomes base times the animation multiplier plus 1. The move-sound delay is scaled by (2
        /// - 1) / 2 = 0.5, clamped to at least 0.1.
        /// </summary>
        public void SetWalkingAnim(bool isWalking, float multiplier)
        {
            AnimatorProperty.SetBool(IsWalking, isWalking);

            float runSpeed;

            switch (_MovementMode)
            {
                case MovementMode.Normal:
                    runSpeed = 0;
                    multiplier = 0f;
                    break;
                case MovementMode.Run:
                    runSpeed = _AgentExtraRunSpeed * multiplier;
                    break;
                // Rage behaves like Normal above the health threshold and like Run below it.
                case MovementMode.Rage:
                {
                    runSpeed = 0;
                    if (cachedHealth == null)
                        cachedHealth = GetComponent<Health>();
                    if (cachedHealth.HealthCount < cachedHealth.MaximumHealth *
                        Mathf.Clamp(1f - _RageThreshold, 0, 1f))
                    {
                        runSpeed = _AgentExtraRunSpeed * multiplier;
                    }
                    else
                    {
                        runSpeed = 0;
                        multiplier = 0f;
                    }

                    break;
                }
                default:
                    runSpeed = 0;
                    break;
            }

            // The parameter lookup runs once and is cached for later calls.
            if (!HadRunMultiplierParamCheck)
            {
                HasRunMultiplierParameter = HasParameter(RunMultiplier);
                HadRunMultiplierParamCheck = true;
            }

            if (HasRunMultiplierParameter)
            {
                AnimatorProperty.SetFloat(RunMultiplier, multiplier);
            }

            // Records the speed without the animation multiplier; Update's off-mesh check compares
            // against this value.
            CurrentAgentSpeed = _cachedNavMeshSpeed + runSpeed;
            if (NavMeshAgentProperty != null)
                NavMeshAgentProperty.speed =
                    _cachedNavMeshSpeed * AgentSpeedMultiplierFromAnimation + runSpeed;

            if (!isWalking)
            {
                if (_RunSound != null)
                {
                    _RunSound.gameObject.SetActive(false);
                    _RunSound.StopPlayingAllSounds(1);
                }

                if (_MoveSound != null)
                    _MoveSound.StopPlayingAllSounds(1);
            }
            else
            {
                if (runSpeed > 0)
                {
                    var invertMul = (_AgentExtraRunSpeed - runSpeed) / _AgentExtraRunSpeed;
                    if (_MoveSound != null)
                        _MoveSound.availableAgainTime =
                            Mathf.Clamp(invertMul * _cachedMoveSoundDelay, 0.1f, _cachedMoveSoundDelay);

                    if (_RunSound != null)
                    {
                        var isActive = _RunSound.gameObject.activeSelf;

                        // The run loop switches on only at a bonus of 0.5 or more, and is forced
                        // to start when the object was inactive.
                        if (runSpeed >= 0.5f)
                        {
                            _RunSound.gameObject.SetActive(true);
                            if (!isActive)
                            {
                                _RunSound.GetComponent<SoundyProxy>().ForcePlay();
                            }
                        }
                    }
                }
                else
                {
                    if (_RunSound != null)
                    {
                        _RunSound.gameObject.SetActive(false);
                        _RunSound.StopPlayingAllSounds(1);
                    }

                    if (_MoveSound != null)
                        _MoveSound.availableAgainTime = _cachedMoveSoundDelay;
                }


                // Within 10 units, sounds play at full volume if a linecast that ignores
                // _SoundMask layers reaches the Player-tagged collider. Otherwise they play at one
                // fifth volume, including when there is no player.
                if (CalcDist() < 10f)
                {
                    RaycastHit hit = default;
                    if (playerTarget.Value != null)
                        Physics.Linecast(transform.position, playerTarget.Value.transform.position, out hit,
                            ~_SoundMask);
                    if (hit.collider != null && hit.collider.CompareTag("Player"))
                    {
                        _MoveSound?.OverrideVolume(_cachedMoveSoundVolume);
                        _IdleSound?.OverrideVolume(_cachedIdleSoundVolume);
                        _RunSound?.OverrideVolume(_cachedRunSoundVolume);
                    }
                    else
                    {
                        _MoveSound?.OverrideVolume(_cachedMoveSoundVolume / 5f);
                        _IdleSound?.OverrideVolume(_cachedIdleSoundVolume / 5f);
                        _RunSound?.OverrideVolume(_cachedRunSoundVolume / 5f);
                    }

                    // Move events fire only within this 10-unit range.
                    onMove?.Invoke();
                    onMoveMode?.Invoke(isWalking);
                }
            }
        }

        public void StopAnimation()
        {
            AnimatorProperty.StopPlayback();
        }

        public void SetStun()
        {
            AnimatorProperty.SetTrigger(IsStun);
        }

        /// <summary>
        /// Alerts the AI; it does nothing if the AI is not yet created.
        /// </summary>
        public void SetEnemyTriggered()
        {
            enemyAI?.Notify((int)NPC_AI.StateNotifications.TRIGGERED, null);
        }

        public void NotifyEnemyDeath()
        {
            enemyAI?.Notify((int)NPC_AI.StateNotifications.DEATH, null);
        }

        public void TriggerIdleEvent()
        {
            // Idle event fires only within 10 units of the player, or always when there is no
            // player, since CalcDist then returns 0.
            if (CalcDist() < 10f)
            {
                onIdle?.Invoke();
            }
        }

        public void SetWaitingForPlayerState(bool state)
        {
            AnimatorProperty.SetBool(IsWaitingForPlayer, state);
            onWaitingForPlayerInRange?.Invoke(state);
        }

        public void SetRangeAttack()
        {
            AnimatorProperty.SetTrigger(IsRangeAttack);
        }

        /// <summary>
        /// Each call moves the pivot one lerp step toward the dig or surface position, so it must
        /// be called every frame to finish. Attack sound is muted while underground.
        /// </summary>
        public void SetUndergroundState(bool state)
        {
            if (!_IsUndergroundEnemy)
                return;
            if (state)
                _UndergroundPivot.localPosition = Vector3.Lerp(_UndergroundPivot.localPosition,
                    _UndergroundPos.localPosition, TimeScaleController.DeltaTime * _DigSpeed);
            else
                _UndergroundPivot.localPosition = Vector3.Lerp(_UndergroundPivot.localPosition, Vector3.zero,
                    TimeScaleController.DeltaTime * _UnDigSpeed);
            onUnderground.Invoke(state);
            _AttackSound.IsEnabled = !state;
            AnimatorProperty.SetBool(IsUnderground, state);
        }

        public bool IsDamagings()
        {
            return _CharacterDamageInfliction.IsDamaging;
        }

        /// <summary>
        /// Maps the AI's current state through _TranstormAIStateInfo; returns None when no entry
        /// matches.
        /// </summary>
        public AIState GetTransformState()
        {
            var currentState = enemyAI.stateManager.State.GetState();

            for (var i = 0; i < _TranstormAIStateInfo.Count; i++)
            {
                if (_TranstormAIStateInfo[i].from == currentState)
                {
                    return _TranstormAIStateInfo[i].to;
                }
            }

            return AIState.None;
        }

        /// <summary>
        /// Returns None when the saved state has no override entry.
        /// </summary>
        public AIState GetOverriddenStateOnLoad(AIState savedState)
        {
            for (var i = 0; i < _AIStateOverridesOnLoad.Count; i++)
            {
                if (_AIStateOverridesOnLoad[i].from == savedState)
                {
                    return _AIStateOverridesOnLoad[i].to;
                }
            }

            return AIState.None;
        }

        /// <summary>
        /// Scans the level objects for an entry with this enemy's saveID; the matching entry must
        /// be an EnemySaveData or the cast throws. The agent is disabled while the enemy is moved
        /// to the saved pose.
        /// </summary>
        public void LoadFromString(GameData data)
        {
            InitSaveID();
            if (data?.levelSaveData?.levelObjects != null)
            {
                if (data.levelSaveData?.levelObjects.Count > 0)
                {
                    foreach (var levelObject in data.levelSaveData.levelObjects)
                    {
                        if (levelObject.saveID == saveData.saveID)
                        {
                            NavMeshAgentProperty.enabled = false;
                            var isAlive = true;
                            saveData = (EnemySaveData)levelObject;
                            _IsPointsGained = saveData.isPointsGained;
                            _IsChallengeUpdated = saveData.isChallengeUpdated;
                            GetComponent<Health>().SetHealth(saveData.health);
                            // Saved zero health plays the instant-death animation and runs the
                            // destroyed check, and the agent stays disabled.
                            if (saveData.health <= 0)
                            {
                                AnimatorProperty.SetTrigger(InstantDeath);
                                onFoundDeadInSave?.Invoke();
                                isAlive = false;
                                GetComponent<Health>().CheckDestroyed();
                            }
                            else
                            {
                                AnimatorProperty.SetTrigger(InstantIdle);
                                onFoundAliveInSave?.Invoke();
                            }

                            transform.position = saveData.position;
                            var rot = new Quaternion
                            {
                                x = saveData.rotation.x,
                                y = saveData.rotation.y,
                                z = saveData.rotation.z,
                                w = saveData.rotation.w
                            };
                            transform.rotation = rot;


                            // A living enemy gets its agent back, with its destination set to
                            // where it stands so it does not resume an old path.
                            if (isAlive)
                            {
                                NavMeshAgentProperty.enabled = true;
                                NavMeshAgentProperty.SetDestination(saveData.position);
                            }

                            var aiStateSave = saveData.aiState;
                            // Unknown state numbers are ignored, leaving the AI in its initial
                            // state.
                            if (Enum.IsDefined(typeof(AIState), aiStateSave))
                            {
                                var currentAIState = (AIState)aiStateSave;
                                switch (_LoadAIStateMode)
                                {
                                    case LoadAIStateMode.Override:
                                        var overriddedState = GetOverriddenStateOnLoad(currentAIState);
                                        // The override applies only if one exists and differs from
                                        // the initial state. The method then returns, ending the
                                        // scan.
                                        if (overriddedState != AIState.None)
                                            if (_InitAIState != overriddedState)
                                            {
                                                AIStateTransformData.SetNextState(gameObject, enemyAI,
                                                    overriddedState);
                                                onAIStateOverridedFromLoad?.Invoke(currentAIState);
                                                return;
                                            }

                                        break;
                                    case LoadAIStateMode.Classic:
                                        AIStateTransformData.SetNextState(gameObject, enemyAI, currentAIState);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Cached result of the RunMultiplier parameter check.
        /// </summary>
        private bool HasRunMultiplierParameter = false;
        private bool HadRunMultiplierParamCheck = false;
        /// <summary>
        /// Agent speed read in Awake, without the random offset.
        /// </summary>
        private float _cachedNavMeshSpeed;

        /// <summary>
        /// Move-sound delay and the three sound volumes captured in Awake, used to restore values
        /// after SetWalkingAnim scales them.
        /// </summary>
        private float _cachedMoveSoundDelay;
        private float _cachedMoveSoundVolume;
        private float _cachedIdleSoundVolume;
        private float _cachedRunSoundVolume;
        EnemySaveData saveData;
        Health cachedHealth;

        /// <summary>
        /// Per-enemy record held in the level save; saveID comes from BaseSaveData and is set by
        /// InitSaveID.
        /// </summary>
        [Serializable]
        public class EnemySaveData : BaseSaveData
        {
            [SerializeField] public float health;
            [SerializeField] public Vector3 position;
            [SerializeField] public Vector4 rotation;
            [SerializeField] public bool isPointsGained = false;
            [SerializeField] public bool isChallengeUpdated = false;
            /// <summary>
            /// AIState stored as its int value; the load methods check that the value is defined
            /// before casting it back.
            /// </summary>
            [SerializeField] public int aiState = 0;
        }
        /// <summary>
        /// True while the base layer's state length in seconds exceeds its normalized time. For
        /// example, a 1.2-second clip counts as playing until its normalizedTime passes 1.2.
        /// </summary>
        private bool AnimatorIsPlaying()
        {
            return AnimatorProperty.GetCurrentAnimatorStateInfo(0).length >
                   AnimatorProperty.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }

        private bool AnimatorIsPlaying(string stateName)
        {
            return AnimatorIsPlaying() && AnimatorProperty.GetCurrentAnimatorStateInfo(0).IsName(stateName);
        }

        private NPC_AI enemyAI;
        private List<AnimatorRandomBehaviour> randomAnimBehaviours;

        /// <summary>
        /// Matches the current base-layer full path hash against the state recorded by each
        /// AnimatorRandomBehaviour whose hash equals the requested one.
        /// </summary>
        private bool IsAnimatorSubstateMachineTag(RandonBehaviourAnimHash randonBehaviourAnimHash)
        {
            var stateInfo = AnimatorProperty.GetCurrentAnimatorStateInfo(0);

            if (randomAnimBehaviours != null && randomAnimBehaviours.Count > 0)
            {
                for (int i = 0; i < randomAnimBehaviours.Count; i++)
                {
                    if (stateInfo.fullPathHash == randomAnimBehaviours[i].StateInfo.fullPathHash &&
                        randomAnimBehaviours[i].AnimatorNameHash == randonBehaviourAnimHash)
                        return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Handles the notification locally, then forwards it to the AI. STUN resets the hit
        /// counter and HIT makes the mesh flinch. Params must hold an int for STUN and a Vector3
        /// for HIT, or the cast throws.
        /// </summary>
        public void Notify(int ID, object Params)
        {
            switch (ID)
            {
                case (int)NPC_AI.StateNotifications.STUN:
                    _ = (int)Params;
                    onStun?.Invoke();
                    _cachedHitToStun = _HitToStun;
                    break;
                case (int)NPC_AI.StateNotifications.HIT:
                    if (meshFlinch != null)
                    {
                        meshFlinch.Flinch((Vector3)Params);
                    }

                    break;
            }


            enemyAI?.Notify(ID, Params);
        }

        /// <summary>
        /// Restores from a record passed in directly. Unlike LoadFromString, it does not run the
        /// destroyed check for a dead enemy.
        /// </summary>
        public void LoadFromSaveData(BaseSaveData t)
        {
            InitSaveID();
            NavMeshAgentProperty.enabled = false;
            var isAlive = true;
            if (t is EnemySaveData)
            {
                saveData = (EnemySaveData)t;
                GetComponent<Health>().SetHealth(saveData.health);
                _IsPointsGained = saveData.isPointsGained;
                _IsChallengeUpdated = saveData.isChallengeUpdated;
                if (saveData.health <= 0)
                {
                    AnimatorProperty.SetTrigger(InstantDeath);
                    onFoundDeadInSave?.Invoke();
                    isAlive = false;
                }
                else
                {
                    AnimatorProperty.SetTrigger(InstantIdle);
                    onFoundAliveInSave?.Invoke();
                }

                transform.position = saveData.position;
                var rot = new Quaternion
                {
                    x = saveData.rotation.x,
                    y = saveData.rotation.y,
                    z = saveData.rotation.z,
                    w = saveData.rotation.w
                };
                transform.rotation = rot;


                if (isAlive)
                {
                    NavMeshAgentProperty.enabled = true;
                    NavMeshAgentProperty.SetDestination(saveData.position);
                }


                var aiStateSave = saveData.aiState;
                if (Enum.IsDefined(typeof(AIState), aiStateSave))
                {
                    var currentAIState = (AIState)aiStateSave;
                    switch (_LoadAIStateMode)
                    {
                        case LoadAIStateMode.Override:
                            var overriddedState = GetOverriddenStateOnLoad(currentAIState);
                            if (overriddedState != AIState.None)
                                if (_InitAIState != overriddedState)
                                {
                                    AIStateTransformData.SetNextState(gameObject, enemyAI, overriddedState);
                                    onAIStateOverridedFromLoad?.Invoke(currentAIState);
                                    return;
                                }

                            break;
                        case LoadAIStateMode.Classic:
                            AIStateTransformData.SetNextState(gameObject, enemyAI, currentAIState);
                            break;
                    }
                }
            }
            else
            {
                // A record of another type is treated as a dead enemy: health zero, points and
                // challenge marked done, death animation, then the object is deactivated.
                Debug.LogError("NonPlayerController legacy save");
                saveData.health = 0;
                GetComponent<Health>().SetHealth(saveData.health);
                _IsPointsGained = true;
                _IsChallengeUpdated = true;
                if (saveData.health <= 0)
                {
                    AnimatorProperty.SetTrigger(InstantDeath);
                    onFoundDeadInSave?.Invoke();
                    isAlive = false;
                }
                else
                {
                    AnimatorProperty.SetTrigger(InstantIdle);
                    onFoundAliveInSave?.Invoke();
                }

                gameObject.SetActive(false);
            }
        }
        

        public void SetBodyVisibilityState(bool state)
        {
            // Toggles the body only when its active state actually changes.
            if (body != null)
            {
                if (body.activeSelf != state)
                {
                    body.SetActive(state);
                }
            }
        }

        /// <summary>
        /// Distance to the player, or 0 when there is no player.
        /// </summary>
        private float CalcDist()
        {
            Vector3 pos = transform.position;
            Vector3 target = playerTarget.Value != null ? playerTarget.Value.transform.position : transform.position;
            return Vector3.Distance(pos, target);
        }

        /// <summary>
        /// Casts forward up to 1 unit on layer mask 1 &lt;&lt; 17 and draws a 1.5-unit yellow debug
        /// line.
        /// </summary>
        public bool IsSomethingInFrontOf()
        {
            Physics.Raycast(transform.position, transform.TransformDirection(Vector3.forward) * 1.5f, out var hit, 1f,
                1 << 17);

            Debug.DrawLine(transform.position, transform.position + transform.TransformDirection(Vector3.forward) * 1.5f,
                Color.yellow);
            return hit.collider != null;
        }

        /// <summary>
        /// Leaves saveID unchanged when there is no SaveIDComponent.
        /// </summary>
        private void InitSaveID()
        {
            var saveIDComponent = GetComponent<SaveIDComponent>();

            if (saveIDComponent != null)
            {
                saveData.saveID = saveIDComponent.saveID;
            }
        }

        /// <summary>
        /// Randomized is resolved in Awake to Run or Normal; Rage adds run speed only below the
        /// health threshold.
        /// </summary>
        [Serializable]
        public enum MovementMode
        {
            Normal = 0,
            Run = 1,
            Randomized = 2,
            Rage = 4
        }

        /// <summary>
        /// Associates a movement mode with the body material and the prefabs used by distance
        /// attacks.
        /// </summary>
        [Serializable]
        public class MovementModeSkin
        {
            public MovementMode mode;
            public Material skin;
            public GameObject distanceProjectile;
            public GameObject distanceParticleGameObject;
        }
    }
}
