/*
 * Tests the game's interactable level objects (pool ball, doors, levers, loot chests, elevator
 * button, multi-state element, simple button, emitter, encounter, datapad and tape) in a freshly
 * built scene. Each test adds components with named private fields filled through Add, steps the
 * engine loop so start-up code runs, then drives the public interaction methods. It asserts on how
 * often named UnityEvents were logged and on the state left behind. Save behaviour is checked by
 * taking Kit.Saved from one object and loading it into a fresh object that gets the same Kit.Id.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Game.Tests.SceneBuilder;
using CollectionType = TalnoDex.Scripts.Collectable.CollectionType;

namespace Game.Tests
{
    public class LevelObjectTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a new scene that
        /// holds a TimeScaleController.
        /// </summary>
        public LevelObjectTests()
        {
            NewScene();
            Add<TimeScaleController>();
        }

        /// <summary>
        /// Stores the given unlocked items in a new HUBDataVariable asset and adds a HUBController
        /// wired to it. It returns that same object so tests can read what level objects write into
        /// it, such as unlockedPDAs and foundVHS. Duplicates are kept, so Hub(MoonCrest, MoonCrest)
        /// holds two crests.
        /// </summary>
        static GameData.HubSaveData Hub(params ItemID[] items)
        {
            var hub = new GameData.HubSaveData();
            hub.unlockedItems.AddRange(items);
            var variable = Asset<HUBDataVariable>();
            variable.Value = hub;
            Add<HUBController>(("HubDataVariable", variable));
            return hub;
        }

        // ---- pool ball

        [Fact]
        public void Poolball_AHitPushesIt_AndTouchingAnotherBallIsReported()
        {
            var ball = new GameObject("ball");
            ball.AddComponent<SphereCollider>();
            var body = ball.AddComponent<Rigidbody>();
            var pool = Add<Poolball>(ball);
            var hit = Kit.Log(pool, "onHit");
            var other = Kit.Log(pool, "onHitWithOther");
            // Stepping once before the press lets the ball's start-up code run.
            EngineLoop.Step();

            Kit.Press(pool);
            EngineLoop.Step();
            Assert.Single(hit);
            // The press is expected to push the ball's own rigidbody to 10 along z within three
            // decimal places.
            Assert.Equal(10f, body.velocity.z, 3);

            // The first ball is stopped, so the next step's contact report comes from the overlap
            // placed below.
            body.velocity = Vector3.zero;
            var second = new GameObject("ball2");
            second.AddComponent<SphereCollider>();
            Add<Poolball>(second);
            // Sphere colliders have a default radius of 0.5, so centres 0.5 apart overlap (0.5 +
            // 0.5 = 1 > 0.5), and one step is enough for a single onHitWithOther.
            second.transform.position = ball.transform.position + Vector3.right * 0.5f;
            EngineLoop.Step();
            Assert.Single(other);
        }

        // ---- doors

        static LevelObjectDoor MakeDoor(IntCollection items, params (string, object)[] extra)
        {
            // The defaults make a door keyed to a RedCard in the item collection, with no required
            // item or interaction flag, no close buttons, one close light and red as the closed
            // colour.
            var fields = new List<(string, object)> { ("_ItemCollection", items), ("_CollectableTriggers", new List<CollectionType> { CollectionType.RedCard }),
                ("_ItemTrigger", new OptionalItemID()), ("_InteractionTrigger", new OptionalBool()), ("closeButtons", new MeshRenderer[0]),
                ("closeLight", new[] { new GameObject().AddComponent<Light>() }), ("closeColor", Color.red) };
            // Extra pairs come after the defaults, and the locked-door test depends on its later
            // closeLight entry being the one the door uses.
            fields.AddRange(extra);
            // Id 15 is shared by every door built here, which lets a fresh door pick up the first
            // door's saved record.
            var door = Kit.Id(Add<LevelObjectDoor>(fields.ToArray()), 15);
            EngineLoop.Step();
            return door;
        }

        [Fact]
        public void Door_OpensWithTheKeyCard_AndTheSaveKeepsItOpen()
        {
            Hub();
            var items = Asset<IntCollection>();
            items.Add((int)CollectionType.RedCard);
            var door = MakeDoor(items);
            var open = Kit.Log(door, "onDoorOpen");
            var trigger = Kit.Log(door, "onDoorTrigger");

            // This call comes while the door is still out of range, so it must not open it.
            door.TriggerDoor();
            Assert.Empty(open);
            door.SetIsInRange(true);
            door.TriggerDoor();

            Assert.True(door._isOpen);
            Assert.Single(open);
            Assert.Single(trigger);

            var save = Kit.Saved(door);
            // The fresh door gets an empty collection, so it can only end up open through the
            // loaded record, which also fires onFoundInSave once.
            var fresh = MakeDoor(Asset<IntCollection>());
            var found = Kit.Log(fresh, "onFoundInSave");
            fresh.LoadFromString(save);
            Assert.True(fresh._isOpen);
            Assert.Single(found);
        }

        [Fact]
        public void DoorAndLever_AreUsedThroughThePlayersInteractionRay()
        {
            Hub();
            var items = Asset<IntCollection>();
            // The lever and the door share one collection, and the lever's RedCard is the door's
            // key type.
            var lever = Add<LevelObjecLeaver>(("_ItemCollection", items), ("_collectionType", CollectionType.RedCard));
            var door = MakeDoor(items);
            // Moving the door away from the lever lets the eyes aim at each object separately.
            door.transform.position = new Vector3(5, 0, 5);
            var eyes = Kit.Eyes();
            lever.SetIsInRange(true);
            door.SetIsInRange(true);

            // The collection is still empty, so the door stays shut until the lever use adds its
            // card.
            Kit.Use(eyes, door);
            Assert.False(door._isOpen);
            Kit.Use(eyes, lever);
            Kit.Use(eyes, door);

            Assert.True(lever.WasInteracted);
            Assert.True(door._isOpen);
        }

        [Fact]
        public void Door_StaysShutWithoutItsItem_AndAPassIsUsedUpOnce()
        {
            // The hub unlocks the pass that the second door requires.
            Hub(ItemID.ShootingRangePass);
            var light = new GameObject().AddComponent<Light>();
            var used = Asset<IntCollection>();
            var consumed = Asset<StringGameEvent>();
            var names = Kit.Raised(consumed);
            var database = Asset<UpgradeItemDatabase>();
            var pass = Asset<ItemInfo>();
            pass.ItemID = ItemID.ShootingRangePass;
            pass.ItemNameKey = "PASS";
            database.items.Add(pass);

            // This door has no key in its collection and needs no item, so triggering leaves it
            // shut and its close light shows the closed colour.
            var locked = MakeDoor(Asset<IntCollection>(), ("closeLight", new[] { light }));
            locked.SetIsInRange(true);
            locked.TriggerDoor();
            Assert.False(locked._isOpen);
            Assert.Equal(Color.red, light.color);

            var door = MakeDoor(Asset<IntCollection>(), ("_ItemTrigger", new OptionalItemID { HasValue = true, Value = ItemID.ShootingRangePass }),
                ("_LevelInventoryItemUsed", used), ("upgradeItemDatabase", database), ("onItemConsumed", consumed));
            door.SetIsInRange(true);
            door.TriggerDoor();
            // The second trigger must not use the pass again: used holds it once and the consumed
            // event is raised once, with the item's ItemNameKey.
            door.TriggerDoor();
            Assert.True(door._isOpen);
            Assert.Equal(new[] { (int)ItemID.ShootingRangePass }, used.List.Cast<int>());
            Assert.Equal(new[] { "PASS" }, names);
            // After the pass is spent, the door no longer reports holding the gear.
            Assert.False(door.HasGear());
        }

        // ---- levers

        [Fact]
        public void Lever_InRangeTriggersOnce_AndTheSaveReplaysIt()
        {
            var items = Asset<IntCollection>();
            // Id 16 pairs this lever with the fresh one loaded further down.
            var lever = Kit.Id(Add<LevelObjecLeaver>(("_ItemCollection", items), ("_collectionType", CollectionType.YellowCard)), 16);
            EngineLoop.Step();
            var pulled = Kit.Log(lever, "onLeaverTrigger");

            // This first Interact comes out of range and is ignored. Of the two calls in range,
            // only one counts, so YellowCard is added once.
            lever.Interact();
            lever.SetIsInRange(true);
            lever.Interact();
            lever.Interact();

            Assert.Single(pulled);
            Assert.True(lever.WasInteracted);
            Assert.Equal(new[] { (int)CollectionType.YellowCard }, items.List.Cast<int>());

            var save = Kit.Saved(lever);
            // The fresh lever gets its own empty collection, so WasInteracted can come only from
            // the save.
            var fresh = Kit.Id(Add<LevelObjecLeaver>(("_ItemCollection", Asset<IntCollection>())), 16);
            var found = Kit.Log(fresh, "onFoundInSave");
            fresh.LoadFromString(save);
            Assert.True(fresh.WasInteracted);
            Assert.Single(found);
        }

        [Fact]
        public void RechargeableLever_RefusesUntilCharged()
        {
            var levels = Enumerable.Range(0, 4).Select(_ => new GameObject()).ToArray();
            // Four level objects with rechargeSpeed 2. The test expects each IncreaseEnabledLevel
            // to enable two of them, so two calls fill all four.
            var lever = Kit.Id(Add<LevelObjecLeaverRechargable>(("enabledLevels", levels), ("rechargeSpeed", 2), ("_ItemCollection", Asset<IntCollection>())), 19);
            EngineLoop.Step();
            var pulled = Kit.Log(lever, "onLeaverTrigger");
            var done = Kit.Log(lever, "onRechargeDone");
            var needed = Kit.Log(lever, "onRechargeNeeded");
            lever.SetIsInRange(true);

            // CheckRechargeNeed is what raises onRechargeNeeded, which the test expects exactly
            // once.
            lever.CheckRechargeNeed();
            lever.Interact();
            lever.IncreaseEnabledLevel();
            // After one increase, two of four levels are enabled, so the pull is refused. The next
            // increase completes the charge, raises onRechargeDone, and lets the third Interact
            // pull.
            lever.Interact();
            Assert.Empty(pulled);
            lever.IncreaseEnabledLevel();
            lever.Interact();

            Assert.Single(needed);
            Assert.Single(done);
            Assert.Single(pulled);
            Assert.All(levels, l => Assert.True(l.activeSelf));

            var fresh = Kit.Id(Add<LevelObjecLeaverRechargable>(("enabledLevels", levels), ("_ItemCollection", Asset<IntCollection>())), 19);
            fresh.LoadFromString(Kit.Saved(lever));
            // After loading, the fresh lever has its interacted flag reset and is set out of
            // range, so this Interact fires no trigger.
            fresh.ResetInteracted();
            fresh.SetIsInRange(false);
            var replayed = Kit.Log(fresh, "onLeaverTrigger");
            fresh.Interact();
            Assert.Empty(replayed);
        }

        // ---- loot chest

        static GameObject Loot(string name)
        {
            // Each reward carries a sphere collider whose enabled state shows whether the spawned
            // copy can be picked up.
            var loot = new GameObject(name);
            loot.AddComponent<SphereCollider>();
            Add<Collectable>(loot);
            return loot;
        }

        static LevelObjectLootChest MakeChest(GameData.HubSaveData hub, params (string, object)[] extra)
        {
            var hubVariable = Asset<HUBDataVariable>();
            hubVariable.Value = hub;
            // The spawn lists start empty, so a chest only spawns what a test passes in. Id 17
            // lets fresh chests read saved chest records.
            var fields = new List<(string, object)> { ("_hubDataVariable", hubVariable), ("spawnPivot", new GameObject("pivot").transform),
                ("collectableToSpawn", new GameObject[0]), ("fallackCollectablesToSpawn", new GameObject[0]) };
            fields.AddRange(extra);
            var chest = Kit.Id(Add<LevelObjectLootChest>(fields.ToArray()), 17);
            EngineLoop.Step();
            return chest;
        }

        [Fact]
        public void LootChest_OpensOncePerCrestHeld()
        {
            var hub = Hub(ItemID.MoonCrest, ItemID.MoonCrest);
            var used = Asset<IntCollection>();
            var consumed = Asset<StringGameEvent>();
            var names = Kit.Raised(consumed);
            var database = Asset<UpgradeItemDatabase>();
            var crest = Asset<ItemInfo>();
            crest.ItemID = ItemID.MoonCrest;
            crest.ItemNameKey = "MOON";
            database.items.Add(crest);
            var chest = MakeChest(hub, ("_hasInventoryCheck", true), ("_gearID", ItemID.MoonCrest), ("_LevelInventoryItemUsed", used),
                ("upgradeItemDatabase", database), ("onItemConsumed", consumed));
            var opened = Kit.Log(chest, "onChestTrigger");
            chest.SetIsInRange(true);

            chest.Interact();

            Assert.Single(opened);
            // The single open records the value 500 in used.
            Assert.Equal(new[] { 500 }, used.List.Cast<int>());
            Assert.Equal(new[] { "MOON" }, names);

            // Each call builds another chest against the same hub and used collection and reports
            // how many times it opened.
            int Opens()
            {
                var next = MakeChest(hub, ("_hasInventoryCheck", true), ("_gearID", ItemID.MoonCrest), ("_LevelInventoryItemUsed", used));
                var nextOpened = Kit.Log(next, "onChestTrigger");
                next.SetIsInRange(true);
                next.Interact();
                return nextOpened.Count;
            }
            // With two crests held and one already spent, the first extra chest opens and the
            // second does not.
            Assert.Equal((1, 0), (Opens(), Opens()));
        }

        [Fact]
        public void LootChest_RollsItsRewardOnANewLevel_AndTheSaveBringsBackTheSame()
        {
            var hub = new GameData.HubSaveData { luckLevel = 20 };
            var rewards = new[] { Loot("a"), Loot("b") };
            var chest = MakeChest(hub, ("collectableToSpawn", rewards));

            // An empty GameData has no record for id 17, so the chest rolls its reward as on a new
            // level.
            chest.LoadFromString(new GameData());

            var pivot = Kit.Get<Transform>(chest, "spawnPivot");
            var spawned = pivot.GetChild(0);
            // Loot sitting in a closed chest has its collider switched off. The opened-fallback
            // case below shows it on after opening.
            Assert.False(spawned.GetComponent<SphereCollider>().enabled);
            var record = (LevelObjectLootChest.LootChestObjectSaveData)chest.GetSaveData();
            Assert.True(record.isSpawned);
            // A reward came from the main list, so no fallback index was rolled and the field
            // keeps -1.
            Assert.Equal(-1, record.fallbackRandomizedIndex);
            // Unity names an instantiated copy after its source with a suffix, hence StartsWith
            // against the rolled entry's name.
            Assert.StartsWith(rewards[record.mainRandomizedIndex].name, spawned.name);

            var save = Kit.Saved(chest);
            var fresh = MakeChest(hub, ("collectableToSpawn", rewards));
            fresh.LoadFromString(save);
            // The fresh chest spawns the entry at the saved index rather than rolling again.
            Assert.StartsWith(rewards[record.mainRandomizedIndex].name, Kit.Get<Transform>(fresh, "spawnPivot").GetChild(0).name);
        }

        [Fact]
        public void LootChest_HidesOutsideItsTier_AndMayStayEmpty()
        {
            var tier = Asset<TierTypeVariable>();
            tier.Value = TierType.Tier1;
            // The level is Tier1 and the chest is Tier2, so loading hides the chest's object.
            var other = MakeChest(new GameData.HubSaveData(), ("tierType", TierType.Tier2), ("_levelTierType", tier));
            other.LoadFromString(new GameData());
            Assert.False(other.gameObject.activeSelf);

            // This chest may stay empty; with a default hub, the test expects no spawned child,
            // and reloading that save keeps it empty.
            var empty = MakeChest(new GameData.HubSaveData(), ("_levelTierType", tier), ("fallackCollectablesToSpawn", new[] { Loot("f") }), ("possibleEmpty", true));
            empty.LoadFromString(new GameData());
            Assert.True(empty.gameObject.activeSelf);
            Assert.Equal(0, Kit.Get<Transform>(empty, "spawnPivot").childCount);
            var reloaded = MakeChest(new GameData.HubSaveData(), ("_levelTierType", tier), ("fallackCollectablesToSpawn", new[] { Loot("f") }), ("possibleEmpty", true));
            reloaded.LoadFromString(Kit.Saved(empty));
            Assert.Equal(0, Kit.Get<Transform>(reloaded, "spawnPivot").childCount);

            // With no main rewards, the only fallback entry is rolled, so the saved fallback index
            // is 0.
            var fallback = MakeChest(new GameData.HubSaveData(), ("fallackCollectablesToSpawn", new[] { Loot("f") }));
            fallback.LoadFromString(new GameData());
            Assert.Equal(0, ((LevelObjectLootChest.LootChestObjectSaveData)fallback.GetSaveData()).fallbackRandomizedIndex);
            fallback.SetIsInRange(true);
            fallback.Interact();
            var opened = MakeChest(new GameData.HubSaveData(), ("fallackCollectablesToSpawn", new[] { Loot("f") }));
            opened.LoadFromString(Kit.Saved(fallback));
            // The fallback chest was opened before saving, so the reloaded loot has its collider
            // on.
            Assert.True(Kit.Get<Transform>(opened, "spawnPivot").GetChild(0).GetComponent<SphereCollider>().enabled);
        }

        // ---- a restored lever or chest replays its opening on load only

        [Fact]
        public void RestoredLeverAndChest_ReplayTheirOpeningOnLoadOnly()
        {
            LevelObjecLeaver Lever() => Kit.Id(Add<LevelObjecLeaver>(("_ItemCollection", Asset<IntCollection>())), 16);
            var (lever, chest) = (Lever(), MakeChest(new GameData.HubSaveData()));
            lever.SetIsInRange(true);
            chest.SetIsInRange(true);
            lever.Interact();
            chest.Interact();
            // One save holds both records. Each fresh object reads its own by id, 16 and 17.
            var save = Kit.Saved(lever, chest);
            var (freshLever, freshChest) = (Lever(), MakeChest(new GameData.HubSaveData()));
            freshLever.LoadFromString(save);
            freshChest.LoadFromString(save);
            var (pulled, opened) = (Kit.Log(freshLever, "onLeaverTrigger"), Kit.Log(freshChest, "onChestTrigger"));
            freshLever.Interact();
            freshChest.Interact();
            // Both objects come back already used, so further Interact calls fire neither trigger.
            Assert.Equal((0, 0), (pulled.Count, opened.Count));
        }

        // ---- elevator call button

        [Fact]
        public void ElevatorButton_SwitchesTheElevatorOnce_UntilReset()
        {
            var items = Asset<IntCollection>();
            // Id 18 pairs this elevator with the one loaded from the save.
            var elevator = Kit.Id(Add<LevelObjectElevator>(("_collectionType", CollectionType.BlackCard)), 18);
            var button = Add<LevelObjectElevatorButton>(("_ItemCollection", items), ("_collectionType", CollectionType.BlackCard), ("elevator", elevator));
            // The button's add and remove events are wired to the elevator by hand, so the button
            // switches it only through these listeners.
            Kit.Get<CollectionTypeUnityEvent>(button, "_OnCollectionTypeToAdd").AddListener(elevator.CheckOn);
            Kit.Get<CollectionTypeUnityEvent>(button, "_OnCollectionTypeToRemove").AddListener(elevator.CheckOff);
            var on = Kit.Log(elevator, "onElevatorTrigger_ON");
            var off = Kit.Log(elevator, "onElevatorTrigger_OFF");
            EngineLoop.Step();
            button.SetIsInRange(true);

            button.Interact();
            // The repeated press is ignored: the elevator turns on once and BlackCard is added
            // once.
            button.Interact();
            Assert.True(elevator._isOn);
            Assert.Single(on);
            Assert.Equal(new[] { (int)CollectionType.BlackCard }, items.List.Cast<int>());
            var save = Kit.Saved(elevator);

            // Resetting with a type other than the button's leaves it spent, so the next press
            // does nothing.
            button.ResetInteractWithType(CollectionType.RedCard);
            button.Interact();
            Assert.Empty(off);
            // Resetting with the matching type lets the press remove BlackCard from the collection
            // and switch the elevator off.
            button.ResetInteractWithType(CollectionType.BlackCard);
            button.Interact();
            Assert.False(elevator._isOn);
            Assert.Single(off);
            Assert.Empty(items.List);

            var loaded = Kit.Id(Add<LevelObjectElevator>(("_collectionType", CollectionType.BlackCard)), 18);
            var loadedOn = Kit.Log(loaded, "onElevatorTrigger_ON");
            // The save was taken while the elevator was on, so loading turns it on and fires ON
            // once.
            loaded.LoadFromString(save);
            Assert.True(loaded._isOn);
            Assert.Single(loadedOn);
        }

        // ---- multi-state element

        // Phase i moves its own object to (i + 1, i + 1, i + 1).
        static LevelObjectMultiStateElement MakeMultiState(int phase, out DOTweenAnimation[] tweens)
        {
            // Three phases, each a manager that plays its own tween. Id 19 lets a fresh element
            // load the saved phase.
            tweens = new DOTweenAnimation[3];
            var phases = new DotweenAnimationManager[3];
            for (int i = 0; i < 3; i++)
            {
                tweens[i] = Add<DOTweenAnimation>(("endValueV3", Vector3.one * (i + 1)));
                phases[i] = Add<DotweenAnimationManager>(("animationToPlay", tweens[i].gameObject));
            }
            var element = Kit.Id(Add<LevelObjectMultiStateElement>(("_Phases", phases), ("_CurrentPhase", phase)), 19);
            // The step runs start-up, which plays the current phase's tween.
            EngineLoop.Step();
            return element;
        }

        [Fact]
        public void MultiState_NextPhaseWrapsAndPlays_AndTheSaveShowsThePhase()
        {
            var element = MakeMultiState(2, out var tweens);
            Assert.Equal(Vector3.one * 3, tweens[2].transform.position);

            // From phase 2 of 3, the next phase wraps: (2 + 1) mod 3 = 0.
            element.SetNextPhase();
            EngineLoop.Step();

            Assert.Equal(0, element.CurrentPhase);
            Assert.Equal(Vector3.one, tweens[0].transform.position);
            // Only phase 0 plays, so phase 1's object stays at the origin.
            Assert.Equal(Vector3.zero, tweens[1].transform.position);

            element.SetNextPhase();
            var save = Kit.Saved(element);
            // The fresh element starts in phase 0, but the loaded phase 1 is played, moving its
            // object to (2, 2, 2).
            var fresh = MakeMultiState(0, out var freshTweens);
            fresh.LoadFromString(save);
            EngineLoop.Step();
            Assert.Equal(1, fresh.CurrentPhase);
            Assert.Equal(Vector3.one * 2, freshTweens[1].transform.position);
        }

        // ---- simple button with cooldown

        [Fact]
        public void SimpleButton_CoolsDownBetweenPresses_AndRunsOutAfterItsUses()
        {
            // Two allowed uses, with lockInteractState off, so the button can be pressed again
            // after its cooldown.
            var button = Add<LevelObjectSimpleButton>(("maxAmount", 2), ("lockInteractState", false));
            var pressed = Kit.Log(button, "onButtonTrigger");
            var disabled = Kit.Log(button, "onButtonDisabled");
            button.SetIsInRange(true);

            button.Interact();
            // A press right after creation is refused.
            Assert.Empty(pressed);
            for (int i = 0; i < 2; i++)
            {
                // The test expects 0.6 seconds to clear the cooldown. In each round the immediate
                // second press is refused, so the loop gives exactly two presses.
                EngineLoop.Run(0.6f);
                button.Interact();
                button.Interact();
            }
            EngineLoop.Run(0.6f);
            // Both uses are spent, so this press raises onButtonDisabled instead of a trigger.
            button.Interact();

            Assert.Equal(2, pressed.Count);
            Assert.Single(disabled);
        }

        // ---- proximity emitter after a key item

        [Fact]
        public void Emitter_AfterItsItem_ReportsTheScaledDistanceWhileClose()
        {
            var items = Asset<IntCollection>();
            var player = Asset<GameObjectVariable>();
            player.Value = new GameObject("player");
            player.Value.transform.position = new Vector3(2, 0, 0);
            var emitter = Add<LevelObjectEventEmmiter>(("_ItemCollection", items), ("_EmmiterTrigger", CollectionType.BlueCard), ("_player", player), ("multiplier", 1.5f));
            var values = Kit.Log(emitter, "onEventTrigger");

            // The collection has no BlueCard yet, so this check leaves the emitter idle.
            emitter.Checktem();
            EngineLoop.Step();
            Assert.Empty(values);
            items.Add((int)CollectionType.BlueCard);
            emitter.Checktem();
            EngineLoop.Step();
            // At distance 6 nothing is logged. The single value 3 comes from the earlier step: the
            // player's distance 2 from the origin times the 1.5 multiplier.
            player.Value.transform.position = new Vector3(6, 0, 0);
            EngineLoop.Step();

            Assert.Equal(3f, (float)Assert.Single(values), 4);
        }

        // ---- one-shot scripted encounter

        [Fact]
        public void Encounter_TriggersOnce_AndASavedOneIsReported()
        {
            // Id 22 pairs this encounter with the fresh one that loads its save.
            var encounter = Kit.Id(Add<LevelObjectEventEncounter>(), 22);
            EngineLoop.Step();
            var triggered = Kit.Log(encounter, "onTriggered");

            encounter.OnTrigger();
            // The second OnTrigger is ignored, because an encounter fires only once.
            encounter.OnTrigger();
            Assert.Single(triggered);

            var save = Kit.Saved(encounter);
            var fresh = Kit.Id(Add<LevelObjectEventEncounter>(), 22);
            var found = Kit.Log(fresh, "onFoundInSave");
            fresh.LoadFromString(save);
            Assert.Single(found);
        }

        // ---- datapad and memo

        [Fact]
        public void Datapad_OpensItsMemoAndUnlocksItOnce_ButNotWhilePaused()
        {
            var hub = Hub();
            var memoKey = Asset<StringVariable>();
            var pda = Asset<PDA_Info>();
            pda.id = "PDA_1";
            pda.detailsKey = "PDA_1_DETAILS";
            var datapad = Add<LevelObjectPDA>(("_MemoKey", memoKey), ("pda", pda));
            var opened = Kit.Log(datapad, "onPDAInteract");
            var memo = Add<MemoSetter>(("memoKey", memoKey), ("textLoc", Add<Localize>()));
            datapad.SetIsInRange(true);

            // The pause flag is static, so it is set back to false before the interactions that
            // must succeed.
            TimeScaleController.IsGamePaused = true;
            datapad.Interact();
            Assert.Empty(opened);
            TimeScaleController.IsGamePaused = false;
            // An unpaused use copies the pda's detailsKey into the shared memo key and raises
            // onPDAInteract.
            datapad.Interact();
            datapad.ResetInteracted();
            // After ResetInteracted the datapad opens again, yet PDA_1 appears in the hub's list
            // only once.
            datapad.Interact();
            // isMemoActive is static, so the assertion reads the flag that SetMemoState set.
            memo.SetMemoState(true);

            Assert.Equal("PDA_1_DETAILS", memoKey.Value);
            Assert.Equal(2, opened.Count);
            Assert.Equal(new[] { "PDA_1" }, hub.unlockedPDAs);
            Assert.True(MemoSetter.isMemoActive);
        }

        // ---- VHS tape pickup

        [Fact]
        public void Tape_IsAddedToTheHubAndAnnounced_AndAFoundOneIsReportedOnLoad()
        {
            var hub = Hub();
            LocalizationManager.CurrentLanguageCode = "en";
            // A translation is registered, but the announcement carries the untranslated key
            // "TAPE".
            LocalizationManager.AddTerm("en", "Item/TAPE", "Tape");
            var announced = Asset<StringGameEvent>();
            var names = Kit.Raised(announced);
            var tape = Add<LevelObjectVHS>(("_VhsType", VHS_Type.LastMan), ("ItemCollectionStringEvent", announced));
            var got = Kit.Log(tape, "onVHSGet");

            // This call is out of range and is ignored. The two calls in range each announce the
            // tape and fire onVHSGet, while the hub records it once.
            tape.Interact();
            tape.SetIsInRange(true);
            tape.Interact();
            tape.Interact();

            Assert.Equal(new[] { VHS_Type.LastMan }, hub.foundVHS);
            Assert.Equal(new[] { "TAPE", "TAPE" }, names);
            Assert.Equal(2, got.Count);

            // The fresh tape gets no id and is found through the hub's foundVHS list in the loaded
            // GameData.
            var fresh = Add<LevelObjectVHS>(("_VhsType", VHS_Type.LastMan));
            var found = Kit.Log(fresh, "onFoundInSave");
            fresh.LoadFromString(new GameData { hubSaveData = hub });
            Assert.Single(found);
        }
    }

}
