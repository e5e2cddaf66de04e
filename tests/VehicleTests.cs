/*
 * Exercises the game's vehicles (a simple ridden vehicle, a wheeled car and a port crane) and the
 * player's mount, dismount and snare handling by building small scenes in code, driving Rewired
 * player 0's axes and buttons, and stepping the engine loop. The constructor resets the scene and
 * builds a player at (10, 0, 10), and each test then adds one vehicle through a builder helper.
 * Every builder passes the shared player target, input actions and field-of-view variables through
 * With, adds the component with its fields set before Awake, and usually steps one frame. Tests
 * then mount with SetIsInRange(true) followed by Interact, feed input, run the loop for a given
 * time, and assert positions, wheel values, variables or save records.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Rewired;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts.Player;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Game.Tests.SceneBuilder;
using static InputHelper;
using static TalnoDex.Scripts.Player.PlayerInputActions.InputActionIndex;

namespace Game.Tests
{
    /// <summary>
    /// Records the name of each object that starts a collision with this component's object, in
    /// order and with repeats, so a test can check when the player first touched the car.
    /// </summary>
    public class CollisionLog : MonoBehaviour
    {
        public readonly List<string> Names = new List<string>();
        void OnCollisionEnter(Collision collision) => Names.Add(collision.gameObject.name);
    }

    /// <summary>
    /// xUnit builds a new instance for every test, so the constructor gives each test its own reset
    /// scene, player and variables.
    /// </summary>
    public class VehicleTests
    {
        /// <summary>
        /// Rewired player 0; tests set its axes and buttons directly to stand in for the player's
        /// input.
        /// </summary>
        readonly Player input;
        readonly PlayerInputActionsVariable actions;
        /// <summary>
        /// Points at the player object built in the constructor and is handed to every vehicle
        /// through With.
        /// </summary>
        readonly GameObjectVariable playerTarget = Asset<GameObjectVariable>();
        /// <summary>
        /// Starts at 65; the vehicle tests expect it to read 65 again after a dismount and the
        /// vehicle's own value while mounted.
        /// </summary>
        readonly IntVariable fov = Asset<IntVariable>();
        readonly GameObject player;

        public VehicleTests()
        {
            // Has to come first: anything built before the reset would not survive into the test.
            NewScene();
            input = ReInput.players.GetPlayer(0);
            actions = BootInput();
            player = new GameObject("Player");
            // Kept away from the origin, where the vehicles are built, so a mount or dismount
            // visibly moves the player.
            player.transform.position = new Vector3(10f, 0f, 10f);
            player.AddComponent<CharacterController>();
            Add<PlayerController>(player);
            playerTarget.Value = player;
            fov.Value = 65;
            new GameObject("time").AddComponent<TimeScaleController>();
        }

        (string, object)[] With(params (string, object)[] fields) =>
            fields.Concat(new (string, object)[] { ("playerTarget", playerTarget), ("_PlayerInputActions", actions), ("fovValue", fov) }).ToArray();

        /// <summary>
        /// The parent is set before the position, so the given position is a world position and not
        /// an offset from the parent.
        /// </summary>
        static Transform Point(string name, Vector3 position, Transform parent = null)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent);
            t.position = position;
            return t;
        }

        /// <summary>
        /// Passes when the two points lie less than 0.001 units apart and prints both points when
        /// they do not.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

        static BoxCollider Box(string name, Vector3 position, Vector3 size, bool trigger = false)
        {
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = position;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// A 50 by 50 slab centred at y = -0.5 and one unit thick, so its top face is at y = 0.
        /// </summary>
        static void Ground() => Box("ground", new Vector3(0f, -0.5f, 0f), new Vector3(50f, 1f, 50f));

        (LevelObjectVehicle vehicle, CharacterController body, Transform mount, Transform exit) Vehicle(params (string, object)[] fields)
        {
            // The body's CharacterController starts disabled; the mount test expects it to be
            // enabled by mounting and disabled again by dismounting.
            var body = new GameObject("vehicle body").AddComponent<CharacterController>();
            body.enabled = false;
            // The body sits at the origin, so the mount pivot is at world (0, 1, 0), while the
            // exit at (3, 0, 0) has no parent and stays put when the body moves.
            var mount = Point("mount", new Vector3(0f, 1f, 0f), body.transform);
            var exit = Point("exit", new Vector3(3f, 0f, 0f));
            // The caller's fields come first, followed by the shared With fields and then the
            // pivots and body.
            var vehicle = Add<LevelObjectVehicle>(With(fields.Concat(new (string, object)[] { ("_mountPivot", mount), ("_unMountPivot", exit), ("_globalCharacterController", body) }).ToArray()));
            EngineLoop.Step();
            return (vehicle, body, mount, exit);
        }

        LevelObjectVehicle_Car Car()
        {
            // A 4 by 2 by 6 box whose centre is raised by one, so the collider spans y = 0 to 2
            // and rests on the Ground slab.
            var car = Box("car", Vector3.zero, new Vector3(4f, 2f, 6f)).gameObject;
            ((BoxCollider)car.GetComponent<Collider>()).center = new Vector3(0f, 1f, 0f);
            // Each wheel sits 0.5 above the car's origin with radius 0.4, which is just enough to
            // touch the ground plane.
            WheelCollider Wheel(float x, float z)
            {
                var wheel = Point("wheel", new Vector3(x, 0.5f, z), car.transform).gameObject.AddComponent<WheelCollider>();
                wheel.radius = 0.4f;
                return wheel;
            }
            // One exit pivot at local (1.5, 0.5, 0) fills all four unmount fields, so the car
            // finds the same exit point whichever one it tries.
            var exit = Point("exit", new Vector3(1.5f, 0.5f, 0f), car.transform);
            var result = Add<LevelObjectVehicle_Car>(car, With(("_frontWheelLeft", Wheel(-1f, 2f)), ("_frontWheelRight", Wheel(1f, 2f)),
                ("_backWheelLeft", Wheel(-1f, -2f)), ("_backWheelRight", Wheel(1f, -2f)), ("_frontLeftMesh", Point("mesh", Vector3.zero)),
                ("_frontRightMesh", Point("mesh", Vector3.zero)), ("_rearLeftMesh", Point("mesh", Vector3.zero)), ("_rearRightMesh", Point("mesh", Vector3.zero)),
                ("_lightLeft", new GameObject("light")), ("_lightRight", new GameObject("light")), ("_rigidbody", car.AddComponent<Rigidbody>()),
                ("_rotatePiv", Point("camera", Vector3.up, car.transform)), ("_kierownicaPiv", Point("steering wheel", Vector3.up, car.transform)),
                ("_mountPivot", Point("mount", Vector3.up, car.transform)), ("_unMountPivot1", exit), ("_unMountPivot2", exit), ("_unMountPivot3", exit),
                ("_unMountPivot4", exit), ("_unMountCachedPivot", Point("exit found", Vector3.zero))));
            EngineLoop.Step();
            return result;
        }

        // The crane's arm turns on the pivot; the ropes hang from two points on it down to the hook.
        (LevelObjectVehicle_PortCrane crane, Transform arm, Transform startL, Transform hook) Crane(bool start = true, params (string, object)[] fields)
        {
            // The saveID of 7 is also given to a second crane in the save test, so both cranes
            // have the same ID.
            var crane = new GameObject("crane");
            crane.AddComponent<SaveIDComponent>().saveID = 7;
            var arm = Point("arm", Vector3.zero, crane.transform);
            // The rope segment handed over as the prefab carries a Rigidbody and a HingeJoint; the
            // tests count 30 hinge joints under the crane once it is built.
            var segment = new GameObject("rope segment");
            segment.AddComponent<Rigidbody>();
            segment.AddComponent<HingeJoint>();
            // With the arm at the origin, rope L starts at world (-1, 5, 3) and rope R at (1, 5,
            // 3), while the hook has no parent and hangs three units lower at (0, 2, 3).
            var startL = Point("rope L", new Vector3(-1f, 5f, 3f), arm);
            var hook = Point("hook", new Vector3(0f, 2f, 3f));
            hook.gameObject.AddComponent<Rigidbody>();
            var result = Add<LevelObjectVehicle_PortCrane>(crane, With(fields.Concat(new (string, object)[] { ("_mainPivot", arm),
                ("_mountPivot", Point("seat", new Vector3(0f, 6f, 0f), arm)), ("_unMountPivot", Point("exit", new Vector3(4f, 0f, 0f))),
                ("ropeSegmentPrefab", segment), ("startPointL", startL), ("startPointR", Point("rope R", new Vector3(1f, 5f, 3f), arm)), ("hook", hook) }).ToArray()));
            // Passing false skips the first frame, so a test can call LoadFromString before the
            // crane's first update.
            if (start) EngineLoop.Step();
            return (result, arm, startL, hook);
        }

        // ---- drive a simple vehicle

        [Fact]
        public void Vehicle_MountedDrivesForwardOnInputAndDismounts()
        {
            // A field of view of 80 for the vehicle, to be compared with the default of 65.
            var (vehicle, body, _, _) = Vehicle(("_VehicleFOV", 80));
            // onMount is a non-public UnityEvent reached by reflection; the counter shows how many
            // times mounting raised it.
            int mounted = 0;
            ((UnityEvent)typeof(LevelObjectVehicle).GetField("onMount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(vehicle)).AddListener(() => mounted++);

            // Without this the Interact call does nothing, as the out-of-range test shows.
            vehicle.SetIsInRange(true);
            vehicle.Interact();
            Assert.Equal(80, fov.Value);
            Assert.Equal(1, mounted);
            Assert.True(body.enabled);

            input.SetAxis((int)ActionID.MOVE_Y, 1f);
            EngineLoop.Run(1f);
            // One second of full forward input moves the body from the origin to z = 10, which is
            // ten units per second.
            Near(new Vector3(0f, 0f, 10f), body.transform.position);

            vehicle.Interact();
            // The save record is read after the dismount and should still show the vehicle in
            // range but not mounted.
            var save = (LevelObjectVehicle.LevelObjectVehicleSaveData)vehicle.GetSaveData();
            Assert.Equal(65, fov.Value);
            Assert.False(body.enabled);
            Assert.False(save.isMounted);
            Assert.True(save.isInRange);
        }

        [Fact]
        public void Vehicle_OutOfRange_IgnoresInteract()
        {
            // The vehicle was never put in range, so Interact should leave everything as the
            // constructor set it, including the player's lack of a parent.
            var (vehicle, body, _, _) = Vehicle();
            vehicle.Interact();
            Assert.False(vehicle.WasInteracted);
            Assert.False(body.enabled);
            Assert.Equal(65, fov.Value);
            Assert.Null(player.transform.parent);
        }

        [Theory]
        [InlineData(LevelObjectVehicle.VehicleMovementMode.All, true, true)]
        [InlineData(LevelObjectVehicle.VehicleMovementMode.Transform, true, false)]
        [InlineData(LevelObjectVehicle.VehicleMovementMode.Rotate, false, true)]
        public void Vehicle_MovesAndTurnsOnlyAsItsModeAllows(LevelObjectVehicle.VehicleMovementMode mode, bool moves, bool turns)
        {
            // Each row gives a movement mode and whether the body should move more than 0.1 units
            // and turn more than 1 degree under full diagonal input.
            var (vehicle, body, _, _) = Vehicle(("movementMode", mode));
            vehicle.SetIsInRange(true);
            vehicle.Interact();
            input.SetAxis((int)ActionID.MOVE_X, 1f);
            input.SetAxis((int)ActionID.MOVE_Y, 1f);
            EngineLoop.Run(0.5f);
            Assert.Equal(moves, body.transform.position.magnitude > 0.1f);
            Assert.Equal(turns, Quaternion.Angle(Quaternion.identity, body.transform.rotation) > 1f);
        }

        [Fact]
        public void Vehicle_FallsAStepFasterEachPhysicsStepUntilItsSensorFindsGround()
        {
            // The box is centred at y = -7.25 and is two units tall, so its top face is at -6.25.
            Box("ground", new Vector3(0f, -7.25f, 0f), new Vector3(20f, 2f, 20f));
            // Mask value 1 selects only layer 0, which is where the ground box lies.
            var (vehicle, body, _, _) = Vehicle(("groundLayers", (LayerMask)1));
            vehicle._sensor = Point("sensor", Vector3.zero, body.transform);
            // Euler(90, 0, 0) turns the sensor's forward axis from +z to straight down.
            vehicle._sensor.rotation = Quaternion.Euler(90f, 0f, 0f);
            vehicle.SetIsInRange(true);
            vehicle.Interact();

            EngineLoop.Run(0.2f);
            // After 0.2 seconds the body should have fallen to y = -6 and come to rest there, with
            // the sensor seeing the ground.
            Assert.Equal(-6f, body.transform.position.y, 3);
            Assert.True(vehicle.IsGrounded);
        }

        [Theory]
        [InlineData(LevelObjectVehicle.VehicleMovementAxis.Global, true)]
        [InlineData(LevelObjectVehicle.VehicleMovementAxis.None, false)]
        public void Vehicle_LoadedFromSave_ParksBothBodiesUnlessItHasNoAxis(LevelObjectVehicle.VehicleMovementAxis axis, bool parked)
        {
            var global = new GameObject("global").AddComponent<Rigidbody>();
            var local = new GameObject("local").AddComponent<Rigidbody>();
            // Both bodies start out moving forward, so parking shows up as zero velocity together
            // with isKinematic being true.
            global.velocity = local.velocity = Vector3.forward;
            var (vehicle, _, _, _) = Vehicle(("movementAxis", axis), ("_globalRigidbody", global), ("_localRigidbody", local));
            // An empty GameData stands for a load with no saved record for this vehicle.
            vehicle.LoadFromString(new GameData());
            Assert.All(new[] { global, local }, body =>
            {
                Assert.Equal(parked, body.isKinematic);
                Assert.Equal(parked ? Vector3.zero : Vector3.forward, body.velocity);
            });
        }

        // ---- drive a wheeled car

        [Fact]
        public void Car_MountedTakesThrottleSteeringAndBrakeAndLetsThePlayerOutWithoutBumping()
        {
            Ground();
            var car = Car();
            var bumps = player.AddComponent<CollisionLog>();
            var wheels = new[] { car._frontWheelLeft, car._frontWheelRight, car._backWheelLeft, car._backWheelRight };
            car.SetIsInRange(true);
            car.Interact();

            // Both steering impulse axes are held at once.
            input.SetAxis(GAME_IMPULSE_VECHICLE_MOVE_LEFT, 1f);
            input.SetAxis(GAME_IMPULSE_VECHICLE_MOVE_RIGHT, 1f);
            EngineLoop.Step();
            // Only the front wheels are expected to get drive torque (500) and a steering angle
            // (15); the rear pair stays at zero.
            Assert.Equal(new[] { 500f, 500f, 0f, 0f }, wheels.Select(w => w.motorTorque));
            Assert.Equal(new[] { 15f, 15f, 0f, 0f }, wheels.Select(w => w.steerAngle));
            Assert.All(wheels, w => Assert.Equal(0f, w.brakeTorque));

            // Holding the brake is expected to put 300 brake torque on all four wheels.
            input.SetButton(GAME_IMPULSE_VECHICLE_BRAKE, true);
            EngineLoop.Step();
            Assert.All(wheels, w => Assert.Equal(300f, w.brakeTorque));

            car.Interact();
            // The player should land within 0.3 units of (1.5, 0, 0.5) with their
            // CharacterController enabled again.
            Assert.True(Vector3.Distance(new Vector3(1.5f, 0f, 0.5f), player.transform.position) < 0.3f);
            Assert.True(player.GetComponent<CharacterController>().enabled);
            EngineLoop.Run(0.9f);
            // No contact with the car is expected within the first 0.9 seconds, but one should
            // have happened after 1.1 seconds in total.
            Assert.DoesNotContain("car", bumps.Names);
            EngineLoop.Run(0.2f);
            Assert.Contains("car", bumps.Names);
        }

        [Fact]
        public void Car_AfterDismountRunsItsTorqueDownAndEasesIntoTheBrake()
        {
            Ground();
            var car = Car();
            // A freshly built car already holds its wheels with 300 brake torque before anyone
            // mounts it.
            Assert.Equal(300f, car._frontWheelLeft.brakeTorque);
            car.SetIsInRange(true);
            car.Interact();
            input.SetAxis(GAME_IMPULSE_VECHICLE_MOVE_LEFT, 1f);
            EngineLoop.Step();
            car.Interact();

            EngineLoop.Run(1f);
            // Expected motor torque after one second: 500 - 60 × 300 × 0.02 = 500 - 360 = 140, to
            // two decimal places.
            Assert.Equal(500f - 60 * 300f * 0.02f, car._frontWheelLeft.motorTorque, 2);
            // The brake torque should be partway back towards 300, strictly between 1 and 299, and
            // not yet fully applied.
            Assert.InRange(car._frontWheelLeft.brakeTorque, 1f, 299f);
            Assert.Equal(0f, car._frontWheelLeft.steerAngle);
        }

        [Fact]
        public void Car_WithNoGroundAround_LetsThePlayerOutAboveIt()
        {
            var car = Car();
            car.SetIsInRange(true);
            car.Interact();
            car.Interact();
            // With nothing below, the player ends up at (0, 1, 0), which is where the car's mount
            // pivot sits.
            Near(Vector3.up, player.transform.position);
        }

        [Fact]
        public void Car_LightsSwitchOnlyWhileMounted()
        {
            var car = Car();
            // New GameObjects start active, so pressing the lights button while unmounted should
            // leave both lights on.
            input.SetButton(GAME_IMPULSE_VECHICLE_LIGHTS, true);
            EngineLoop.Step();
            Assert.True(car._lightLeft.activeSelf);

            // The button is released before mounting, so the mounted press that follows is a new
            // press; that press should switch both lights off.
            input.SetButton(GAME_IMPULSE_VECHICLE_LIGHTS, false);
            car.SetIsInRange(true);
            car.Interact();
            input.SetButton(GAME_IMPULSE_VECHICLE_LIGHTS, true);
            EngineLoop.Step();
            Assert.False(car._lightLeft.activeSelf);
            Assert.False(car._lightRight.activeSelf);
        }

        // ---- operate a port crane

        [Fact]
        public void Crane_BuildsTwoRopesAndLiftsTheHookUpToItsLimit()
        {
            var (crane, arm, startL, hook) = Crane();
            var hookBody = hook.GetComponent<Rigidbody>();
            // 30 hinge joints in total across the crane's children, and two fixed joints holding
            // the hook, one for each rope.
            Assert.Equal(30, crane.GetComponentsInChildren<HingeJoint>().Length);
            Assert.Equal(2, hook.GetComponents<FixedJoint>().Length);
            // The hook is kinematic until the crane is mounted, and the test expects it to be
            // released on mount.
            Assert.True(hookBody.isKinematic);
            float startY = startL.position.y, hookY = hook.position.y;

            crane.SetIsInRange(true);
            crane.Interact();
            Assert.False(hookBody.isKinematic);
            input.SetAxis((int)ActionID.MOVE_Y, 1f);
            EngineLoop.Run(1f);
            // One second of full lift raises both rope L's start point and the hook by 2.7 units.
            Assert.Equal(startY + 2.7f, startL.position.y, 3);
            Assert.Equal(hookY + 2.7f, hook.position.y, 3);

            input.SetAxis((int)ActionID.MOVE_Y, 0f);
            input.SetAxis((int)ActionID.MOVE_X, 1f);
            EngineLoop.Run(0.5f);
            Assert.True(arm.eulerAngles.y > 1f);

            crane.Interact();
            // The exit pivot is at (4, 0, 0).
            Near(new Vector3(4f, 0f, 0f), player.transform.position);
            EngineLoop.Run(2.1f);
            // 2.1 seconds after the dismount, the hook is expected to be kinematic again.
            Assert.True(hookBody.isKinematic);
        }

        [Fact]
        public void Crane_SaveRecordRestoresItsTurnAndLift()
        {
            var (crane, arm, startL, _) = Crane();
            crane.SetIsInRange(true);
            crane.Interact();
            input.SetAxis((int)ActionID.MOVE_X, 1f);
            input.SetAxis((int)ActionID.MOVE_Y, 1f);
            EngineLoop.Run(0.3f);
            crane.Interact();
            // The arm sits at the origin and rope L starts at y = 5, so lift is how far the rope
            // has been raised.
            float yaw = arm.eulerAngles.y, lift = startL.position.y - 5f;
            // TypeNameHandling.All writes type names into the JSON, so the BaseSaveData entry
            // deserializes back as the crane's own save type.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
            var json = JsonConvert.SerializeObject(new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { crane.GetSaveData() } } }, settings);

            // The loaded crane has not run a frame yet, so the load is applied before its first
            // update.
            var (loaded, loadedArm, loadedStartL, _) = Crane(false);
            loaded.LoadFromString(JsonConvert.DeserializeObject<GameData>(json, settings));
            EngineLoop.Step();
            Assert.Equal(yaw, loadedArm.eulerAngles.y, 3);
            Assert.Equal(5f + lift, loadedStartL.position.y, 3);
            Assert.Equal(30, loaded.GetComponentsInChildren<HingeJoint>().Length);

            var (fresh, _, freshStartL, _) = Crane(false, ("defaultHookYOffset", 1f));
            fresh.LoadFromString(new GameData());
            // With no saved record, defaultHookYOffset = 1 places rope L at 5 + 1 = 6.
            Assert.Equal(6f, freshStartL.position.y, 3);
        }

        [Theory]
        [InlineData(1f, 0f, 1f, 0f, false, false)]
        [InlineData(1f, 0f, -1f, 0f, true, false)]
        [InlineData(0f, -1f, 1f, 1f, false, true)]
        public void Crane_DoesNotDriveTheCargoIntoWhatItTouches(float obstacleX, float obstacleY, float turn, float lift, bool turns, bool lifts)
        {
            // The cargo is a trigger cube with a kinematic Rigidbody, which Unity needs before
            // trigger contacts are reported.
            var cargo = Box("cargo", new Vector3(0f, 0f, 8f), Vector3.one, true);
            cargo.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // The obstacle sits 0.9 units from the cargo in the row's direction, and both boxes
            // are one unit wide, so they overlap by 0.1.
            Box("obstacle", cargo.transform.position + new Vector3(obstacleX, obstacleY, 0f) * 0.9f, Vector3.one);
            var (crane, arm, startL, _) = Crane(true, ("cargoCollisionDetector", cargo.gameObject.AddComponent<CraneCollisionDetector>()));
            EngineLoop.Step();
            crane.SetIsInRange(true);
            crane.Interact();
            input.SetAxis((int)ActionID.MOVE_X, turn);
            input.SetAxis((int)ActionID.MOVE_Y, lift);
            EngineLoop.Run(0.5f);
            // DeltaAngle maps the arm's yaw into the range -180 to 180, so a small turn in either
            // direction counts.
            Assert.Equal(turns, Mathf.Abs(Mathf.DeltaAngle(0f, arm.eulerAngles.y)) > 1f);
            Assert.Equal(lifts, startL.position.y > 5.1f);
        }

        // ---- the player's mount, unmount and snare calls

        [Fact]
        public void Player_RidesTheMountPivotAndStepsOffAtTheExitPivot()
        {
            // The player is given a parent so the test can check that dismounting brings that same
            // parent back.
            var level = new GameObject("level").transform;
            player.transform.SetParent(level);
            var (vehicle, _, mount, exit) = Vehicle();
            exit.rotation = Quaternion.Euler(0f, 90f, 0f);
            vehicle.SetIsInRange(true);
            vehicle.Interact();
            Assert.Same(mount, player.transform.parent);
            Assert.False(player.GetComponent<CharacterController>().enabled);

            input.SetAxis((int)ActionID.MOVE_Y, 1f);
            EngineLoop.Run(0.5f);
            // While the vehicle drives, the player should stay at the mount pivot.
            Near(mount.position, player.transform.position);

            vehicle.Interact();
            Assert.Same(level, player.transform.parent);
            Assert.True(player.GetComponent<CharacterController>().enabled);
            Near(exit.position, player.transform.position);
            // The player also takes the 90 degree yaw of the exit pivot.
            Assert.Equal(90f, player.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void Snare_HoldsWhileAnySnarerHoldsAndNoLongerThanItsTime()
        {
            var snared = Asset<BoolVariable>();
            // With no GameObject given, this controller gets an object of its own, separate from
            // the constructor's player.
            var controller = Add<PlayerController>(("_IsSnared", snared));
            GameObject vine = new GameObject("vine"), other = new GameObject("vine 2");
            // Two snarers with different times: vine holds for 1 second and other for 3 seconds.
            controller.AddSnarer(vine, 1f);
            controller.AddSnarer(other, 3f);
            Assert.True(snared.Value);
            EngineLoop.Run(1.2f);
            // At 1.2 seconds vine's time has run out, but other still holds the snare.
            Assert.True(snared.Value);
            controller.RemoveSnarer(other);
            // Removing the last snarer that still holds releases the snare at once, even though
            // its 3 seconds are not up.
            Assert.False(snared.Value);

            // Adding vine again after its time ran out snares once more, and the snare should end
            // after its 0.5 seconds.
            controller.AddSnarer(vine, 0.5f);
            EngineLoop.Run(0.6f);
            Assert.False(snared.Value);
        }
    }
}
