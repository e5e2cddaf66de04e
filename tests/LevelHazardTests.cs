/*
 * Exercises level objects against a fresh scene per test: each test builds components, wires their
 * assets through named field values, steps or runs the engine loop, then checks raised events,
 * variables and health. The constructor clears the scene, adds a time-scale controller and names
 * the ThirdPerson layer, so every test starts from the same state. Save tests follow one order:
 * save an object, build a fresh one with the same id, load the string, then check that the state
 * comes back and its load event fires once.
 */
using System.Collections.Generic;
using System.Linq;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using TalnoDex.Scripts.Weapon;
using TalnoDex.Utilities.WeaponSystems;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.SceneBuilder;
using CollectionType = TalnoDex.Scripts.Collectable.CollectionType;

namespace Game.Tests
{
    /// <summary>Area D: secrets, ladder, water, floors, shooting gallery, boss valve, turret, decorations, hazards, relays, conditions.</summary>
    public class LevelHazardTests
    {
        /// <summary>
        /// ThirdPerson marks the character bodies that ladders and relays react to; Laser is the
        /// only layer in the turret's beam mask and is given to the target's hide collider.
        /// </summary>
        const int ThirdPerson = 9, Laser = 10;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and no scene
        /// objects carry over between tests.
        /// </summary>
        public LevelHazardTests()
        {
            NewScene();
            Add<TimeScaleController>();
            LayerMask.SetLayerName(ThirdPerson, "ThirdPerson");
        }

        /// <summary>
        /// Builds a trigger box centred at the origin; at size 2 it spans -1 to 1 on each axis, so
        /// a body at zero is inside and one moved to (10,10,10) is outside.
        /// </summary>
        static GameObject Zone(Vector3 size)
        {
            var zone = new GameObject("zone");
            var box = zone.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = true;
            return zone;
        }

        /// <summary>
        /// A capsule plus rigidbody gives the body physics, so trigger callbacks fire when it
        /// overlaps a Zone; it uses layer 0 unless a character layer is passed.
        /// </summary>
        static GameObject Body(string name, Vector3 position, int layer = 0)
        {
            var body = new GameObject(name) { layer = layer };
            body.transform.position = position;
            body.AddComponent<CapsuleCollider>();
            body.AddComponent<Rigidbody>();
            return body;
        }

        // ---- secrets

        [Fact]
        public void Secret_AnnouncesItsKey_AndASavedOneIsRestored()
        {
            var found = Asset<StringGameEvent>();
            var keys = Kit.Raised(found);
            // The saved secret and the fresh one get the same id, 25, so the fresh one finds its
            // own record in the save string.
            var secret = Kit.Id(Add<SecretObject>(("OnActionTriggered", found), ("locTextKey", "SECRET_X")), 25);
            EngineLoop.Step();

            // Triggering and then marking done is expected to raise the found event once, with the
            // localisation key as its payload.
            secret.TriggerAction();
            secret.SetAsDone();
            Assert.Equal(new[] { "SECRET_X" }, keys);

            var save = Kit.Saved(secret);
            var fresh = Kit.Id(Add<SecretObject>(), 25);
            var loaded = Kit.Log(fresh, "onLoadFromSave");
            // Loading a done record should set IsDone and fire onLoadFromSave exactly once.
            fresh.LoadFromString(save);
            Assert.True(fresh.IsDone);
            Assert.Single(loaded);
        }

        // ---- ladder

        [Fact]
        public void Ladder_SwitchesMovementWhileTheCharacterIsOnIt()
        {
            var (ground, ladder) = (Asset<BoolVariable>(), Asset<BoolVariable>());
            ground.Value = true;
            // Ground starts true and ladder false; the zone should swap them only for a
            // ThirdPerson body.
            Add<LevelObjectLadder>(Zone(Vector3.one * 2), ("isGroundMovementEnabled", ground), ("isLadderMovementEnabled", ladder));
            // A crate on the default layer sits in the zone first, showing that other bodies leave
            // ground movement on.
            var other = Body("crate", Vector3.zero);
            EngineLoop.Step();
            Assert.True(ground.Value);

            // The crate is moved out before the character enters, so only the character is inside.
            other.transform.position = Vector3.one * 10;
            var character = Body("character", Vector3.zero, ThirdPerson);
            EngineLoop.Step();
            Assert.False(ground.Value);
            Assert.True(ladder.Value);

            // Leaving the zone must restore ground movement and clear ladder movement.
            character.transform.position = Vector3.one * 10;
            EngineLoop.Step();
            Assert.True(ground.Value);
            Assert.False(ladder.Value);
        }

        // ---- water

        [Fact]
        public void Water_FloatsThePlayer_AndDrownsOnlyWithoutAir()
        {
            var air = Asset<FloatVariable>();
            air.Value = 5;
            var target = Asset<HealthVariable>();
            // The water zone spans -2 to 2, and the feet collider, a child of the player, puts the
            // player inside at the origin.
            var water = Add<LevelObjectWater>(Zone(Vector3.one * 4), ("_Air", air), ("_TargetPlayerHealth", target));
            var enabled = Kit.Log(water, "OnWaterEnabled");
            var player = new GameObject("player") { tag = "Player" };
            var body = player.AddComponent<Rigidbody>();
            var health = player.AddComponent<Health>();
            var feet = new GameObject("feet");
            feet.AddComponent<CapsuleCollider>();
            feet.transform.SetParent(player.transform, false);
            // The controller and the water share one HealthVariable; the damage assertions below
            // rely on that link to reach this player's Health.
            Add<TalnoDex.Scripts.Player.PlayerController>(player, ("_HealthVariable", target));

            // One step runs trigger entry: drag goes from 1 to 5 and gravity is switched off while
            // the player is in the water.
            EngineLoop.Step();
            Assert.Equal(5f, body.drag);
            Assert.False(body.useGravity);
            Assert.NotEmpty(enabled);

            // With 5 air left the call deals nothing; at 0 air one call takes 10, from 100 to 90.
            water.InflictDamageToTarget();
            Assert.Equal(100f, health.HealthCount);
            air.Value = 0;
            water.InflictDamageToTarget();
            Assert.Equal(90f, health.HealthCount);

            // Leaving the water restores drag 1 and gravity.
            player.transform.position = Vector3.one * 10;
            EngineLoop.Step();
            Assert.Equal(1f, body.drag);
            Assert.True(body.useGravity);
        }

        // ---- footstep surface

        [Fact]
        public void Floor_TakesOnlyDefinedSurfaces()
        {
            var floor = Add<LevelObjectFloor>();
            // The value 2 is accepted as Metal; 99 is not a defined surface and must leave Metal
            // in place.
            floor.OverrideFloorType(2);
            floor.OverrideFloorType(99);
            Assert.Equal(TalnoDex.Scripts.Player.FootstepSound.FootStepType.Metal, floor.floorType);
        }

        // ---- shooting gallery

        [Fact]
        public void ShootingScores_CountHits_AndABetterRoundSetsTheRecordAndUnlocksTheReward()
        {
            var (current, high) = (Asset<IntVariable>(), Asset<IntVariable>());
            // The stored record starts at 26, so three hits do not beat it but a round of 30 does.
            high.Value = 26;
            var scoreText = Add<TextMeshPro>();
            var score = Add<LevelObjectShootingScore>(("textUI", scoreText), ("CurrentShootingVariable", current));
            var highScore = Kit.Id(Add<LevelObjectShootingHighScore>(("textUI", Add<TextMeshPro>()), ("CurrentShootingVariable", current), ("ShootingHighScoreVariable", high)), 29);
            var reward = Kit.Id(Add<LevelObjectShootingReward>(("currentShootingVariable", current), ("ShootingHighScoreVariable", high)), 30);
            EngineLoop.Step();
            var record = Kit.Log(highScore, "onRecord");
            var unlock = Kit.Log(reward, "onUnlock");

            // Each UpdateScore adds one and rewrites the label, so three calls read SCORE : 3.
            for (int i = 0; i < 3; i++) score.UpdateScore();
            Assert.Equal("SCORE : 3", scoreText.text);
            highScore.CheckScore();
            reward.CheckUnlock();
            Assert.Empty(record);
            Assert.Empty(unlock);

            // Jumping the round to 30 beats 26; the second CheckUnlock checks that the reward
            // unlocks only once.
            current.Value = 30;
            highScore.CheckScore();
            reward.CheckUnlock();
            reward.CheckUnlock();
            Assert.Equal("HIGH SCORE : 30", Kit.Get<TextMeshPro>(highScore, "textUI").text);
            Assert.Single(record);
            Assert.Single(unlock);

            // One save string holds both records; high is reset to 26 so that loading must write
            // 30 back into it.
            var save = Kit.Saved(highScore, reward);
            high.Value = 26;
            // The fresh objects reuse ids 29 and 30 to find their records in the save.
            var freshHigh = Kit.Id(Add<LevelObjectShootingHighScore>(("textUI", Add<TextMeshPro>()), ("ShootingHighScoreVariable", high)), 29);
            var freshReward = Kit.Id(Add<LevelObjectShootingReward>(), 30);
            var recordFound = Kit.Log(freshHigh, "onRecordFoundInSave");
            var unlockFound = Kit.Log(freshReward, "onUnlockFromSave");
            freshHigh.LoadFromString(save);
            freshReward.LoadFromString(save);
            Assert.Equal(30, high.Value);
            Assert.Single(recordFound);
            Assert.Single(unlockFound);
        }

        [Fact]
        public void ShootingGallery_StartsOnItsCard_AndSendsANewWaveWhenAllAreShot()
        {
            // Local helper that gives each of the six lines one target.
            List<LevelObjectSingleTarget> Line() => new List<LevelObjectSingleTarget> { Add<LevelObjectSingleTarget>() };
            var gallery = Add<LevelObjectShooting>(("collectionTypeTrigger", CollectionType.YellowCard), ("Line1", Line()), ("Line2", Line()), ("Line3", Line()),
                ("Line1_dynamic", Line()), ("Line2_dynamic", Line()), ("Line3_dynamic", Line()));
            // After start no target is ready, because the gallery waits for its card.
            EngineLoop.Step();
            var targets = Object.FindObjectsOfType<LevelObjectSingleTarget>();
            Assert.All(targets, t => Assert.False(t.isReadyToShoot));

            // A card other than the configured YellowCard is ignored.
            gallery.StartWave(CollectionType.RedCard);
            Assert.All(targets, t => Assert.False(t.isReadyToShoot));
            gallery.StartWave(CollectionType.YellowCard);
            var wave = targets.Where(t => t.isReadyToShoot).ToList();
            // The matching card readies between one and three targets.
            Assert.InRange(wave.Count, 1, 3);

            // Marking every readied target as shot and running 0.1 s should bring up a new wave.
            foreach (var t in wave) t.SetReadyToShootState(false);
            EngineLoop.Run(0.1f);
            Assert.Contains(targets, t => t.isReadyToShoot);

            // End is expected to ready every target.
            gallery.End();
            Assert.All(targets, t => Assert.True(t.isReadyToShoot));
        }

        [Fact]
        public void ShootingResupply_OffersTheShortfallOfSmallBullets_UntilLocked()
        {
            var ammo = Asset<Ammo>();
            ammo.name = "Small Bullets";
            var pistol = Asset<Weapon>();
            pistol.AmmoProperty = ammo;
            var weapons = Asset<WeaponSpaceManagerVariable>();
            Add<WeaponSpaceManager>(("_WeaponSpaceManagerVariable", weapons));
            weapons.Value.Weapons.Add(pistol);
            // With 25 rounds held, the station is expected to offer 15 through the collectable.
            weapons.Value.WeaponRuntimeHandlers.Add(new WeaponRuntimeHandler { IsWeaponEnabled = true, WeaponAmmoCount = 25 });
            var light = new GameObject("green");
            light.SetActive(false);
            var collectable = Add<Collectable>();
            var station = Add<LevelObjectShootingResupply>(("greenLight", light), ("collectable", collectable), ("_weaponSpaceManagerVariable", weapons));
            var swipes = Kit.Log(station, "onSwipeSoundPlay");

            // After two steps the green light is on and the swipe sound event has fired once.
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal(15, collectable._AddToAmmoTotal);
            Assert.True(light.activeSelf);
            Assert.Single(swipes);

            // Locking turns the green light off.
            station.SetLockState(true);
            EngineLoop.Step();
            Assert.False(light.activeSelf);
            // At 50 rounds there is no shortfall, so unlocking leaves the light off yet fires the
            // swipe event a second time.
            weapons.Value.WeaponRuntimeHandlers[0].WeaponAmmoCount = 50;
            station.SetLockState(false);
            EngineLoop.Step();
            Assert.False(light.activeSelf);
            Assert.Equal(2, swipes.Count);
        }

        // ---- boss-fight valve and boss trigger

        [Fact]
        public void BossValve_StreamsThenCoolsDown_AndTheBossTriggersOnce()
        {
            var valve = Add<BossBattleZawor>(("StreamTime", 10f), ("CooldownTime", 5f));
            var pulled = Kit.Log(valve, "onLeaverTrigger");
            var cooldown = Kit.Log(valve, "onCooldownStart");
            var ready = Kit.Log(valve, "onCooldownEnd");
            EngineLoop.Step();

            // Interact before SetIsInRange(true) does nothing; the second call, in range, starts
            // the 10 s stream; the third, during the stream, is ignored, so onLeaverTrigger fires
            // once.
            valve.Interact();
            valve.SetIsInRange(true);
            valve.Interact();
            valve.Interact();
            // At 9.5 s the stream still runs; by 10.5 s it has ended and the cooldown has started
            // once.
            EngineLoop.Run(9.5f);
            Assert.Empty(cooldown);
            EngineLoop.Run(1f);
            Assert.Single(pulled);
            Assert.Single(cooldown);

            // Starting the 5 s cooldown and running 5.5 s fires onCooldownEnd once.
            valve.StartCooldown();
            EngineLoop.Run(5.5f);
            Assert.Single(ready);

            var boss = Add<BossTriggerObject>();
            var triggered = Kit.Log(boss, "onBossTriggered");
            // A second SetStay must not fire the boss event again.
            boss.SetStay();
            boss.SetStay();
            Assert.Single(triggered);
        }

        [Fact]
        public void BossValve_SavedMidStream_ResumesTheStreamOnLoad()
        {
            var valve = Kit.Id(Add<BossBattleZawor>(("StreamTime", 10f)), 30);
            EngineLoop.Step();
            valve.SetIsInRange(true);
            valve.Interact();
            // 4.5 s of the 10 s stream pass before saving, leaving 5.5 s.
            EngineLoop.Run(4.5f);

            var save = Kit.Saved(valve);
            var fresh = Kit.Id(Add<BossBattleZawor>(("StreamTime", 10f)), 30);
            var cooldown = Kit.Log(fresh, "onCooldownStart");
            // Loading resumes the stream with its remaining time: no cooldown after 4.5 s, but one
            // after 5.5 s.
            fresh.LoadFromString(save);
            EngineLoop.Run(4.5f);
            Assert.Empty(cooldown);
            EngineLoop.Run(1f);
            Assert.Single(cooldown);

            var pulled = Kit.Log(fresh, "onLeaverTrigger");
            // Interact on the loaded valve right after its stream ends raises no pull event.
            fresh.Interact();
            Assert.Empty(pulled);
        }

        // ---- laser turret

        static (AutomaticRiffleTower tower, Health target) MakeTurret(int saveID = 31)
        {
            // Effect prefabs only need a Rigidbody.
            GameObject Prefab(string name) { var p = new GameObject(name); p.AddComponent<Rigidbody>(); return p; }
            Transform Child(GameObject parent) { var t = new GameObject().transform; t.SetParent(parent.transform, false); return t; }
            var tower = new GameObject("Tower");
            var laser = new GameObject("laser").AddComponent<LineRenderer>();
            // The beam mask holds only the Laser layer, and maxRotate limits the turn to 45
            // degrees.
            var turret = Kit.Id(Add<AutomaticRiffleTower>(tower, ("laserLine", laser), ("pivot", Child(tower)), ("flashPivot", Child(tower)), ("main_pivot", Child(tower)),
                ("BloodSplatterImpact", new[] { Prefab("blood") }), ("Flash", Prefab("flash")), ("laserBeam", new GameObject("beam")),
                ("_cartridge", new EjectedCartridge { CartridgePrefab = Prefab("shell") }), ("_cartridgeSpawnPoint", Child(tower)),
                ("_LaseyMask", (LayerMask)(1 << Laser)), ("maxRotate", 45f)), saveID);
            var dino = Add<Health>();
            // The hide child on the Laser layer makes the target visible to the beam at (0,0,5),
            // straight ahead of the tower at the origin.
            var hide = new GameObject("hide") { layer = Laser };
            hide.AddComponent<BoxCollider>();
            hide.transform.SetParent(dino.transform, false);
            dino.transform.position = new Vector3(0, 0, 5);
            return (turret, dino);
        }

        [Fact]
        public void Turret_ShootsATargetInItsBeam_OnceEachHitDelay()
        {
            var (turret, target) = MakeTurret();
            var hits = Kit.Log(turret, "onHit");

            // The first step fires at once, 100 to 90; the hit delay then blocks a second shot at
            // 0.4 s, which lands by 0.6 s.
            EngineLoop.Step();
            Assert.Equal(90f, target.HealthCount);
            Assert.Single(hits);
            EngineLoop.Run(0.4f);
            Assert.Equal(90f, target.HealthCount);
            EngineLoop.Run(0.2f);
            Assert.Equal(80f, target.HealthCount);

            // Two units sideways at distance 5 is about 22 degrees, within the 45 degree limit, so
            // the turret keeps hitting.
            target.transform.position = new Vector3(2, 0, 5);
            EngineLoop.Run(0.6f);
            Assert.Equal(70f, target.HealthCount);
        }

        [Fact]
        public void Turret_SaveKeepsTheRunningDelays_SoALoadedTurretDoesNotFireAtOnce()
        {
            var (turret, target) = MakeTurret();
            EngineLoop.Step();
            // After one shot the record holds a hitDelay between 0.4 and 0.5 and a delayAfterKill
            // between 1.9 and 2, so both timers are counting down.
            var record = (AutomaticRiffleTower.AutomaticRiffleTowerSaveData)turret.GetSaveData();
            Assert.InRange(record.hitDelay, 0.4f, 0.5f);
            Assert.InRange(record.delayAfterKill, 1.9f, 2f);

            var save = Kit.Saved(turret);
            // The first turret is destroyed so that only the loaded one can shoot; its target
            // keeps the 90 left by the first shot.
            Object.DestroyImmediate(turret.gameObject);
            // The same save id, 31, lets the record apply to the new turret; the second target it
            // comes with is discarded.
            var (fresh, _) = MakeTurret();
            fresh.LoadFromString(save);
            // With the restored delay the loaded turret holds its fire on the first step, so the
            // first target stays at 90.
            EngineLoop.Step();
            Assert.Equal(90f, target.HealthCount);
        }

        // ---- breakable decoration

        [Fact]
        public void Decoration_BreaksAfterItsCount_AndCountsForTheChallengeOnce()
        {
            var challenge = Asset<ExpeditionChallengeDataEvent>();
            var records = Kit.Raised(challenge);
            // A counter of 2 means the first two triggers only count down and the third breaks the
            // decoration.
            var decoration = Add<DestroyableObject>(("eventTriggerCounter", 2), ("challengeDataEvent", challenge), ("decorationID", DecorationID.CameraCCTV));
            var broken = Kit.Log(decoration, "onDestroyableTriggered");
            var blocked = Kit.Log(decoration, "onDestroyableTriggeredDisabled");

            decoration.TriggerDestroyable();
            decoration.TriggerDestroyable();
            Assert.Empty(broken);
            decoration.TriggerDestroyable();
            Assert.Single(broken);
            // Once disabled, Instant reports the blocked event instead.
            decoration.SetEnableState(false);
            decoration.Instant();
            Assert.Single(blocked);

            // Three calls over two decorations with the same id are expected to yield one record,
            // with amount 1 and the id as its tag.
            decoration.TriggerChallengeEvent();
            var fresh = Add<DestroyableObject>(("challengeDataEvent", challenge), ("decorationID", DecorationID.CameraCCTV));
            fresh.TriggerChallengeEvent();
            fresh.TriggerChallengeEvent();
            var record = Assert.Single(records);
            Assert.Equal(ExpeditionChallengeType.DecorationDestroying, record.ChallengeType);
            Assert.Equal((1, (int)DecorationID.CameraCCTV), (record.Amount, record.Tag));
        }

        // ---- damage hazard

        [Fact]
        public void Hazard_DamagesThePlayerOnlyWhileInside()
        {
            var player = Body("player", Vector3.zero);
            var health = Add<Health>(player);
            var (capsule, target) = (Asset<CapsuleColliderVariable>(), Asset<HealthVariable>());
            // The hazard and the controller share the capsule and health variables; detection and
            // damage in this test depend on that link.
            Add<TalnoDex.Scripts.Player.PlayerController>(player, ("_HealthVariable", target), ("_CapsuleColliderVariable", capsule));
            var hazard = Add<LevelDamageObject>(Zone(Vector3.one * 2), ("_TargetPlayerEnvironmentCollider", capsule), ("_TargetPlayerHealth", target));
            var entered = Kit.Log(hazard, "onCollisionEnter");

            // Entry sets IsDamaging and fires onCollisionEnter once; one call then takes 10
            // health.
            EngineLoop.Step();
            Assert.True(hazard.IsDamaging);
            Assert.Single(entered);
            hazard.InflictDamageToTarget();
            Assert.Equal(90f, health.HealthCount);

            player.transform.position = Vector3.one * 10;
            EngineLoop.Step();
            Assert.False(hazard.IsDamaging);
            // Outside the zone, the same call deals nothing.
            hazard.InflictDamageToTarget();
            Assert.Equal(90f, health.HealthCount);
        }

        // ---- trigger/collision relay

        [Fact]
        public void Relay_ReportsTheCharacter_UntilSwitchedOff()
        {
            // Once mode: onTriggerStay fires a single time across two steps.
            var relay = Add<OnColldeController>(Zone(Vector3.one * 2), ("_trigerStayCheckMode", OnColldeController.TrigerStayCheckMode.Once));
            var entered = Kit.Log(relay, "onTriggerEnter");
            var stayed = Kit.Log(relay, "onTriggerStay");
            var character = Body("character", Vector3.zero, ThirdPerson);

            EngineLoop.Step();
            EngineLoop.Step();
            // The enter event carries the character object itself.
            Assert.Equal(new object[] { character }, entered);
            Assert.True(relay.IsCharacterInTrigger);
            Assert.Single(stayed);

            // Once switched off, the relay ignores the exit, so IsCharacterInTrigger stays true.
            relay.SetEnableState(false);
            character.transform.position = Vector3.one * 10;
            EngineLoop.Step();
            Assert.True(relay.IsCharacterInTrigger);
        }

        // ---- conditional actions on variables

        [Fact]
        public void IntCondition_EvaluatesOnItsCallback_AndModuloOfZeroIsFalse()
        {
            var value = Asset<IntVariable>();
            value.Value = 6;
            // At Start, 6 modulo 3 passes; subscribing re-evaluates when the value changes to 0,
            // which is expected to be false.
            var condition = Add<IntVarComparisonConditionalAction>(("callback", Callback.Start), ("conditionalOperator", ConditionalOperator.Modulo),
                ("value", new IntReference { UseConstant = false, Variable = value }), ("compareToValue", new IntReference(3)), ("subscribeOnValueChanged", true));
            var results = new List<string>();
            Kit.Get<UnityEngine.Events.UnityEvent>(condition, "onTrue").AddListener(() => results.Add("true"));
            Kit.Get<UnityEngine.Events.UnityEvent>(condition, "onFalse").AddListener(() => results.Add("false"));
            Kit.Get<OnEvaluate>(condition, "onEvaluate").AddListener(v => results.Add("evaluate " + v));

            EngineLoop.Step();
            value.Value = 0;

            // Each evaluation fires its branch first and then onEvaluate with the result.
            Assert.Equal(new[] { "true", "evaluate True", "false", "evaluate False" }, results);
        }

        [Fact]
        public void BoolCondition_FollowsItsVariable_InvertedAndThroughTheInverter()
        {
            var flag = Asset<BoolVariable>();
            // Inverted means a true variable fires the false listeners.
            var condition = Add<BoolVarConditionalAction>(("condition", new BoolReference { UseConstant = false, Variable = flag }), ("inverted", true));
            var yes = Kit.Log(condition, "ifTrueListeners");
            var no = Kit.Log(condition, "ifFalseListeners");
            var inverter = Add<BoolVariableInverter>(("_variableToInvert", flag));

            // Flipping the default false to true raises the inverted false branch once.
            inverter.Invert();

            Assert.True(flag.Value);
            Assert.Empty(yes);
            Assert.Single(no);

            // CustomCall evaluates only when called; LessThan 2 holds for 1.5 but not for 2, so
            // onTrue fires once.
            var distance = Add<FloatVarComparisonConditionalAction>(("callback", Callback.CustomCall), ("conditionalOperator", ConditionalOperator.LessThan), ("compareToValue", new FloatReference(2f)));
            var near = Kit.Log(distance, "onTrue");
            distance.Evaluate(1.5f);
            distance.Evaluate(2f);
            Assert.Single(near);
        }
    }
}
