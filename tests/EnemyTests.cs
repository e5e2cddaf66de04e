/*
 * Tests drive enemy, spawner, trail and stress components through simulated frames and check the
 * state each one reaches. The constructor builds a fresh scene with a tagged player at (0, 0, 8)
 * and shares the player's variables with every enemy. The helper `Enemy` assembles a controller
 * with a default state table that each test overrides by field name. `EngineLoop.Step` and
 * `EngineLoop.Run` advance time between assertions. Private state such as the AI object and
 * animator flags is read through reflection. Save tests build a record from one object and load it
 * into a freshly built one with the same save ID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Game.Tests.SceneBuilder;

namespace Game.Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Built per test in the constructor and placed at (0, 0, 8), so an enemy built at the
        /// origin starts 8 units from the player along +z.
        /// </summary>
        readonly GameObject player;
        /// <summary>
        /// Shared player variables handed both to the player controller and to every enemy. This
        /// lets the enemy find the player, its death and its capsule without searching the scene.
        /// </summary>
        readonly GameObjectVariable playerVar = Asset<GameObjectVariable>();
        readonly PlayerDeathVariable playerDeath = Asset<PlayerDeathVariable>();
        readonly CapsuleColliderVariable playerCapsule = Asset<CapsuleColliderVariable>();
        /// <summary>
        /// Snare flag that the player controller receives as `_IsSnared`. The vine test reads it to
        /// see whether the player is held.
        /// </summary>
        readonly BoolVariable snared = Asset<BoolVariable>();
        /// <summary>
        /// Scent markers added by `Scent` in call order. Tests that check a destination expect the
        /// first-added scent, at index 0.
        /// </summary>
        readonly ScentCollection scents = Asset<ScentCollection>();

        /// <summary>
        /// Read by `Enemy` only when an agent is created, so a change affects just the enemies
        /// built after it. Zero keeps an enemy standing at its start point.
        /// </summary>
        float agentSpeed = 3.5f;
        /// <summary>
        /// When set, `Enemy` builds onto this object instead of a new "Raptor". Components added to
        /// it beforehand, such as a vine or a flinch, then share the enemy's object.
        /// </summary>
        GameObject nextEnemy;

        /// <summary>
        /// xUnit builds a new instance for each test, so this scene, the player and the fields are
        /// fresh every time.
        /// </summary>
        public EnemyTests()
        {
            NewScene();
            // Added before the player and any enemy, so the time-scale component is present from
            // the first frame.
            Add<TimeScaleController>();
            player = new GameObject("Player") { tag = "Player" };
            player.transform.position = new Vector3(0, 0, 8);
            player.AddComponent<Health>();
            player.AddComponent<CapsuleCollider>();
            player.AddComponent<Rigidbody>();
            // The player controller gets the death, capsule and snare variables by field name. The
            // enemies read these same assets.
            Add<TalnoDex.Scripts.Player.PlayerController>(player, ("_PlayerDeathVariable", playerDeath), ("_CapsuleColliderVariable", playerCapsule), ("_IsSnared", snared));
            // Published last so the variable points at a fully built player.
            playerVar.Value = player;
        }

        // An enemy as a level holds it: agent, animator, health, contact trigger, the player's variables
        // and a state table; it runs from its first frame.
        NonPlayerController Enemy(AIState init, params (string field, object value)[] fields)
        {
            // Reusing `nextEnemy` keeps any components a test put there earlier, for example a
            // vine grower or a mesh flinch.
            var go = nextEnemy ?? new GameObject("Raptor");
            go.AddComponent<Health>();
            go.AddComponent<NavMeshAgent>().speed = agentSpeed;
            // The contact trigger sits on a child object with radius 1. It is the only
            // `SphereCollider` in the enemy's hierarchy, so
            // `GetComponentInChildren<SphereCollider>` in the burrowing test finds it.
            var contactGo = new GameObject("Contact");
            contactGo.transform.SetParent(go.transform);
            var contact = contactGo.AddComponent<SphereCollider>();
            (contact.radius, contact.isTrigger) = (1f, true);
            // Default field values keyed by name. `_SetOnAwake` starts the enemy in
            // `_InitAIState`. The transition table maps each idle or attack state to the state it
            // moves on to.
            var all = new Dictionary<string, object>
            {
                ["_CharacterPlayerContactDetection"] = contactGo.AddComponent<ContactDetectionWithPlayer>(),
                ["AnimatorProperty"] = go.AddComponent<Animator>(),
                ["_MovementMode"] = NonPlayerController.MovementMode.Normal,
                ["_MovementModeSkins"] = new List<NonPlayerController.MovementModeSkin>(),
                ["playerTarget"] = playerVar, ["playerScents"] = scents, ["_TargetPlayerDeath"] = playerDeath, ["playerCapsuleCollider"] = playerCapsule,
                ["_InitAIState"] = init, ["_SetOnAwake"] = true, ["BoxEdges"] = new Transform[0],
                ["_TranstormAIStateInfo"] = new List<AIStateTransformData>
                {
                    new AIStateTransformData { from = AIState.Waiting, to = AIState.Wandering },
                    new AIStateTransformData { from = AIState.Wandering, to = AIState.Attack },
                    new AIStateTransformData { from = AIState.Attack, to = AIState.Wandering },
                    new AIStateTransformData { from = AIState.WaitingForTrigger, to = AIState.Wandering },
                    new AIStateTransformData { from = AIState.WaitingForPlayerInRange, to = AIState.Attack },
                    new AIStateTransformData { from = AIState.WanderingAttackRange, to = AIState.Attack },
                },
                ["_AIStateOverridesOnLoad"] = new List<AIStateTransformData>(),
            };
            // A later entry with the same key replaces the default. A test passing `_MovementMode`
            // or `_TranstormAIStateInfo` therefore overrides rather than adds.
            foreach (var (f, v) in fields) all[f] = v;
            // The dictionary is flattened back into (name, value) pairs for `Add`.
            return Add<NonPlayerController>(go, all.Select(p => (p.Key, p.Value)).ToArray());
        }

        /// <summary>
        /// Each call adds one marker at the position and appends it to the shared collection. The
        /// order of calls decides which scent is `scents[0]`.
        /// </summary>
        void Scent(Vector3 position)
        {
            var s = Add<ScentObject>();
            s.transform.position = position;
            scents.Add(s);
        }

        /// <summary>
        /// Reads the controller's private animator, then the animator's private `m_Bools` table
        /// keyed by `Animator.StringToHash`. A flag never set is absent and counts as false.
        /// </summary>
        static bool AnimBool(NonPlayerController c, string name)
        {
            var animator = (Animator)typeof(NonPlayerController).GetField("AnimatorProperty", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
            var bools = (Dictionary<int, bool>)typeof(Animator).GetField("m_Bools", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(animator);
            return bools.TryGetValue(Animator.StringToHash(name), out var v) && v;
        }

        /// <summary>
        /// Returns a fresh event whose only listener appends `name` to `log`. Comparing the log
        /// afterwards shows how many times, and in what order, the event fired.
        /// </summary>
        static UnityEngine.Events.UnityEvent Counted(List<string> log, string name)
        {
            var e = new UnityEngine.Events.UnityEvent();
            e.AddListener(() => log.Add(name));
            return e;
        }

        /// <summary>
        /// Reads the state straight from the private `enemyAI` object. Tests use it where the
        /// assertion follows a call with no frame stepped in between.
        /// </summary>
        static IState State(NonPlayerController c) =>
            ((NPC_AI)typeof(NonPlayerController).GetField("enemyAI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c)).GetState();

        // ---- waiting → wandering → attacking, heading for the player's scent

        [Fact]
        public void Enemy_WithPlayerScentInRange_GoesFromWaitingToAttackAndHeadsForThePlayer()
        {
            // Two scents lie between the enemy at the origin and the player at z = 8, and the
            // first one (z = 7) is nearer the player.
            Scent(new Vector3(0, 0, 7));
            Scent(new Vector3(0, 0, 6));
            var enemy = Enemy(AIState.Waiting);

            // The default table moves Waiting to Wandering on the first step, then Wandering to
            // Attack on the next once a scent is in reach.
            EngineLoop.Step();
            Assert.Equal(AIState.Wandering, enemy.currentAIState);
            EngineLoop.Step();
            Assert.Equal(AIState.Attack, enemy.currentAIState);
            EngineLoop.Run(0.5f);

            // The agent heads for the first-added scent at z = 7, not the nearer one at z = 6.
            // After half a second it has moved past z = 1 and walks.
            Assert.Equal(new Vector3(0, 0, 7), enemy.NavMeshAgentProperty.destination);
            Assert.True(enemy.transform.position.z > 1f);
            Assert.True(AnimBool(enemy, "IsWalking"));

            // The scent lies beyond the player's edge: the enemy stops at the capsule the player handed over.
            EngineLoop.Run(5f);
            // Five more seconds let the agent close in. It must settle between z = 6 and 6.6,
            // short of the scent at 7 and the player at 8.
            Assert.InRange(enemy.transform.position.z, 6f, 6.6f);
        }

        [Fact]
        public void ShootIfPossible_InRunModeFiresThreeWaySpread_OncePerDelay()
        {
            // Template bullet placed far away at z = −50. It is excluded from the count below, so
            // only fired copies are counted.
            var bullet = Add<Bullet>();
            bullet.BoxCollider = bullet.gameObject.AddComponent<BoxCollider>();
            bullet.transform.position = new Vector3(0, 0, -50);
            var log = new List<string>();
            var muzzle = new GameObject("Muzzle").transform;
            // The enemy runs in Run mode, and the skin for Run supplies the projectile and the
            // particle object. `onDistanceAttack` logs each shot.
            var enemy = Enemy(AIState.WaitingForTrigger, ("_MovementMode", NonPlayerController.MovementMode.Run),
                ("_DistanceProjectileParent", muzzle), ("onDistanceAttack", Counted(log, "shot")),
                ("_MovementModeSkins", new List<NonPlayerController.MovementModeSkin>
                {
                    new NonPlayerController.MovementModeSkin { mode = NonPlayerController.MovementMode.Run, distanceProjectile = bullet.gameObject, distanceParticleGameObject = new GameObject("Spark") }
                }));

            // Two calls back to back: the second falls inside the delay and must fire nothing.
            enemy.ShootIfPossible();
            enemy.ShootIfPossible();

            // Yaws are rounded to whole degrees to drop float noise. Euler angles come back in
            // 0–360, so a −15° bullet reads 345 and sorts last, giving 0, 15, 345.
            var yaws = Object.FindObjectsOfType<Bullet>().Where(b => b != bullet).Select(b => (float)System.Math.Round(b.transform.eulerAngles.y)).OrderBy(y => y);
            Assert.Equal(new[] { 0f, 15f, 345f }, yaws);
            // One logged event for three bullets: one shot fires the whole three-way spread.
            Assert.Single(log);
        }

        // ---- save record restores an enemy dead or alive

        [Fact]
        public void SavedEnemy_LoadedIntoFreshEnemy_RestoresDeadOrAlive()
        {
            // Health 0 and points already gained before the record is taken. The step lets the
            // controller react to the death first.
            var dead = Enemy(AIState.WaitingForTrigger);
            dead.transform.position = new Vector3(3, 0, 3);
            dead.GetComponent<Health>().SetHealth(0);
            dead._IsPointsGained = true;
            EngineLoop.Step();
            var deadRecord = dead.GetSaveData();
            var alive = Enemy(AIState.WaitingForTrigger);
            alive.GetComponent<Health>().SetHealth(40);
            EngineLoop.Step();
            var aliveRecord = alive.GetSaveData();

            var log = new List<string>();
            // `fresh` wires both the dead and the alive event into one shared log. `fresh2` adds
            // only the alive one, so the log must read "dead" then "alive".
            var fresh = Enemy(AIState.WaitingForTrigger, ("onFoundDeadInSave", Counted(log, "dead")), ("onFoundAliveInSave", Counted(log, "alive")));
            // A dead record snaps the animator to InstantDeath, restores the position and points
            // flag, and turns the agent off.
            fresh.LoadFromSaveData(deadRecord);
            Assert.True(AnimBool(fresh, "InstantDeath"));
            Assert.Equal(new Vector3(3, 0, 3), fresh.transform.position);
            Assert.True(fresh._IsPointsGained);
            Assert.False(fresh.NavMeshAgentProperty.enabled);

            var fresh2 = Enemy(AIState.WaitingForTrigger, ("onFoundAliveInSave", Counted(log, "alive")));
            // An alive record restores health 40, snaps to InstantIdle and keeps the agent on.
            fresh2.LoadFromSaveData(aliveRecord);
            Assert.Equal(40, fresh2.GetComponent<Health>().HealthCount);
            Assert.True(AnimBool(fresh2, "InstantIdle"));
            Assert.True(fresh2.NavMeshAgentProperty.enabled);
            Assert.Equal(new[] { "dead", "alive" }, log);
        }

        [Fact]
        public void LegacySaveRecord_CountsAsDead_AndHidesTheEnemy()
        {
            var enemy = Enemy(AIState.WaitingForTrigger);
            // A plain `BaseSaveData` carries no enemy fields. Loading it marks the enemy dead,
            // sets both reward flags and deactivates its object.
            enemy.LoadFromSaveData(new BaseSaveData());
            Assert.True(enemy.GetComponent<Health>().IsDead);
            Assert.True(enemy._IsPointsGained && enemy._IsChallengeUpdated);
            Assert.False(enemy.gameObject.activeSelf);
        }

        [Fact]
        public void LoadFromString_MatchesSaveID_AndRestoresOrOverridesTheAIState()
        {
            // The enemy record uses save ID 7. The list also holds an unrelated record with ID 3
            // that must be skipped when matching.
            var record = new NonPlayerController.EnemySaveData { saveID = 7, health = 50, aiState = (int)AIState.Attack };
            var data = new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { new BaseSaveData { saveID = 3 }, record } } };
            // Classic mode restores the saved Attack state and health 50 as they are.
            var classic = Enemy(AIState.WaitingForTrigger, ("_LoadAIStateMode", LoadAIStateMode.Classic));
            classic.gameObject.AddComponent<SaveIDComponent>().saveID = 7;
            classic.LoadFromString(data);
            Assert.Equal(AIState.Attack, State(classic).GetState());
            Assert.Equal(50, classic.GetComponent<Health>().HealthCount);

            // Override mode maps a saved Attack to Wandering through `_AIStateOverridesOnLoad`.
            var overridden = Enemy(AIState.WaitingForTrigger, ("_LoadAIStateMode", LoadAIStateMode.Override),
                ("_AIStateOverridesOnLoad", new List<AIStateTransformData> { new AIStateTransformData { from = AIState.Attack, to = AIState.Wandering } }));
            overridden.gameObject.AddComponent<SaveIDComponent>().saveID = 7;
            overridden.LoadFromString(data);
            Assert.Equal(AIState.Wandering, State(overridden).GetState());
        }

        // ---- idle states

        [Fact]
        public void WaitingForTrigger_TakesNextWaitingPriority_AndLeavesWhenTriggered()
        {
            // The shared waiting priority is set first. A new waiting enemy takes the next value,
            // 90 + 1 = 91.
            NavMeshObstacleAvoidDataHolder.WaitingAvoidancePriority = 90;
            var enemy = Enemy(AIState.WaitingForTrigger);
            Assert.Equal(91, enemy.NavMeshAgentProperty.avoidancePriority);
            // A second of frames passes without a trigger, so the state must stay put.
            EngineLoop.Run(1f);
            Assert.Equal(AIState.WaitingForTrigger, enemy.currentAIState);

            // A trigger moves it on at once by the default table, WaitingForTrigger to Wandering.
            enemy.SetEnemyTriggered();
            Assert.Equal(AIState.Wandering, State(enemy).GetState());
        }

        [Fact]
        public void WaitingForPlayerInRange_MovesOnOnlyForAScentFoundWithinRange()
        {
            // Scents start at z = 10 and 11, which is 10 and 11 units from `enemy` at (20, 0, 0)
            // and about 22 from `atOrigin`. Neither enemy reacts.
            Scent(new Vector3(20, 0, 10));
            Scent(new Vector3(20, 0, 11));
            // With the waiting delay switched off, a scent in range turns the state straight to
            // Attack.
            var enemy = Enemy(AIState.WaitingForPlayerInRange, ("_HasWaitingForPlayerDelay", false));
            enemy.transform.position = new Vector3(20, 0, 0);
            var atOrigin = Enemy(AIState.WaitingForPlayerInRange, ("_HasWaitingForPlayerDelay", false));
            EngineLoop.Run(1f);
            Assert.Equal((AIState.WaitingForPlayerInRange, AIState.WaitingForPlayerInRange), (enemy.currentAIState, atOrigin.currentAIState));

            // Moving the first scent to 5 units from `enemy` brings it into the default range, so
            // WaitingForPlayerInRange moves on to Attack.
            scents[0].transform.position = new Vector3(20, 0, 5);
            EngineLoop.Run(1f);
            Assert.Equal(AIState.Attack, State(enemy).GetState());
        }

        // ---- wandering

        [Fact]
        public void Wandering_SetDestNotification_SendsTheAgentThere()
        {
            var enemy = Enemy(AIState.Wandering);
            EngineLoop.Step();
            // SET_DEST overrides the wandering destination straight away.
            enemy.Notify((int)NPC_AI.StateNotifications.SET_DEST, new Vector3(5, 0, 5));
            Assert.Equal(new Vector3(5, 0, 5), enemy.NavMeshAgentProperty.destination);

            Scent(new Vector3(0, 0, 15));
            // A range wanderer with a scent at 15, beyond its 10-unit range. Two extra steps check
            // that its wandering logic does not replace the notified destination.
            var ranged = Enemy(AIState.WanderingAttackRange, ("_WanderingAttackRange", 10f));
            EngineLoop.Step();
            ranged.Notify((int)NPC_AI.StateNotifications.SET_DEST, new Vector3(5, 0, 5));
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal(new Vector3(5, 0, 5), ranged.NavMeshAgentProperty.destination);
        }

        [Fact]
        public void WanderingRangeAttack_AttacksOnlyScentWithinItsRange()
        {
            // Scents at 15 and 16 sit outside the 10-unit range. Speed 0 keeps the enemy at the
            // origin so distances stay exact.
            Scent(new Vector3(0, 0, 15));
            Scent(new Vector3(0, 0, 16));
            agentSpeed = 0f;
            var enemy = Enemy(AIState.WanderingAttackRange, ("_WanderingAttackRange", 10f));
            EngineLoop.Run(1f);
            Assert.Equal(AIState.WanderingAttackRange, enemy.currentAIState);

            // Moving `scents[0]` to z = 5 puts it inside range, so the next second turns the state
            // to Attack.
            scents[0].transform.position = new Vector3(0, 0, 5);
            EngineLoop.Run(1f);
            Assert.Equal(AIState.Attack, enemy.currentAIState);
        }

        [Fact]
        public void Wandering_PicksANewDestinationOnlyWhenStuckForTwoSeconds()
        {
            // A fixed seed makes the random wandering destinations repeat from run to run.
            Random.InitState(3);
            var walker = Enemy(AIState.Wandering, ("_WanderingAttackRange", 50f));
            // Set between the two calls, so `walker` keeps speed 3.5 and only `stuck` cannot move.
            agentSpeed = 0f;
            var stuck = Enemy(AIState.Wandering, ("_WanderingAttackRange", 50f));
            EngineLoop.Step();
            var walkerDest = walker.NavMeshAgentProperty.destination;
            var stuckDest = stuck.NavMeshAgentProperty.destination;
            // At 1.9 s the stuck enemy keeps its destination. By 2.2 s it has picked a new one,
            // while the moving walker has not.
            EngineLoop.Run(1.9f);
            Assert.Equal(stuckDest, stuck.NavMeshAgentProperty.destination);

            EngineLoop.Run(0.3f);
            Assert.NotEqual(stuckDest, stuck.NavMeshAgentProperty.destination);
            Assert.Equal(walkerDest, walker.NavMeshAgentProperty.destination);
        }

        [Fact]
        public void FlyingEnemy_AttacksScentOnlyUnderOpenSkyOrAFlyingZone()
        {
            // Roof boxes on layer 18 span x ± 1 and z 4.5 to 8.5 at height 2.5, so each roof
            // covers the scents placed under it.
            GameObject Roof(float x)
            {
                var roof = new GameObject("Roof") { layer = 18 };
                roof.AddComponent<BoxCollider>();
                roof.transform.position = new Vector3(x, 2.5f, 6.5f);
                roof.transform.localScale = new Vector3(2, 1, 4);
                return roof;
            }
            // The roof at x = 0 is solid cover. The one at x = 10 also carries
            // `FlyingZoneCollider`.
            Roof(0);
            Roof(10).AddComponent<FlyingZoneCollider>();
            Scent(new Vector3(0, 0, 6));
            Scent(new Vector3(0, 0, 7));
            agentSpeed = 0f;
            // `_FlyingMask` selects layer 18. The transition table is replaced, so Waiting leads
            // to WanderingFly and then to AttackFly.
            var enemy = Enemy(AIState.Waiting, ("_FlyingMask", (LayerMask)(1 << 18)), ("_TranstormAIStateInfo", new List<AIStateTransformData>
            {
                new AIStateTransformData { from = AIState.Waiting, to = AIState.WanderingFly },
                new AIStateTransformData { from = AIState.WanderingFly, to = AIState.AttackFly },
            }));
            // Scents under the plain roof at x = 0 are not attacked, so the enemy stays in
            // WanderingFly.
            EngineLoop.Run(1f);
            Assert.Equal(AIState.WanderingFly, enemy.currentAIState);

            // Both scents move under the flying-zone roof. The enemy attacks and heads for the
            // first one at (10, 0, 6).
            scents[0].transform.position = new Vector3(10, 0, 6);
            scents[1].transform.position = new Vector3(10, 0, 7);
            EngineLoop.Run(1f);
            Assert.Equal(AIState.AttackFly, enemy.currentAIState);
            Assert.Equal(new Vector3(10, 0, 6), enemy.NavMeshAgentProperty.destination);
        }

        // ---- burrowing wander

        [Fact]
        public void UndergroundWander_DigsInWhenPlayerBeyondFocusDistance()
        {
            // The attack sound is disabled while the enemy is underground and enabled again when
            // it surfaces.
            var attackSound = Add<SoundyProxy>();
            var pivot = new GameObject("Pivot").transform;
            var under = new GameObject("Under").transform;
            // The underground target point sits 2 units below the root.
            under.localPosition = new Vector3(0, -2, 0);
            var states = new List<bool>();
            var onUnderground = new UnityEngine.Events.UnityEvent<bool>();
            onUnderground.AddListener(states.Add);
            agentSpeed = 0f;
            // Min and max underground distances are both 2, which makes the outcome below
            // independent of a random pick within that range.
            var enemy = Enemy(AIState.WanderingUndergroundState, ("_IsUndergroundEnemy", true), ("_UndergroundDistanceMin", 2f), ("_UndergroundDistanceMax", 2f),
                ("_UndergroundPivot", pivot), ("_UndergroundPos", under), ("_AttackSound", attackSound), ("onUnderground", onUnderground));
            // The contact trigger is widened to radius 3 for this test.
            enemy.GetComponentInChildren<SphereCollider>().radius = 3f;
            // Under these settings the player at z = 7 counts as beyond focus distance.
            // `onUnderground` reports true, IsUnderground is set and the attack sound goes off.
            player.transform.position = new Vector3(0, 0, 7);
            EngineLoop.Step();
            Assert.True(states.Last());
            Assert.True(AnimBool(enemy, "IsUnderground"));
            Assert.False(attackSound.IsEnabled);

            // At z = 5 the player is close enough: the enemy surfaces and the attack sound comes
            // back on.
            player.transform.position = new Vector3(0, 0, 5);
            EngineLoop.Step();
            Assert.False(states.Last());
            Assert.True(attackSound.IsEnabled);
        }

        // ---- chase and attack

        [Fact]
        public void Attack_WithoutReachableScent_StopsAndGoesBackToWandering()
        {
            // Same two scents as the approach test. After 0.2 s the attack is heading for the
            // first one at z = 7.
            Scent(new Vector3(0, 0, 7));
            Scent(new Vector3(0, 0, 6));
            var enemy = Enemy(AIState.Attack);
            EngineLoop.Run(0.2f);
            Assert.Equal(new Vector3(0, 0, 7), enemy.NavMeshAgentProperty.destination);

            // With the collection emptied there is no scent to chase. One step takes the enemy
            // back to Wandering.
            scents.List.Clear();
            EngineLoop.Step();
            Assert.Equal(AIState.Wandering, enemy.currentAIState);
        }

        [Fact]
        public void Attack_Stun_HoldsTheEnemyForHalfASecond()
        {
            Scent(new Vector3(0, 0, 7));
            Scent(new Vector3(0, 0, 6));
            var enemy = Enemy(AIState.Attack);
            EngineLoop.Step();
            // After 0.4 s the enemy is stunned and its destination is its own position. By 0.6 s
            // it is chasing again, which bounds the hold between those times.
            enemy.Notify((int)NPC_AI.StateNotifications.STUN, 0);
            EngineLoop.Run(0.4f);
            Assert.True(AnimBool(enemy, "IsStun"));
            Assert.Equal(enemy.transform.position, enemy.NavMeshAgentProperty.destination);

            EngineLoop.Run(0.2f);
            Assert.Equal(new Vector3(0, 0, 7), enemy.NavMeshAgentProperty.destination);
        }

        [Fact]
        public void LockOnAttack_FirstStandsAndAims_ThenChargesTheLockedScent()
        {
            Scent(new Vector3(0, 0, 7));
            Scent(new Vector3(0, 0, 6));
            // Lock-on timing: `_TargetTimeChange` is 9 with phase fractions 0.5 and 0.8.
            var enemy = Enemy(AIState.AttackLock, ("_TargetTimeChange", 9f), ("_TargetTimeFirstPhasePercent", 0.5f), ("_TargetTimeSecondPhasePercent", 0.8f));
            // For the first 2 s the enemy stands exactly at the origin while aiming. By 3 s it has
            // locked the first scent and moved past z = 1.
            EngineLoop.Run(2f);
            Assert.Equal(Vector3.zero, enemy.transform.position);

            EngineLoop.Run(1f);
            Assert.Equal(new Vector3(0, 0, 7), enemy.NavMeshAgentProperty.destination);
            Assert.True(enemy.transform.position.z > 1f);
        }

        // ---- vine snare

        [Fact]
        public void VineSnare_HoldsPlayerInRadiusWithLineOfSight_AndLetsGoWhenOutOfReach()
        {
            // Layer 9 is named "ThirdPerson" and the player is put on it with a box collider, so
            // the snare's overlap and sight checks can find the player.
            LayerMask.SetLayerName(9, "ThirdPerson");
            Add<CoroutineHandler>();
            player.AddComponent<BoxCollider>();
            player.layer = 9;
            // The player and both scents sit 4 to 4.4 units from the enemy, inside the 5-unit
            // snare radius.
            player.transform.position = new Vector3(0, 0, 4);
            Scent(new Vector3(0, 0, 4.2f));
            Scent(new Vector3(0, 0, 4.4f));
            agentSpeed = 0f;
            // The vine grower goes on `nextEnemy` so that `Enemy` builds the controller onto the
            // same object.
            nextEnemy = new GameObject("Vine plant");
            var vine = Add<VineGrowTowardsPlayer>(nextEnemy, ("vineTransform", new GameObject("Vine").transform), ("playerTarget", playerVar), ("isSnared", Asset<BoolVariable>()));
            var enemy = Enemy(AIState.AttackVineSnare, ("_SnareRadius", 5f), ("_SnareCooldown", 10f), ("_SnareDuration", 2f));

            // A single step snares: the vine activates and the shared snare flag turns true.
            EngineLoop.Step();
            Assert.True(vine.isActive);
            Assert.True(snared.Value);

            // Moving the first scent to z = 9 takes it outside the radius. The snare lets go and
            // the timer is set to the 10-second cooldown.
            scents[0].transform.position = new Vector3(0, 0, 9);
            EngineLoop.Step();
            Assert.False(snared.Value);
            Assert.Equal(10f, enemy._SnareTimer, 1);
        }

        // ---- projectile

        [Fact]
        public void Bullet_FliesForwardUntilItOverlapsTheMask()
        {
            var log = new List<string>();
            // The bullet hits only layer 17 and logs each hit.
            var bullet = Add<Bullet>(("_DistanceMask", (LayerMask)(1 << 17)), ("onHit", Counted(log, "hit")));
            EngineLoop.Step();
            // The test expects one step of forward travel to land z at 5/60, about 0.0833, to
            // three decimals.
            Assert.Equal(5f / 60f, bullet.transform.position.z, 3);

            // A wall on the masked layer is placed exactly where the bullet is. On the next step
            // the bullet must not move and must log a single hit.
            var wall = new GameObject("Wall") { layer = 17 };
            wall.AddComponent<BoxCollider>();
            wall.transform.position = bullet.transform.position;
            var at = bullet.transform.position;
            EngineLoop.Step();
            Assert.Equal(at, bullet.transform.position);
            Assert.Equal(new[] { "hit" }, log);
        }

        // ---- waves

        WaveController Waves(GameObject prefab, Transform root, int perWave, params (string, object)[] fields)
        {
            // Each call creates its own respawn point for `perWave` copies of the prefab under
            // `root`. The two waves therefore spawn from separate points, each after a 5-second
            // delay.
            NonPlayerRespawn Point() => Add<NonPlayerRespawn>(("_EnemyPrefab", prefab), ("_EnemyAmount", perWave), ("_SpawnRoot", root));
            var hub = Asset<HUBDataVariable>();
            // A fresh hub record with default fields.
            hub.Value = new GameData.HubSaveData();
            var all = new List<(string, object)>
            {
                ("_Waves", new[]
                {
                    new WaveController.Wave { _WaveDelay = 5, _Items = new[] { Point() } },
                    new WaveController.Wave { _WaveDelay = 5, _Items = new[] { Point() } },
                }),
                ("playerTarget", playerVar), ("_SpawnRoot", root), ("_hubDataVariable", hub),
            };
            // Extra fields are appended after the defaults, so a test can add event and counter
            // variables.
            all.AddRange(fields);
            return Add<WaveController>(all.ToArray());
        }

        GameObject WaveEnemyPrefab()
        {
            // The template enemy is parked at (100, 0, 100), away from the player and the spawn
            // roots.
            var prefab = Enemy(AIState.WaitingForTrigger);
            prefab.transform.position = new Vector3(100, 0, 100);
            return prefab.gameObject;
        }

        [Fact]
        public void WaveLevel_StartsAWave_SpawnsIt_AndMovesOnWhenItIsDead()
        {
            var root = new GameObject("Root").transform;
            var number = Asset<IntVariable>();
            var total = Asset<IntVariable>();
            var log = new List<string>();
            var waves = Waves(WaveEnemyPrefab(), root, 3, ("_CurrentWaveNumber", number), ("_TotalEnemiesInCurrentWave", total), ("_OnWaveStarted", Counted(log, "wave")));

            // Starting the run sets the wave number to 0, publishes the total of 3 and fires the
            // start event once.
            waves.Set();
            Assert.Equal(0, number.Value);
            Assert.Equal(3, total.Value);
            Assert.Single(log);

            // Nothing spawns at 4.9 s. All 3 enemies are under the root by 5.2 s, just after the
            // 5-second delay.
            EngineLoop.Run(4.9f);
            Assert.Equal(0, root.childCount);
            EngineLoop.Run(0.3f);
            Assert.Equal(3, root.childCount);

            // Killing all three ends the wave. Two steps later the number is 1 and the dead
            // enemies are gone from the root.
            foreach (Transform enemy in root) enemy.GetComponent<Health>().SetHealth(0);
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal(1, number.Value);
            Assert.Equal(0, root.childCount);
        }

        [Fact]
        public void WaveSave_LoadedIntoFreshWaves_RespawnsItsEnemiesDeadOrAlive()
        {
            var prefab = WaveEnemyPrefab();
            var first = new GameObject("Root").transform;
            var waves = Waves(prefab, first, 2);
            waves.gameObject.AddComponent<SaveIDComponent>().saveID = 5;
            waves.Set();
            // At 5.2 s the first wave's 2 enemies exist. The first is killed before the record is
            // taken.
            EngineLoop.Run(5.2f);
            first.GetChild(0).GetComponent<Health>().SetHealth(0);
            EngineLoop.Step();
            var record = waves.GetSaveData();

            var root = new GameObject("Root2").transform;
            var loaded = Waves(prefab, root, 2);
            loaded.gameObject.AddComponent<SaveIDComponent>().saveID = 5;
            loaded.LoadFromString(new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { record } } });

            // Loading respawns both enemies under the new root in saved order, the first dead and
            // the second alive.
            Assert.Equal(new[] { true, false }, root.Cast<Transform>().Select(t => t.GetComponent<Health>().IsDead));
        }

        [Fact]
        public void WaveSavedDuringItsCountdown_SpawnsAfterLoad_WhenTheSavedCountRunsOut()
        {
            var prefab = WaveEnemyPrefab();
            var waves = Waves(prefab, new GameObject("Root").transform, 2);
            waves.gameObject.AddComponent<SaveIDComponent>().saveID = 5;
            waves.Set();
            // The record is taken 2 s into the 5-second countdown. Disabling the original keeps it
            // from spawning alongside the loaded copy.
            EngineLoop.Run(2f);
            waves.gameObject.SetActive(false);

            var root = new GameObject("Root2").transform;
            var loaded = Waves(prefab, root, 2);
            loaded.gameObject.AddComponent<SaveIDComponent>().saveID = 5;
            loaded.LoadFromString(new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { waves.GetSaveData() } } });
            // The loaded countdown resumes with about 3 s left: nothing at 2.9 s, both enemies by
            // 3.2 s.
            EngineLoop.Run(2.9f);
            Assert.Equal(0, root.childCount);
            EngineLoop.Run(0.3f);
            Assert.Equal(2, root.childCount);
        }

        [Fact]
        public void WaveLoad_BelowRequiredPlayerLevel_HidesTheWaves()
        {
            var hub = Asset<HUBDataVariable>();
            // Vitality level 1 is below the required level 3, so loading hides the whole
            // controller.
            hub.Value = new GameData.HubSaveData { vitalityLevel = 1 };
            var waves = Add<WaveController>(("_Waves", new WaveController.Wave[0]), ("_hubDataVariable", hub), ("RequiredPlayerLevel", 3));
            waves.LoadFromString(new GameData());
            Assert.False(waves.gameObject.activeSelf);
        }

        // ---- the director's enemy groups

        AI.AIDirector Director(EnemyDirectorSpawnSettings mob, params (string, object)[] fields)
        {
            var points = new[] { 10f, 40f, 25f }.Select(z => new GameObject("Point").transform).ToList();
            // Spawn points relative to the player at z = 8: z = 18 is 10 units ahead, z = 48 is 40
            // ahead and z = −17 is 25 behind.
            points[0].position = new Vector3(0, 0, 18);
            points[1].position = new Vector3(0, 0, 48);
            points[2].position = new Vector3(0, 0, -17);
            var all = new List<(string, object)>
            {
                ("_PlayerTarget", playerVar), ("_SpawnPoints", points), ("_MobSettings", mob),
                ("_WandererSettings", new EnemyDirectorSpawnSettings { enabled = false, _Prefabs = new List<GameObject>() }),
            };
            all.AddRange(fields);
            return Add<AI.AIDirector>(all.ToArray());
        }

        /// <summary>
        /// Every group has a fixed size and a 5 to 8 second timer, and is checked against both the
        /// local spawn limit and the global not-dead cap.
        /// </summary>
        EnemyDirectorSpawnSettings Mob(int size, params GameObject[] prefabs) => new EnemyDirectorSpawnSettings
        {
            SpawnMinTime = 5, SpawnMaxTime = 8, MinSize = size, MaxSize = size, _Prefabs = prefabs.ToList(), _SpwnOptions = SpawnOption.CheckLocalSpawnLimit | SpawnOption.CheckGlobalNotDeadMax
        };

        [Fact]
        public void Director_SpawnsAGroupAtTheNearestPointBeyondSpawnRange_AfterItsTimer()
        {
            var prefab = Enemy(AIState.WaitingForTrigger).gameObject;
            prefab.AddComponent<NonPlayerDeath>();
            prefab.transform.position = new Vector3(100, 0, 100);
            var mob = Mob(2, prefab);
            var director = Director(mob);

            // None spawn before 4.9 s and the group is out by 8.1 s. Both land at z = −17, the
            // nearest point outside spawn range, since z = 18 is only 10 units away.
            EngineLoop.Run(4.9f);
            Assert.Empty(director.GetAllEnemies());
            EngineLoop.Run(3.2f);

            var enemies = director.GetAllEnemies();
            Assert.Equal(2, enemies.Count);
            Assert.All(enemies, e => Assert.Equal(new Vector3(0, 0, -17), e.controller.transform.position));
            // The settings cache counts enemies spawned this session, here the group of 2.
            Assert.Equal(2, mob._CachedCurrentSessionAmount);
        }

        [Fact]
        public void Director_SpawnsOnlyAtPointsInTheSettingsDirections()
        {
            var prefab = Enemy(AIState.WaitingForTrigger).gameObject;
            prefab.AddComponent<NonPlayerDeath>();
            prefab.transform.position = new Vector3(100, 0, 100);
            var mob = Mob(1, prefab);
            // Restricted to Front, the only valid point is z = 48, ahead of the player along +z.
            mob._Directions = new List<AI.AIDirector.SpawnDirection> { AI.AIDirector.SpawnDirection.Front };
            var director = Director(mob);
            EngineLoop.Run(8.1f);
            Assert.Equal(new Vector3(0, 0, 48), Assert.Single(director.GetAllEnemies()).controller.transform.position);
        }

        [Fact]
        public void Director_StopsAtLocalSpawnLimit_AndAtGlobalNotDeadMaxUntilOneDies()
        {
            var go = Enemy(AIState.WaitingForTrigger).gameObject;
            go.AddComponent<NonPlayerDeath>();
            go.transform.position = new Vector3(100, 0, 100);
            var limited = Mob(2, go);
            // Groups of 2 against a local limit of 3. After 16.1 s the count stops at 3 and the
            // settings refuse further spawns.
            limited.LocalSpawnLimit = 3;
            var director = Director(limited);
            EngineLoop.Run(16.1f);
            Assert.Equal(3, director.GetAllEnemies().Count);
            Assert.False(limited.IsPossibleToSpawn(director));

            var capped = Mob(3, go);
            // Groups of 3 with a global cap of 2 not-dead enemies yield 2. Killing one frees a
            // slot, and the list then holds 3, the dead one included.
            var director2 = Director(capped, ("GlobalNotDeadMax", 2));
            EngineLoop.Run(8.1f);
            Assert.Equal(2, director2.GetAllEnemies().Count);
            director2.GetAllEnemies()[0].controller.GetComponent<Health>().SetHealth(0);
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal(3, director2.GetAllEnemies().Count);
        }

        [Fact]
        public void Director_DiscardsEnemiesOutOfRange_AndDeadOnesAtTheShorterRange()
        {
            var go = Enemy(AIState.WaitingForTrigger).gameObject;
            go.AddComponent<NonPlayerDeath>();
            go.transform.position = new Vector3(100, 0, 100);
            var outOfRange = Mob(1, go);
            // One group is discarded when out of range. The other group is disabled and discarded
            // when its enemies are disabled or dead.
            outOfRange.discardOption = DiscardOption.DiscardOnOutOfRange;
            var whenDead = Mob(2, go);
            whenDead.discardOption = DiscardOption.DiscardWhenDisabled;
            whenDead.enabled = false;
            var director = Director(outOfRange, ("_SpecialsSettings", new List<EnemyDirectorSpawnSettings> { whenDead }));
            EngineLoop.Run(8.1f);
            // Two enemies are put straight into the disabled group's cache at z = 45, without
            // waiting for its timer.
            whenDead.AddCachedSpawned(Object.Instantiate(go, new Vector3(0, 0, 45), Quaternion.identity).GetComponent<NonPlayerController>(), 0);
            whenDead.AddCachedSpawned(Object.Instantiate(go, new Vector3(0, 0, 45), Quaternion.identity).GetComponent<NonPlayerController>(), 0);
            var enemy = outOfRange.GetAllEnemies()[0].controller;
            // Moved to z = 70, 62 units from the player, the mob enemy is destroyed. Unity's
            // overloaded `==` reports a destroyed object as null.
            enemy.transform.position = new Vector3(0, 0, 70);
            // Killing one cached enemy drops it from the group, leaving the single live one.
            whenDead.GetAllEnemies()[0].controller.GetComponent<Health>().SetHealth(0);
            EngineLoop.Step();
            EngineLoop.Step();

            Assert.True(enemy == null);
            Assert.Single(whenDead.GetAllEnemies());
            Assert.False(whenDead.GetAllEnemies()[0].nonPlayerDeath.IsDead);
        }

        [Fact]
        public void Director_SaveRecord_RestoresItsEnemiesAndCounters()
        {
            var go = Enemy(AIState.WaitingForTrigger).gameObject;
            go.AddComponent<NonPlayerDeath>();
            go.transform.position = new Vector3(100, 0, 100);
            var director = Director(Mob(2, go));
            EngineLoop.Run(8.1f);
            director.GetAllEnemies()[0].controller.GetComponent<Health>().SetHealth(0);
            EngineLoop.Step();
            // The record holds the group with one dead and one alive enemy.
            var record = (AIDirectorSaveData)director.GetSaveData();

            var mob = Mob(2, go);
            var loaded = Director(mob);
            loaded.LoadFromString(new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { record } } });

            // Loading restores the session count of 2 and respawns both enemies at z = −17 in
            // saved order, dead first.
            Assert.Equal(2, mob._CachedCurrentSessionAmount);
            var enemies = loaded.GetAllEnemies();
            Assert.Equal(new[] { true, false }, enemies.Select(e => e.controller.GetComponent<Health>().IsDead));
            Assert.All(enemies, e => Assert.Equal(new Vector3(0, 0, -17), e.controller.transform.position));
        }

        // ---- the director's resupply pickups

        ItemDirectorSpawnSettings Items(Collectable.CollectionType type, GameObject prefab) => new ItemDirectorSpawnSettings
        {
            CollectionType = type, prefab = prefab, SpawnBelowAmount = 30, SpawnMinTime = 1, SpawnMaxTime = 1, SpawnRange = 0,
            discardOption = DiscardOption.DiscardWhenDisabled, _Directions = new List<AI.AIDirector.SpawnDirection>()
        };

        [Fact]
        public void Director_SpawnsAHealthPickupWhenPlayerIsLow_OneAtATime()
        {
            // The pickup template is lifted to y = 50, out of the way.
            var pickup = Add<Collectable>(("_CollectionType", Collectable.CollectionType.Health)).gameObject;
            pickup.transform.position = new Vector3(0, 50, 0);
            var items = Items(Collectable.CollectionType.Health, pickup);
            var resupply = Asset<GameObjectCollection>();
            var director = Director(Mob(1), ("_ItemSettings", new List<ItemDirectorSpawnSettings> { items }), ("WaveResupplyPositions", resupply));
            // Health 31 is above the threshold, so nothing spawns in 2.1 s.
            player.GetComponent<Health>().SetHealth(31);
            EngineLoop.Run(2.1f);
            Assert.Empty(director.GetAllSpawnedItemsObject());

            // At exactly 30 a pickup spawns, is listed in the resupply collection and stands at z
            // = 18, the nearest spawn point.
            player.GetComponent<Health>().SetHealth(30);
            EngineLoop.Run(3.1f);
            var spawned = Assert.Single(director.GetAllSpawnedItemsObject());
            Assert.Equal(spawned, Assert.Single(resupply.List));
            Assert.Equal(new Vector3(0, 0, 18), spawned.transform.position);

            // Deactivating the pickup counts as taken: it leaves both the director's list and the
            // resupply collection.
            spawned.SetActive(false);
            EngineLoop.Step();
            Assert.Empty(director.GetAllSpawnedItemsObject());
            Assert.Empty(resupply.List);
        }

        [Fact]
        public void AmmoPickup_SpawnsOnlyForACarriedWeaponAtOrBelowThreshold()
        {
            var weapon = Asset<Weapon>();
            weapon.AmmoProperty = Asset<Ammo>();
            // Ammo totals are keyed by this name.
            weapon.AmmoProperty.name = "Shells";
            var spaceVar = Asset<WeaponSpaceManagerVariable>();
            var space = Add<WeaponSpaceManager>(("_WeaponSpaceManagerVariable", spaceVar));
            var items = Items(Collectable.CollectionType.Ammo, null);
            items.weapon = weapon;
            var director = Director(Mob(1), ("_WeaponSpaceManagerVariable", spaceVar));
            // The weapon is not carried yet, so no ammo pickup is possible.
            Assert.False(items.IsPossibleToSpawn(director));

            space.Weapons.Add(weapon);
            // The weapon is carried and enabled, with 5 rounds loaded.
            space.WeaponRuntimeHandlers.Add(new TalnoDex.Utilities.WeaponSystems.WeaponRuntimeHandler { IsWeaponEnabled = true, WeaponAmmoCount = 5 });
            // With a total of 25 the pickup is possible. At 26 it is not, which fixes the boundary
            // for these settings.
            space.AmmoManager.TotalAmmoCounts["Shells"] = 25;
            Assert.True(items.IsPossibleToSpawn(director));
            space.AmmoManager.TotalAmmoCounts["Shells"] = 26;
            Assert.False(items.IsPossibleToSpawn(director));
        }

        // ---- bestiary and inventory previews

        EnemyDatabase Database(params (EnemyInfo.DinoTag tag, GameObject prefab)[] enemies)
        {
            var db = Asset<EnemyDatabase>();
            foreach (var (tag, prefab) in enemies)
            {
                var v = Asset<GameObjectVariable>();
                v.Value = prefab;
                // Each entry uses one variable for both the prefab and the inventory prefab. The
                // lens shift of (0.5, 0.2) and the FOV of 40 feed the camera checks below.
                db.enemies.Add(new EnemyInfo { _DinoTag = tag, prefab = v, inventoryPrefab = v, lensShift = new Vector2(0.5f, 0.2f), cameraFov = 40f });
            }
            return db;
        }

        [Fact]
        public void Bestiary_SpawnsTheNamedEnemyUnderThePivot_AndEasesTheLens()
        {
            var prefab = Enemy(AIState.WaitingForTrigger).gameObject;
            var pivot = new GameObject("Pivot").transform;
            var camera = new GameObject("Cam").AddComponent<Camera>();
            var bestiary = Add<BestiarySpawner>(("enemyDatabase", Database((EnemyInfo.DinoTag.Velociraptor, prefab))), ("pivot", pivot), ("bestiaryCamera", camera));
            EngineLoop.Step();

            // A known tag spawns one copy named after it under the pivot, snapped to InstantIdle.
            // Within 2 s the lens shift eases to 0.5 in x.
            bestiary.SpawnPrefab("Velociraptor");
            var shown = Assert.Single(pivot.Cast<Transform>());
            Assert.Equal("Velociraptor", shown.name);
            Assert.True(AnimBool(shown.GetComponent<NonPlayerController>(), "InstantIdle"));
            EngineLoop.Run(2f);
            Assert.Equal(0.5f, camera.lensShift.x, 2);

            // An unknown name spawns nothing and leaves the pivot empty.
            bestiary.SpawnPrefab("Unicorn");
            Assert.Equal(0, pivot.childCount);
        }

        [Fact]
        public void InventoryPreview_ShowsTheSelectedEnemyInTagOrder_AfterARealtimeDelay()
        {
            var raptor = Enemy(AIState.WaitingForTrigger).gameObject;
            var trike = Enemy(AIState.WaitingForTrigger).gameObject;
            // The trike is renamed and given a renderer so the test can see which enemy was chosen
            // and when it is revealed.
            trike.name = "Trike";
            trike.AddComponent<SkinnedMeshRenderer>();
            var pivot = Asset<GameObjectVariable>();
            pivot.Value = new GameObject("Pivot");
            var camera = new GameObject("EnemyCam") { tag = "EnemyCam" }.AddComponent<Camera>();
            var index = Asset<IntVariable>();
            // Index 1 selects the trike even though the trike is listed first. Selection therefore
            // does not follow list position.
            index.Value = 1;
            var spawner = Add<EnemyInvSpawner>(("enemyDatabase", Database((EnemyInfo.DinoTag.Triceratops, trike), (EnemyInfo.DinoTag.Velociraptor, raptor))),
                ("pivot", pivot), ("selectedUIEnemyIndex", index));
            EngineLoop.Step();

            spawner.SpawnPrefab(NonPlayerController.MovementMode.Normal);
            var shown = Assert.Single(pivot.Value.transform.Cast<Transform>());
            Assert.Equal("Trike", shown.name);
            // The preview starts hidden. With the game paused it is shown after 0.1 s, so the
            // delay runs on real time.
            Assert.False(shown.GetComponent<SkinnedMeshRenderer>().enabled);
            TimeScaleController.IsGamePaused = true;
            EngineLoop.Run(0.1f);
            Assert.True(shown.GetComponent<SkinnedMeshRenderer>().enabled);
            EngineLoop.Run(3f);
            // The enemy camera, found by its tag, ends at field of view 48 after 3 s.
            Assert.Equal(48f, camera.fieldOfView, 0);
        }

        // ---- kill record

        // What the boot scene and the hub give the kill record: the settings store and the hub data.
        static HUBDataVariable StartHub()
        {
            StartSettingsStore();
            var hub = Asset<HUBDataVariable>();
            hub.Value = new GameData.HubSaveData();
            // The hub controller receives the fresh hub record, so later key checks go through it.
            Add<HUBController>(("HubDataVariable", hub));
            return hub;
        }

        [Fact]
        public void EnemyKilled_RecordsBestiaryPointsStressAndHuntingChallenge_Once()
        {
            StartHub();
            var stress = Asset<FloatVariable>();
            var points = Asset<DinoPointEvent>();
            var challenges = Asset<ExpeditionChallengeDataEvent>();
            var log = new List<object>();
            points.AddListener(p => log.Add(p));
            challenges.AddListener(c => log.Add(c));
            var enemy = Enemy(AIState.WaitingForTrigger);
            // The scaler gets the Triceratops tag and the stress, point and challenge outputs. It
            // is added to the enemy's own object, which keeps the enemy-to-player distance at 8.
            var scaler = Add<SelectionScaler>(enemy.gameObject, ("_DinoTag", EnemyInfo.DinoTag.Triceratops), ("_DinoPointEvent", points),
                ("_PlayerStressLevelVariable", stress), ("_PlayerTarget", playerVar), ("challengeDataEvent", challenges));
            var onDeath = new UnityEngine.Events.UnityEvent();
            // The scaler records the kill only through the death event.
            onDeath.AddListener(scaler.SaveDeathInPrefs);
            var death = Add<NonPlayerDeath>(enemy.gameObject, ("onDeath", onDeath));
            EngineLoop.Step();

            // Death turns the agent off and stores the tag both in `FBPP` and in the hub bestiary.
            // It raises stress to 0.125, then sends the point event and after it the challenge.
            enemy.GetComponent<Health>().SetHealth(0);
            EngineLoop.Step();
            Assert.True(death.IsDead);
            Assert.False(enemy.NavMeshAgentProperty.enabled);
            Assert.True(FBPP.HasKey("Triceratops"));
            Assert.True(HUBController.HasKey("Triceratops", HUBController.HUBPrefType.Bestiary));
            Assert.Equal(0.125f, stress.Value, 4);
            Assert.Equal(EnemyInfo.DinoTag.Triceratops, ((DinoPoint)log[0])._DinoTag);
            var challenge = (ExpeditionChallengeData)log[1];
            // The challenge must be Hunting with amount 1 and tag 5, as asserted.
            Assert.Equal((ExpeditionChallengeType.Hunting, 1, 5), (challenge.ChallengeType, challenge.Amount, challenge.Tag));

            // A second call adds no event and leaves stress unchanged, so a kill is recorded only
            // once. The source name joins the tag and the movement mode.
            scaler.SaveDeathInPrefs();
            Assert.Equal(2, log.Count);
            Assert.Equal(0.125f, stress.Value, 4);
            Assert.Equal("Triceratops_Normal", scaler.GetSourceName());
        }

        [Fact]
        public void EnemyRestoredDead_CountsAsDead_WithoutDyingAgain()
        {
            var log = new List<string>();
            var enemy = Enemy(AIState.WaitingForTrigger);
            var death = Add<NonPlayerDeath>(enemy.gameObject, ("onDeath", Counted(log, "death")));
            // A record with health 0 marks the enemy dead without firing `onDeath`.
            enemy.LoadFromSaveData(new NonPlayerController.EnemySaveData { health = 0 });
            EngineLoop.Step();
            Assert.True(death.IsDead);
            Assert.Empty(log);
        }

        [Fact]
        public void KillStress_DependsOnTheKindAndTheDistance()
        {
            StartHub();
            // Builds an enemy `distance` units from the player along x, records one kill and
            // returns the resulting stress.
            float Stress(EnemyInfo.DinoTag tag, float distance)
            {
                var enemy = Enemy(AIState.WaitingForTrigger);
                enemy.transform.position = player.transform.position + new Vector3(distance, 0, 0);
                var stress = Asset<FloatVariable>();
                Add<SelectionScaler>(enemy.gameObject, ("_DinoTag", tag), ("_PlayerStressLevelVariable", stress), ("_PlayerTarget", playerVar)).SaveDeathInPrefs();
                return stress.Value;
            }
            // Doubling the raptor's distance from 2 to 4 cuts the value from 0.05 to 0.0125, a
            // factor of 4.
            Assert.Equal(0.25f, Stress(EnemyInfo.DinoTag.Tyrannosaurus, 1), 4);
            Assert.Equal(0.05f, Stress(EnemyInfo.DinoTag.Velociraptor, 2), 4);
            Assert.Equal(0.0125f, Stress(EnemyInfo.DinoTag.Velociraptor, 4), 4);
        }

        // ---- scent markers

        [Fact]
        public void Scent_CanBeRecalculatedOnlyFiveSecondsAfterItsUpdate()
        {
            var scent = Add<ScentObject>();
            EngineLoop.Step();
            // The update time is stamped after a step. Recalculation is refused at 4.9 s and
            // allowed by 5.1 s.
            scent.UpdateTime();
            EngineLoop.Run(4.9f);
            Assert.False(scent.IsPossibleToRecalculate());
            EngineLoop.Run(0.2f);
            Assert.True(scent.IsPossibleToRecalculate());
        }

        // ---- poison trail

        [Fact]
        public void PoisonPuddle_GrowsBehindTheDino_StaysAndShrinksAway()
        {
            Add<PoisonTrailManager>();
            var dino = new GameObject("Dino").transform;
            // An interval of 100 s keeps timed spawning out of the way, so only `ForceSpawn` lays
            // the puddle.
            var spawner = Add<PoisonTrailSpawner>(("dino", dino), ("poisonPrefab", new GameObject("Puddle")), ("spawnInterval", 100f));
            EngineLoop.Step();

            spawner.ForceSpawn();
            // The prefab itself has no parent, so only the spawned, active, parented copy matches.
            var puddle = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("Puddle") && t.gameObject.activeSelf && t.parent != null);
            // The puddle lies 1.5 units behind the dino at the origin and 0.05 above the ground.
            Assert.Equal(new Vector3(0, 0.05f, -1.5f), puddle.position);
            // Scale is partway grown at 0.25 s and fully 1 by 5.25 s. By 6.75 s it has shrunk away
            // and been deactivated.
            EngineLoop.Run(0.25f);
            Assert.InRange(puddle.localScale.x, 0.3f, 0.7f);
            EngineLoop.Run(5f);
            Assert.Equal(1f, puddle.localScale.x);
            EngineLoop.Run(1.5f);
            Assert.False(puddle.gameObject.activeSelf);
        }

        // ---- burrowing trail

        [Fact]
        public void BurrowingTrail_LaysPiecesBehindTheDino_ReusingTheOldest()
        {
            var manager = Add<BurrowingTrailManager>();
            var dino = new GameObject("Dino").transform;
            // A 0.02-second interval lays pieces quickly. Within 0.15 s an active piece sits 1.5
            // behind the dino.
            Add<BurrowingTrailSpawner>(("dino", dino), ("trailPrefab", new GameObject("Piece")), ("spawnInterval", 0.02f), ("_DigSound", Add<SoundyProxy>()));
            EngineLoop.Run(0.15f);
            Assert.Contains(manager.transform.Cast<Transform>(), t => t.gameObject.activeSelf && t.position == new Vector3(0, 0.05f, -1.5f));

            // After the dino moves to x = 10 and 1.5 s pass, the manager still holds 10 pieces,
            // all relaid at the new spot.
            dino.position = new Vector3(10, 0, 0);
            EngineLoop.Run(1.5f);
            Assert.Equal(10, manager.transform.childCount);
            Assert.All(manager.transform.Cast<Transform>(), t => Assert.Equal(new Vector3(10, 0.05f, -1.5f), t.position));
        }

        // ---- trails spawn once per spawnInterval, though their managers tick less often than frames

        [Fact]
        public void Trails_SpawnOncePerSpawnInterval_BetweenTheirManagersTicks()
        {
            var dino = new GameObject("Dino").transform;
            // Both spawners keep their default interval. After 1.3 s each manager has exactly 2
            // active pieces.
            Add<PoisonTrailSpawner>(("dino", dino), ("poisonPrefab", new GameObject("Puddle")));
            Add<BurrowingTrailSpawner>(("dino", dino), ("trailPrefab", new GameObject("Piece")), ("_DigSound", Add<SoundyProxy>()));
            var poison = Add<PoisonTrailManager>();
            var burrowing = Add<BurrowingTrailManager>();
            EngineLoop.Run(1.3f);
            // Counts only active children, since reused pieces may remain inactive.
            int Laid(Component manager) => manager.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
            Assert.Equal((2, 2), (Laid(poison), Laid(burrowing)));
        }

        // ---- hit flinch

        [Fact]
        public void Hit_FlinchesTheModelOnce_AndEasesItBack()
        {
            var model = new GameObject("Model").transform;
            nextEnemy = new GameObject("Raptor");
            model.SetParent(nextEnemy.transform);
            // The flinch is added to `nextEnemy` and passed to the controller as `meshFlinch`.
            var flinch = Add<SkinnedMeshFlinch>(nextEnemy, ("modelTransform", model));
            var enemy = Enemy(AIState.WaitingForTrigger, ("meshFlinch", flinch));
            EngineLoop.Step();

            // Two hits in a row still leave a single tilt of about 12°. Two seconds later the
            // model is back at rest in rotation and position.
            enemy.Notify((int)NPC_AI.StateNotifications.HIT, Vector3.right);
            enemy.Notify((int)NPC_AI.StateNotifications.HIT, Vector3.right);
            Assert.Equal(12f, Quaternion.Angle(model.localRotation, Quaternion.identity), 1);
            EngineLoop.Run(2f);
            Assert.Equal(Quaternion.identity, model.localRotation);
            Assert.Equal(Vector3.zero, model.localPosition);

            // Switched off mid-flinch, the enemy comes back at rest and flinches again.
            enemy.Notify((int)NPC_AI.StateNotifications.HIT, Vector3.right);
            // Toggling the object mid-flinch resets the model to identity, and the next hit tilts
            // it by 12° again.
            nextEnemy.SetActive(false);
            nextEnemy.SetActive(true);
            Assert.Equal(Quaternion.identity, model.localRotation);
            enemy.Notify((int)NPC_AI.StateNotifications.HIT, Vector3.right);
            Assert.Equal(12f, Quaternion.Angle(model.localRotation, Quaternion.identity), 1);
        }

        // ---- animation events

        [Fact]
        public void QuakeAnimationEvent_PassesFlatDistance_AndShakesOnlyWithinRange()
        {
            // The player is 5 units from the origin in the flat plane, √(3² + 4²) = 5, with the
            // height of 5 ignored.
            player.transform.position = new Vector3(3, 5, 4);
            var log = new List<string>();
            var shaker = Add<EarthQuakeForceController>(("onQuake", Counted(log, "quake")));
            var quake = new FloatUnityEvent();
            quake.AddListener(d => log.Add("dist " + d));
            // The first listener logs the distance. The second passes it to the shaker.
            quake.AddListener(shaker.CheckQuake);
            var anim = Add<HitAnimation>(("_player", playerVar), ("onGroundQuake", quake));
            // Quake fires with distance 5, which shakes. The direct call with 10 is outside the
            // range and must not add a second "quake".
            anim.Quake();
            shaker.CheckQuake(10f);
            Assert.Equal(new[] { "dist 5", "quake" }, log);
        }

        [Fact]
        public void HitAnimationEvents_BiteThroughTheController_AndStayQuietDuringTheEndCutscene()
        {
            Scent(new Vector3(0, 0, 7));
            Scent(new Vector3(0, 0, 6));
            var log = new List<string>();
            var enemy = Enemy(AIState.Attack);
            var anim = Add<HitAnimation>(enemy.gameObject, ("_player", playerVar), ("_nonPlayerController", enemy), ("onHit", Counted(log, "hit")), ("onExtraHit", Counted(log, "extra")));
            EngineLoop.Step();
            anim.Hit();
            anim.ExtraHit();
            // The static cutscene flag mutes the next hit. It is cleared straight after because it
            // is shared by every test.
            StartLevelEndCutscene.isPlaying = true;
            anim.Hit();
            StartLevelEndCutscene.isPlaying = false;
            Assert.Equal(new[] { "hit", "extra" }, log);
        }

        // ---- player stress

        [Fact]
        public void StressIncrease_AddsScaledIntensity_AndInhibitsForTwentyToFortySeconds()
        {
            var stress = Add<StressController>();
            stress._PlayerStressLevelVariable = Asset<FloatVariable>();
            stress._AllowPlayerStressInhabitVariable = Asset<BoolVariable>();
            stress._AllowPlayerStressInhabitVariable.Value = true;
            // HIGH adds 0.125 and closes the inhibit flag.
            stress.Increase(StressController.IntensityType.HIGH);
            Assert.Equal(0.125f, stress._PlayerStressLevelVariable.Value, 4);
            Assert.False(stress._AllowPlayerStressInhabitVariable.Value);
            // Still closed at 19.9 s and open again by 39.9 s, which fits the 20 to 40 second
            // window.
            EngineLoop.Run(19.9f);
            Assert.False(stress._AllowPlayerStressInhabitVariable.Value);
            EngineLoop.Run(20f);
            Assert.True(stress._AllowPlayerStressInhabitVariable.Value);

            // MAXIMUM drives stress to 1.
            stress.Increase(StressController.IntensityType.MAXIMUM);
            Assert.Equal(1f, stress._PlayerStressLevelVariable.Value);
        }
    }
}
