/*
 * Tests level, hub and menu behaviour as xUnit facts that build each scene from SceneBuilder
 * helpers. Asset creates data objects, Add attaches a component and sets the named field values,
 * and EngineLoop.Step and Run advance the engine; Run takes a span in seconds, which the timed
 * facts depend on. xUnit builds a new instance for every fact, so the constructor resets the
 * scene, the shared hub save data and static flags each time, and every fact starts from an empty
 * hub that HUBController's static calls read and write. Local helpers build a two-element
 * LevelInfo, a wired LevelController, ammo and level-finish setups, and UI components whose unset
 * serialized fields are filled by reflection. Assertions read results back through public members
 * or through private fields fetched by name.
 */
using System.Collections.Generic;
using System.Linq;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.SceneBuilder;

namespace Game.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Hub save-data variable that the HUBController, level controllers and popups in a fact
        /// all receive. The constructor gives it fresh HubSaveData for each fact.
        /// </summary>
        readonly HUBDataVariable hub = Asset<HUBDataVariable>();

        public LevelTests()
        {
            // Starts a new scene before anything is added, so the components created below belong
            // to it.
            NewScene();
            // Fresh HubSaveData, so points, items, keys and level records written by another fact
            // can't show up in this one. The Hub facts expect HUBController's static methods to
            // act on this data.
            hub.Value = new GameData.HubSaveData();
            // The hub controller gets the shared variable through its HubDataVariable field.
            // Hub_SecondInstanceIsDestroyed depends on this being the first instance in the scene.
            Add<HUBController>(("HubDataVariable", hub));
            Add<TimeScaleController>();
            // isPlaying is static and outlives a test instance. Resetting it makes the cutscene
            // fact's check that it turns true meaningful.
            StartLevelEndCutscene.isPlaying = false;
            StartSettingsStore();
        }

        /// <summary>
        /// Subscribes a new list to a string event and returns it. Every later invoke appends its
        /// value in order, so the call must come before the Step or Set that fires the event.
        /// Repeated values are kept, which lets the wave fact see two kill texts.
        /// </summary>
        static List<string> Texts(UnityEngine.Events.UnityEvent<string> e)
        {
            var list = new List<string>();
            e.AddListener(list.Add);
            return list;
        }

        /// <summary>
        /// Creates a new GameObject named after the component type and adds that component. Unlike
        /// Add, it sets no fields.
        /// </summary>
        static T Make<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

        // A level whose one element is a decoration 30 units in front of the camera, with an 8-point LOD box.
        static LevelInfo NewLevel(LevelType type)
        {
            var level = Asset<LevelInfo>();
            // The facts look up hub records and keys by "L1", for example
            // GetLevelInfoSaveData("L1") and the "L1_room3" room key.
            level.levelName = "L1";
            level.levelNameKey = "L1_NAME";
            level.levelType = type;
            // A single fog entry running from 10 to 40. The InitLevel and cutscene facts expect
            // these as the render fog start and end.
            level.fogInfo = new FogDataInfo { fogParameters = new[] { new FogDataInfo.FogParameters { MinDist = 10, MaxDist = 40 } } };
            level.boundaryInfo = new BoundaryInfo();
            level.distSettingsToOverride = new List<LevelController.DistSettings>();
            // No map objects. The inventory fact relies on this when a stored map tab falls back
            // to datapads.
            level.mapObjects = new List<MapObjectInfo>();
            var prefab = new GameObject("Rock");
            prefab.AddComponent<MeshRenderer>();
            // The second element is a red-card collectable. InitLevel counts it, which makes
            // levelCardsAmount 1.
            var card = new GameObject("Card").AddComponent<Collectable>();
            card._CollectionType = Collectable.CollectionType.RedCard;
            // The eight corners are every sign combination of ±1, a cube of side 2 around the
            // element's origin.
            var box = new LODObjectDataInfo
            {
                boundPoint1 = new Vector3(-1, -1, -1), boundPoint2 = new Vector3(1, -1, -1), boundPoint3 = new Vector3(-1, 1, -1), boundPoint4 = new Vector3(1, 1, -1),
                boundPoint5 = new Vector3(-1, -1, 1), boundPoint6 = new Vector3(1, -1, 1), boundPoint7 = new Vector3(-1, 1, 1), boundPoint8 = new Vector3(1, 1, 1)
            };
            // The rock sits at z 30. The facts expect it hidden under the level's own distances
            // and shown under a 50-unit decoration override. The card sits at z 5.
            level.elements = new List<LevelObjectInfo>
            {
                new LevelObjectInfo { Tag = "Rock", Prefab = prefab, Postion = new Vector3(0, 0, 30), Scale = Vector3.one, ObjectType = GameLevelObjectType.Decoration, lODObjectDataInfo = box },
                new LevelObjectInfo { Tag = "Card", Prefab = card.gameObject, Postion = new Vector3(0, 0, 5), Scale = Vector3.one, ObjectType = GameLevelObjectType.None, lODObjectDataInfo = box }
            };
            return level;
        }

        LevelController NewLevelController(LevelInfoVariable current, TierTypeVariable tier = null)
        {
            // Tagged MainCamera, so Camera.main returns it. It is also passed to the controller as
            // CutsceneCamera.
            var camera = Make<Camera>();
            camera.gameObject.tag = "MainCamera";
            var dynamicLod = Asset<BoolVariable>();
            // Dynamic LOD is switched on, so the distance culling that the facts check is active.
            dynamicLod.Value = true;
            // Each pair names a serialized LevelController field and its value. The tier variable
            // defaults to a fresh one when the caller has no need to read it. Plain new objects
            // fill the skybox, sun, moon, overlay and parent references.
            return Add<LevelController>(("tmpLevel", current), ("HubDataVariable", hub), ("tierTypeVariable", tier ?? Asset<TierTypeVariable>()),
                ("isDynamicLODEnabled", dynamicLod), ("distSettings", new List<LevelController.DistSettings>()), ("lodParent", new GameObject("LOD")),
                ("SkyboxRenderer", Make<MeshRenderer>()), ("SkyboxDepthRenderer", Make<MeshRenderer>()), ("Moon", new GameObject()), ("Sun", new GameObject()),
                ("BoundaryManager", Make<BoundaryManager>()), ("OverLayColor", Make<Image>()), ("CombinedMeshes", new GameObject()),
                ("CutsceneCamera", camera), ("mapParent", new GameObject().transform), ("mapPrefabParent", new GameObject().transform));
        }

        // ---- a level built from its LevelInfo and culled by distance

        [Fact]
        public void InitLevel_BuildsTheConfiguredLevel_SetsItsTierAndFog_AndHidesFarDecoration()
        {
            var current = Asset<LevelInfoVariable>();
            var tier = Asset<TierTypeVariable>();
            var cards = Asset<IntVariable>();
            var controller = NewLevelController(current, tier);
            // levelCardsAmount is set after Add through SetField, so the fact can read the card
            // count back from its own variable.
            EngineLoop.SetField(controller, "levelCardsAmount", cards);
            // A static element (no LOD cube) ahead of the decoration leaves the culling running.
            var level = NewLevel(LevelType.Expedition);
            var wall = new GameObject("Wall");
            wall.AddComponent<MeshRenderer>();
            level.elements.Insert(0, new LevelObjectInfo { Tag = "Wall", Prefab = wall, Scale = Vector3.one, IsStatic = true });
            // Registered under "LevelConfig_3" so that InitLevel(3) finds it. The number passed
            // below and this suffix have to match.
            Resources.Register("LevelConfig_3", level);

            controller.InitLevel(3);
            // One step lets the culling run before the rock's renderer is read.
            EngineLoop.Step();

            // No tier was set before InitLevel, yet Tier1 is expected. The card count of 1 comes
            // from the red-card element.
            Assert.Equal(TierType.Tier1, tier.Value);
            Assert.Equal(1, cards.Value);
            Assert.Equal(10f, RenderSettings.fogStartDistance);
            Assert.Equal(40f, RenderSettings.fogEndDistance);
            // The spawned rock is looked up by the name Rock under the controller's transform.
            var rock = controller.transform.Find("Rock").GetComponent<MeshRenderer>();
            Assert.False(rock.enabled);
        }

        // ---- a LOD area overrides the draw distances of one object type

        [Fact]
        public void LodArea_WidensDecorationDistance_AndLeavingRestoresTheLevelsSettings()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            var controller = NewLevelController(current);
            // Called with no argument, it builds the level that current.Value already holds.
            controller.InitLevel();
            // The area overrides only Decoration, with drawDistX 50 and drawDistY 10. The rock at
            // 30 units falls inside 50.
            var area = Add<LOD_ChangeArea>(("currentLevel", current),
                ("distSettings", new List<LevelController.DistSettings> { new LevelController.DistSettings { type = GameLevelObjectType.Decoration, drawDistX = 50, drawDistY = 10 } }));
            // Wired by hand so that ChangeOn and ChangeOff reach the controller's override
            // handler.
            area.onDistSettingsLODOverrride.AddListener(controller.OnDistSettingOverride);
            EngineLoop.Step();
            var rock = controller.transform.Find("Rock").GetComponent<MeshRenderer>();

            area.ChangeOn();
            // A tenth of a second of running lets the controller re-cull before the renderer is
            // checked.
            EngineLoop.Run(0.1f);
            Assert.True(rock.enabled);

            // Leaving the area restores the level's own distances, so the rock is expected to be
            // hidden again.
            area.ChangeOff();
            EngineLoop.Run(0.1f);
            Assert.False(rock.enabled);
        }

        // ---- finishing a level records it in the hub

        [Fact]
        public void LevelEnd_RecordsTheRun_AddsPointsAndKnownItems()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            // Items picked up in the level, held as raw ints. The fact expects LevelEnd to leave
            // exactly one Flashlight in unlockedItems and to empty this collection.
            var items = Asset<IntCollection>();
            items.Add(600);
            items.Add(9999);
            var end = Add<LevelObjectEnd>(("currentLevel", current), ("hubData", hub), ("_KillCounter", Int(5)), ("_LevelTimer", Int(120)),
                ("_TotalPoints", Int(300)), ("_LevelInventoryItemCollection", items));

            end.LevelEnd();

            var record = hub.Value.GetLevelInfoSaveData("L1");
            // On a first finish the record copies the run's kills, time and points, and
            // finishCounter becomes 1.
            Assert.Equal((5, 120, 300, 1), (record.killCounter, record.levelTimer, record.totalPoints, record.finishCounter));
            Assert.Equal(300, hub.Value.collectedPoints);
            Assert.Equal(new[] { ItemID.Flashlight }, hub.Value.unlockedItems);
            Assert.Empty(items.List);
            // Finishing also registers the level itself as a Room key under its levelName.
            Assert.True(HUBController.HasKey("L1", HUBController.HUBPrefType.Room));
        }

        [Fact]
        public void LevelEnd_KeepsBestResults_AndGivesTheTierRewardOnlyWhenEveryChallengeIsDone()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Expedition);
            var reward = Asset<ItemInfo>();
            reward.ItemID = ItemID.Flashlight;
            // The reward is two Flashlights for Tier2, which matches the tier.Value set below.
            current.Value.challengeLevelInfo = new ChallengeLevelInfo { rewards = new List<ChallengeLevelInfo.ChallengeRewardInfo>
                { new ChallengeLevelInfo.ChallengeRewardInfo { item = reward, amount = 2, tierType1 = TierType.Tier2 } } };
            var tier = Asset<TierTypeVariable>();
            tier.Value = TierType.Tier2;
            var challenges = Asset<ExpeditionChallengeCollection>();
            var hunt = Hunting(2);
            // The hunting challenge needs 2 kills and has 1, so it is still open when the first
            // LevelEnd runs.
            challenges.Add(new ExpeditionChallengeInfoHolder { _Info = hunt, _Progress = 1 });
            // An earlier record with 9 kills, a time of 100 and 50 points.
            hub.Value.finishedLevelInfos.Add(new GameData.HubSaveData.FinishedLevelInfo { key = "L1", killCounter = 9, levelTimer = 100, totalPoints = 50 });
            var end = Add<LevelObjectEnd>(("currentLevel", current), ("hubData", hub), ("_KillCounter", Int(5)), ("_LevelTimer", Int(120)),
                ("_TotalPoints", Int(300)), ("_ChallengeCollections", challenges), ("_TierTypeVariable", tier));

            end.LevelEnd();
            Assert.Empty(hub.Value.unlockedItems);
            var record = hub.Value.GetLevelInfoSaveData("L1");
            // The best value is kept field by field: kills max(9, 5) = 9, time min(100, 120) =
            // 100, points max(50, 300) = 300. No reward is given yet because the challenge is
            // unfinished.
            Assert.Equal((9, 100, 300), (record.killCounter, record.levelTimer, record.totalPoints));

            // Completing the challenge makes the second LevelEnd grant the reward amount of 2.
            challenges[0]._Progress = 2;
            end.LevelEnd();
            Assert.Equal(new[] { ItemID.Flashlight, ItemID.Flashlight }, hub.Value.unlockedItems);
            // record was fetched before the second LevelEnd, so reading finishCounter 2 from it
            // expects the same record object to be updated in place.
            Assert.Equal(2, record.finishCounter);
        }

        static IntVariable Int(int value)
        {
            // A new IntVariable holding the given value. The facts pass these as counters in
            // component fields.
            var v = Asset<IntVariable>();
            v.Value = value;
            return v;
        }

        static ExpeditionChallengeInfo_Hunting Hunting(int amount)
        {
            // A Velociraptor hunting challenge of the given amount, using the KILL_DINO key. Tier
            // and unlock level stay at their defaults unless the caller sets them.
            var hunt = Asset<ExpeditionChallengeInfo_Hunting>();
            hunt._ChallengeType = ExpeditionChallengeType.Hunting;
            hunt._DinoTag = EnemyInfo.DinoTag.Velociraptor;
            hunt._Amount = amount;
            hunt._LocKey = "KILL_DINO";
            return hunt;
        }

        // ---- hub progression store

        [Fact]
        public void Hub_CountsBestiaryKills_AndGivesDnaProgressInPercent()
        {
            HUBController.AddKey("Velociraptor", HUBController.HUBPrefType.Bestiary);
            HUBController.AddKey("Velociraptor", HUBController.HUBPrefType.Bestiary);
            // A key that matches no DinoTag is ignored, so only the Velociraptor entry exists.
            HUBController.AddKey("NoSuchDino", HUBController.HUBPrefType.Bestiary);

            Assert.Equal(2, hub.Value.unlockedBestiary.Single(b => b.dinoTage == EnemyInfo.DinoTag.Velociraptor).killCounter);
            Assert.Single(hub.Value.unlockedBestiary);
            // DNA progress is given in percent: 2 kills out of 4 needed gives 50. Out of 1 needed
            // the fact expects 100, not 200, so the value is capped.
            Assert.Equal(50, HUBController.GetDinoDNAProgressValue(EnemyInfo.DinoTag.Velociraptor, 4));
            Assert.Equal(100, HUBController.GetDinoDNAProgressValue(EnemyInfo.DinoTag.Velociraptor, 1));
            Assert.True(HUBController.HasKey("Velociraptor", HUBController.HUBPrefType.Bestiary));
        }

        [Fact]
        public void Hub_SecondInstanceIsDestroyed_AndItemsCountPerCopy()
        {
            var second = Add<HUBController>(("HubDataVariable", Asset<HUBDataVariable>()));
            // After a step the second controller is expected to be destroyed. Unity's overloaded
            // == reports a destroyed object as null.
            EngineLoop.Step();
            Assert.True(second == null);

            HUBController.AddItem(ItemID.Flashlight);
            HUBController.AddItem(ItemID.Flashlight);
            HUBController.RemoveItem(ItemID.Flashlight);
            // Items are counted per copy: two added and one removed leave 1.
            Assert.Equal(1, HUBController.GetItemInInventoryAmount(ItemID.Flashlight));
            Assert.False(HUBController.HasItemActive(ItemID.None));
        }

        // ---- challenge text and random pick

        [Fact]
        public void HuntingChallenge_DescribesItselfWithTheTranslatedDino_AndClampsProgress()
        {
            // Terms are added for "en" and the language is then made current, so GetDesc can
            // translate both the key and the dino name.
            I2.Loc.LocalizationManager.AddTerm("en", "KILL_DINO", "Kill {0} {1}");
            I2.Loc.LocalizationManager.AddTerm("en", "Dinosaurs/Velociraptor", "Raptor");
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";

            // "Kill {0} {1}" filled with 5 and Raptor and upper-cased, then "|" and the progress.
            // A progress of 7 is clamped to the amount 5, giving 5/5.
            Assert.Equal("KILL 5 RAPTOR|5/5", Hunting(5).GetDesc(7));
            // IsEquals compares challenge type and tag. The same type with tag 0 is expected not
            // to match.
            Assert.True(Hunting(5).IsEquals(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Hunting, Tag = (int)EnemyInfo.DinoTag.Velociraptor }));
            Assert.False(Hunting(5).IsEquals(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Hunting, Tag = 0 }));
        }

        [Fact]
        public void RandomizedChallenges_FollowTierCapAndCrisisRequirement()
        {
            var level = NewLevel(LevelType.Expedition);
            var tier1 = Hunting(1); tier1._TierType = TierType.Tier1;
            var tier2 = Hunting(2); tier2._TierType = TierType.Tier2;
            var any = Hunting(3);
            var locked = Hunting(4); locked._UnlockPlayerLevel = 5;
            // Hardcoded challenges are listed with tier2 first. The randomized pool holds one open
            // challenge and one that needs player level 5.
            level.challengeLevelInfo = new ChallengeLevelInfo
            {
                hardcodedChallenges = new List<ExpeditionChallengeInfo> { tier2, tier1 },
                randomizedChallenges = new List<ExpeditionChallengeInfo> { any, locked }
            };

            // For Tier1 the expected pick is the Tier1 hardcoded challenge followed by the open
            // randomized one. The Tier2 challenge and the level-locked one are left out for a
            // fresh hub.
            var picked = level.GetRandomizedChallenges(hub, TierType.Tier1).Select(c => c._Info).ToList();
            Assert.Equal(new ExpeditionChallengeInfo[] { tier1, any }, picked);

            // Three drawn from four hardcoded challenges fill the expedition's three slots.
            level.challengeLevelInfo = new ChallengeLevelInfo { randomizedHardcodedAmount = 3, hardcodedChallenges = new List<ExpeditionChallengeInfo> { Hunting(1), Hunting(2), Hunting(3), Hunting(4) } };
            // Three distinct infos out of three picks means the draw takes no challenge twice.
            Assert.Equal(3, level.GetRandomizedChallenges(hub, TierType.Default).Select(c => c._Info).Distinct().Count());

            // A crisis requirement of 1 while the hub's crisisLevel is still 0 yields no
            // challenges at all.
            level.challengesCrisisRequirement = 1;
            Assert.Empty(level.GetRandomizedChallenges(hub, TierType.Tier1));
        }

        // ---- challenge progress and the expedition countdown

        [Fact]
        public void UpdateChallenge_AddsKillsButKeepsTheBestCombo()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Expedition);
            var challenges = Asset<ExpeditionChallengeCollection>();
            var hunt = new ExpeditionChallengeInfoHolder { _Info = Hunting(5), _Progress = 2 };
            var comboInfo = Asset<ExpeditionChallengeInfo_ComboScore>();
            comboInfo._ChallengeType = ExpeditionChallengeType.Combo;
            var combo = new ExpeditionChallengeInfoHolder { _Info = comboInfo, _Progress = 7 };
            challenges.Add(hunt);
            challenges.Add(combo);
            var updated = Asset<GameEvent>();
            int raised = 0;
            updated.AddListener(() => raised++);
            // onChallengesUIUpdate is counted so the fact can check that each update raises it.
            var stats = Add<LevelStatsController>(("CurrentLevel", current), ("challengeCollections", challenges), ("onChallengesUIUpdate", updated));

            // Hunting progress adds the kill amount: 2 + 1 = 3.
            stats.UpdateChallenge(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Hunting, Amount = 1, Tag = (int)EnemyInfo.DinoTag.Velociraptor });
            // The combo update uses the tag the combo info reports for itself. A score of 5 is
            // below the best of 7, so progress stays at 7.
            stats.UpdateChallenge(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Combo, Amount = 5, Tag = comboInfo.GetExpeditionChallengeData().Tag });

            Assert.Equal(3, hunt._Progress);
            Assert.Equal(7, combo._Progress);
            // Raised once per UpdateChallenge call, including the combo call that left progress
            // unchanged.
            Assert.Equal(2, raised);
        }

        [Fact]
        public void ExpeditionCountdown_KillsThePlayerWhenTimeRunsOut()
        {
            var expedition = Asset<BoolVariable>();
            expedition.Value = true;
            var tier = Asset<TierTypeVariable>();
            tier.Value = TierType.Tier3;
            // The player is a Health with 100 maximum health, reached through the target variable.
            var player = Add<Health>(("_MaximumHealth", 100f));
            player.SetHealth(100);
            var target = Asset<GameObjectVariable>();
            target.Value = player.gameObject;
            var timer = Asset<IntVariable>();
            var timesUp = Asset<GameEvent>();
            bool dead = false;
            timesUp.AddListener(() => dead = true);
            var stats = Add<LevelStatsController>(("isExpeditionLevel", expedition), ("_TierTypeVariable", tier), ("expeditionTimer", timer),
                ("_playerTarget", target), ("onDeathByTimesUp", timesUp));
            // Starts the expedition countdown. The limit comes from the Tier3 value in tier.
            stats.LevelStarted();

            EngineLoop.Run(10f);
            // After 10 seconds the fact expects the timer to read the Tier3 limit minus 11.
            Assert.Equal(AlgorithmsHolder.GetExpeditionTimeLimit(TierType.Tier3) - 11, timer.Value);
            // Running for the whole limit again uses up the time. onDeathByTimesUp is expected to
            // fire and the player to die.
            EngineLoop.Run(AlgorithmsHolder.GetExpeditionTimeLimit(TierType.Tier3));
            Assert.True(dead);
            Assert.True(player.IsDead);
        }

        // ---- level ammo balanced against what the player carries

        [Fact]
        public void AmmoBalance_RemovesPickupsTheCarriedAmmoCovers_AndKeepsTheFirstShopAmount()
        {
            var (controller, pickups, _) = AmmoLevel(false);
            // An extra enabled save entry with 5 in total, beyond the one AmmoLevel adds for the
            // level's weapon.
            hub.Value.collectedWeapons.Add(new WeaponSaveData { IsEnabled = true, TotalAmmount = 5 }); // a weapon the level's list lacks

            // Balancing is expected to remove all four ammo pickups and keep the weapon pickup,
            // lowering its ammo from 10 to 5.
            controller.Set();
            // Two amounts for the same item: the first, 3, is kept and the second call leaves it
            // unchanged.
            controller.AddItemAmount(ItemID.Flashlight, 3);
            controller.AddItemAmount(ItemID.Flashlight, 5);

            Assert.Equal(1, pickups.Count);
            Assert.Equal(Collectable.CollectionType.Weapon, pickups[0]._CollectionType);
            Assert.Equal(5, pickups[0]._AmmoInWeapon);
            Assert.Equal(3, controller.GetItemAmount(ItemID.Flashlight));
            // An item that was never added reads as 0.
            Assert.Equal(0, controller.GetItemAmount(ItemID.None));
        }

        [Fact]
        public void AmmoBalance_InIntruderMode_LeavesPickups_ButStillTakesConsumables()
        {
            // In intruder mode all five pickups are expected to stay.
            var (controller, pickups, _) = AmmoLevel(true);
            // The consumable list still removes the Flashlight from the hub's unlocked items.
            hub.Value.unlockedItems.Add(ItemID.Flashlight);

            controller.Set();

            Assert.Equal(5, pickups.Count);
            Assert.Empty(hub.Value.unlockedItems);
        }

        (LevelAmmoController, CollectableCollection, Weapon) AmmoLevel(bool intruder)
        {
            var ammo = Asset<Ammo>();
            // The ammo is named, and the weapon below uses this ammo asset.
            ammo.name = "Small Bullets";
            var weapon = Asset<Weapon>();
            weapon.AmmoProperty = ammo;
            var weapons = Asset<WeaponCollection>();
            // The only weapon in the collection the controller balances against.
            weapons.WeaponDetailsList.Add(new WeaponCollection.WeaponDetails { WeaponScriptableObject = weapon });
            // Carried state for that weapon: 10 rounds loaded and 30 in total.
            hub.Value.collectedWeapons.Add(new WeaponSaveData { IsEnabled = true, TotalAmmount = 30, WeaponAmmoCount = 10 });
            var pickups = Asset<CollectableCollection>();
            // Four ammo pickups of 12 rounds each, then one weapon pickup holding 10, so the
            // collection starts with five.
            for (int i = 0; i < 4; i++)
                pickups.Add(Add<Collectable>(("_CollectionType", Collectable.CollectionType.Ammo), ("_Ammo", ammo), ("addToAmmoTotal", 12)), true);
            pickups.Add(Add<Collectable>(("_CollectionType", Collectable.CollectionType.Weapon), ("_Weapon", weapon), ("_AmmoInWeapon", 10)));
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            var mode = Asset<BoolVariable>();
            mode.Value = intruder;
            var controller = Add<LevelAmmoController>(("collectableCollection", pickups), ("_intruderMode", mode), ("_currentLevelInfo", current),
                ("_hubDataVariable", hub), ("_weaponCollection", weapons), ("_consumableItemsToRemove", new List<ItemID> { ItemID.Flashlight }));
            return (controller, pickups, weapon);
        }

        // ---- kill points and combos

        [Fact]
        public void DinoPoints_SameKillsWithinFiveSecondsBuildACombo_ThenItResets()
        {
            var enemies = Asset<EnemyDatabase>();
            enemies.DifficultyLevelVariable = Asset<DifficultyLevelVariable>();
            enemies.DifficultyLevelVariable.Value = DifficultyLevel.Standard;
            // One stats entry for Velociraptor: 100 points per kill, a combo step of 10 and a
            // maximum combo of 5.
            enemies.enemies.Add(new EnemyInfo { _DinoTag = EnemyInfo.DinoTag.Velociraptor,
                dinoStats = new List<EnemyInfo.DinoStats> { new EnemyInfo.DinoStats { points = 100, comboValue = 10, maxCombo = 5 } } });
            var kills = Asset<DinoPointEvent>();
            var shown = Asset<IntGameEvent>();
            var hidden = Asset<GameEvent>();
            var values = new List<int>();
            shown.AddListener(values.Add);
            var total = Asset<IntVariable>();
            var points = Add<PointsController>(("_enemyDatabase", enemies), ("TotalPoints", total), ("hubDataVariable", hub), ("OnPointsShow", shown), ("OnComboHide", hidden));
            // The listener forwards raised kills to AddDinoPoint through a response event set
            // after Add.
            var listener = Add<DinoPointEventListener>(("_event", kills));
            var response = new DinoPointUnityEvent();
            response.AddListener(points.AddDinoPoint);
            EngineLoop.SetField(listener, "_response", response);
            // One step before the first raise, so the listener is ready when kills fire.
            EngineLoop.Step();
            var raptor = new DinoPoint { _DinoTag = EnemyInfo.DinoTag.Velociraptor };

            kills.Raise(raptor);
            // The second kill comes 2 seconds after the first, within the 5-second window, so it
            // is worth 100 + 10 = 110.
            EngineLoop.Run(2f);
            kills.Raise(raptor);
            // A 6-second gap is longer than the window, so the combo resets and the third kill is
            // worth 100 again.
            EngineLoop.Run(6f);
            kills.Raise(raptor);

            Assert.Equal(new[] { 100, 110, 100 }, values);
            // The total is the sum of the shown values: 100 + 110 + 100 = 310.
            Assert.Equal(310, total.Value);
        }

        // ---- floor map and room discovery

        [Fact]
        public void EnteringARoom_RecordsIt_AndTheFloorMapShowsOnlyDiscoveredRooms()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            var room = Asset<IntVariable>();
            // This room trigger has id 3, the first of the two rooms listed below.
            var map = Add<MapObject>(("id", 3), ("currentRoomIndex", room), ("CurrentLevel", current));
            var rooms = new List<MapRoomInfo>();
            foreach (int id in new[] { 3, 4 })
            {
                var pivot = new GameObject("Room" + id);
                // Two vertices at (-1,-1,0) and (1,1,0) give each room mesh bounds of 2 by 2.
                pivot.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, 1, 0) } };
                var anim = new GameObject("Anim" + id);
                // The room's animated renderer uses a material made from the "Map" shader. Its
                // colour is expected to differ from black once the room is shown.
                anim.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Map"));
                rooms.Add(new MapRoomInfo { RoomID = id, Pivot = pivot, PivotAnim = anim });
            }
            var camera = Make<Camera>();
            EngineLoop.SetField(camera, "m_Orthographic", true);
            // The map camera starts orthographic with size 1, so a size between 5 and 12 later
            // shows that the floor controller resized it.
            camera.orthographicSize = 1;
            var cameraVariable = Asset<GameObjectVariable>();
            cameraVariable.Value = camera.gameObject;
            var floor = Add<FloorController>(("_LevelInfos", new List<MapLevelInfo> { new MapLevelInfo { levelID = 1, _roomInfos = rooms } }),
                ("_MapHintsInfo", new List<MapHintsInfo>()), ("currentRoomIndex", room), ("mapCameraVariable", cameraVariable), ("CurrentLevel", current),
                ("boxEdge1", Make<MeshRenderer>().gameObject), ("boxEdge2", Make<MeshRenderer>().gameObject), ("boxCenter", new GameObject()));

            // Standing in room 3 is expected to store 3 as the current room and record a Room key
            // of levelName plus "_room" plus id.
            map.SetStay();
            floor.Set();
            // One second of running lets the floor controller lay out the map and the camera
            // before anything is checked.
            EngineLoop.Run(1f);

            Assert.Equal(3, room.Value);
            Assert.True(HUBController.HasKey("L1_room3", HUBController.HUBPrefType.Room));
            Assert.Equal(new[] { 1 }, floor.GetUnlockedFloorsId());
            // Only the discovered room 3 is shown, and room 4 stays hidden.
            Assert.True(rooms[0].Pivot.activeSelf);
            Assert.False(rooms[1].Pivot.activeSelf);
            Assert.True(floor.isMapSet);
            Assert.InRange(camera.orthographicSize, 5f, 12f);
            Assert.NotEqual(Color.black, rooms[0].PivotAnim.GetComponent<MeshRenderer>().material.color);
        }

        // ---- on to the next level or the hub

        [Fact]
        public void LevelFinished_MovesToTheNextEpisodesLevel_AndPicksItsChallenges()
        {
            var (finished, current, episodes, challenges) = Finisher();
            var moved = Asset<BoolVariable>();
            // The move flag is set by field so the fact can read it afterwards.
            EngineLoop.SetField(finished, "_IsMoveToNextLevel", moved);
            // onLevelFinished is private, so reflection fetches it and a counter is subscribed to
            // it.
            int events = 0;
            ((UnityEngine.Events.UnityEvent)typeof(LevelFinishedController).GetField("onLevelFinished", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(finished)).AddListener(() => events++);

            finished.LevelFinished();

            // L1 is the only level of the first episode, so finishing it moves on to the single
            // level of the second episode.
            Assert.Same(episodes[1], current.Value);
            // L2 has one hardcoded challenge, and the fact expects it in the challenge collection.
            Assert.Single(challenges.List);
            // selectedEpisodeUI becomes 1, the episode of the new level.
            Assert.Equal(1, hub.Value.selectedEpisodeUI);
            Assert.Equal(1, events);
            Assert.True(moved.Value);
            // An unknown name returns false. "L1" returns true and makes the first level current
            // again.
            Assert.False(finished.ForceLevelLoad("unknown"));
            Assert.True(finished.ForceLevelLoad("L1"));
            Assert.Same(episodes[0], current.Value);
        }

        [Fact]
        public void LevelFinished_AfterTheLastLevel_EndsTheEarlyAccessGame_AndPlayHubGoesHome()
        {
            var (finished, current, episodes, _) = Finisher();
            // Starts from the last level of the last episode.
            current.Value = episodes[1];
            var hubLevel = Asset<LevelInfo>();
            EngineLoop.SetField(finished, "_HubLevel", hubLevel);

            finished.LevelFinished();
            // With no next level the current level stays as it was and the ENABLE_ENDLESS_MODE key
            // is written.
            Assert.Same(episodes[1], current.Value);
            Assert.True(FBPP.HasKey("ENABLE_ENDLESS_MODE"));

            // PlayHub makes the hub level current.
            finished.PlayHub();
            Assert.Same(hubLevel, current.Value);
        }

        [Fact]
        public void PlayLevelFromHub_CountsTheVisit_AndHandsTheCarriedWeaponsToTheNextLevel()
        {
            var (finished, current, episodes, _) = Finisher();
            var hubSelected = Asset<LevelInfoVariable>();
            // The level picked in the hub that PlayLevelFromHUB should start.
            hubSelected.Value = episodes[1];
            var ammo = Asset<Ammo>();
            ammo.name = "Shells";
            var shotgun = Asset<Weapon>();
            shotgun.AmmoProperty = ammo;
            var slots = Asset<WeaponSpaceManagerVariable>();
            var manager = Add<WeaponSpaceManager>(("_WeaponSpaceManagerVariable", slots));
            manager.Weapons.Add(shotgun);
            // The runtime handler for the shotgun at the same index: 2 rounds loaded, fire mode 1,
            // enabled.
            manager.WeaponRuntimeHandlers.Add(new TalnoDex.Utilities.WeaponSystems.WeaponRuntimeHandler { IsWeaponEnabled = true, WeaponAmmoCount = 2, WeaponFireMode = 1 });
            // The total ammo is stored under the ammo's name, "Shells".
            manager.AmmoManager.TotalAmmoCounts["Shells"] = 12;
            var saved = Asset<WeaponSaveDataCollection>();
            // One empty save entry that is expected to receive the shotgun's state.
            saved.Add(new WeaponSaveData());
            EngineLoop.SetField(finished, "_HUBSelectedLevel", hubSelected);
            EngineLoop.SetField(finished, "_weaponSystems", Add<WeaponSystems>(("_WeaponSpaceManagerVariable", slots), ("_WeaponSaveDataCollection", saved)));

            finished.PlayLevelFromHUB();

            Assert.Same(episodes[1], current.Value);
            // Starting a level from the hub counts one hub visit.
            Assert.Equal(1, hub.Value.hubVisitCounter);
            var weapon = saved.Single();
            // The save entry takes the loaded count and fire mode from the handler and the total
            // of 12 from the ammo manager.
            Assert.Equal((2, 12, 1, true), (weapon.WeaponAmmoCount, weapon.TotalAmmount, weapon.WeaponFireMode, weapon.IsEnabled));
        }

        (LevelFinishedController, LevelInfoVariable, List<LevelInfo>, ExpeditionChallengeCollection) Finisher()
        {
            var levels = new List<LevelInfo> { NewLevel(LevelType.Story), NewLevel(LevelType.Story) };
            // The asset names differ (L1 and L2), while NewLevel gave both levels the levelName
            // "L1".
            levels[0].name = "L1";
            levels[1].name = "L2";
            // Only the second level carries a challenge, which LevelFinished is expected to load.
            levels[1].challengeLevelInfo = new ChallengeLevelInfo { hardcodedChallenges = new List<ExpeditionChallengeInfo> { Hunting(1) } };
            var database = Asset<EpisodesDatabase>();
            // One episode per level, each holding just that level, so moving to the next level
            // also moves to the next episode.
            database.items = levels.Select(l =>
            {
                var episode = Asset<EpisodeInfo>();
                episode.levels = new List<EpisodeInfo.LevelInfoWrapper> { new EpisodeInfo.LevelInfoWrapper { level = l } };
                return episode;
            }).ToList();
            var current = Asset<LevelInfoVariable>();
            current.Value = levels[0];
            var challenges = Asset<ExpeditionChallengeCollection>();
            var finished = Add<LevelFinishedController>(("_CurrentLevel", current), ("_EpisodesDatabase", database), ("_hubDataVariable", hub),
                ("_challengeCollections", challenges));
            return (finished, current, levels, challenges);
        }

        // ---- results screen

        [Fact]
        public void ResultsScreen_ShowsKillsAndPaddedPoints_AndHidesNextLevelOnExpeditions()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Expedition);
            var next = new GameObject("Next");
            // This Add overload takes an explicit GameObject first. The expedition timer is 75
            // seconds.
            var popup = Add<LevelEndInfoPopupSetter>(new GameObject(), ("_KillCounter", Int(7)), ("_TotalPoints", Int(42)), ("_LevelInfo", current),
                ("_ExpeditionTimer", Int(75)), ("challengesPivot", new GameObject()), ("nextLevelButtonPivot", next), ("buttonLayoutGroup", Make<VerticalLayoutGroup>()));
            // The text events are private and read with Field. They are subscribed before the Step
            // that fills them.
            var kills = Texts((UnityEngine.Events.UnityEvent<string>)Field(popup, "onKillTextSet"));
            var points = Texts((UnityEngine.Events.UnityEvent<string>)Field(popup, "onPointsTextSet"));
            var timer = Texts((UnityEngine.Events.UnityEvent<string>)Field(popup, "onLevelTimerSet"));

            EngineLoop.Step();

            // Kills are shown as is, points as 42 padded to four digits with a plus sign, and 75
            // seconds as 01:15.
            Assert.Equal(new[] { "7" }, kills);
            Assert.Equal(new[] { "+0042" }, points);
            Assert.Equal(new[] { "01:15" }, timer);
            // On an expedition the next-level button is hidden, and the popup is expected to pause
            // audio.
            Assert.False(next.activeSelf);
            Assert.True(AudioListener.pause);
        }

        // A screen as the scene holds it: every serialized object and component field (a child, with its own
        // fields filled, two levels deep), asset and event field that the test does not set gets a fresh one.
        static T Ui<T>(params (string field, object value)[] fields) where T : Component => (T)Ui(typeof(T), 2, fields);

        /// <summary>
        /// Builds a component of the given type on a new GameObject, applies the given fields, then
        /// fills the remaining serialized GameObject and component fields with new children,
        /// recursing while depth is above 0.
        /// </summary>
        static Component Ui(System.Type type, int depth, params (string field, object value)[] fields)
        {
            // The object starts inactive. Unity defers Awake and OnEnable on inactive objects
            // until everything below is in place.
            var go = new GameObject(type.Name);
            go.SetActive(false);
            // Transform can't be added to a GameObject, so the existing one is used. A
            // RectTransform request adds one, replacing the plain Transform.
            var c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
            // Given fields are set first. The fill loop below then skips them because they are no
            // longer null.
            foreach (var (field, value) in fields) EngineLoop.SetField(c, field, value);
            // Walks from the type up to MonoBehaviour with DeclaredOnly, because reflection
            // doesn't return a base class's private fields on a derived type. It stops at
            // MonoBehaviour, so Unity's own fields are left alone.
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Skips fields already set and fields Unity wouldn't serialize, meaning
                    // non-public fields without SerializeField. Value-type fields box to non-null,
                    // so they are skipped too.
                    if (f.GetValue(c) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object child = null;
                    // A GameObject field always gets a new object, even at depth 0. Component
                    // fields get a child built one level shallower only while depth is above 0, so
                    // Ui<T> at depth 2 fills both children and grandchildren. Abstract types are
                    // skipped because AddComponent can't create them.
                    if (f.FieldType == typeof(GameObject)) child = new GameObject(f.Name);
                    else if (depth > 0 && typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) child = Ui(f.FieldType, depth - 1);
                    if (child == null) continue;
                    // The child is parented under the new object, so it belongs to the screen and
                    // GetComponentsInChildren finds it.
                    f.SetValue(c, child);
                    (child as GameObject ?? ((Component)child).gameObject).transform.SetParent(go.transform);
                }
            FillAssets(c);
            // Activation comes last, so the component's Awake and OnEnable see every field filled.
            // Children were activated in their own calls before being parented.
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// Reads a field by name from the most derived type upward, because DeclaredOnly looks at
        /// one class at a time. It returns null both when no class declares the name and when the
        /// field holds null.
        /// </summary>
        static object Field(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            return null;
        }

        // ---- wave results and bests

        [Fact]
        public void WaveResults_ShowTheWaveReached_AndRecordBestsOnce()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Wave);
            // "_levelIndo" is the field name as the popup declares it.
            var popup = Add<WaveInfoPopupSetter>(new GameObject(), ("_KillCounter", Int(12)), ("_TotalPoints", Int(42)), ("_CurrentWaveNumber", Int(4)),
                ("_LevelTimer", Int(30)), ("_levelIndo", current), ("hubData", hub));
            var kills = Texts((UnityEngine.Events.UnityEvent<string>)Field(popup, "onKillTextSet"));
            var wave = Texts((UnityEngine.Events.UnityEvent<string>)Field(popup, "onCurrentWaveNumberSet"));

            EngineLoop.Step();
            // The Step and this explicit Set both fill the popup, so each pushes the kill text
            // once.
            popup.Set();

            // Two "12" values, one per fill. The wave reached, 4, is shown as "5".
            Assert.Equal(new[] { "12", "12" }, kills);
            Assert.Equal("5", wave[0]);
            var record = hub.Value.GetLevelInfoSaveData("L1");
            // The record holds kills 12, wave 4 and points 42, with finishCounter 2 after the two
            // fills, while collected points stay at 42.
            Assert.Equal((12, 4, 42, 2), (record.killCounter, record.waveCounter, record.totalPoints, record.finishCounter));
            Assert.Equal(42, hub.Value.collectedPoints);
        }

        // ---- expedition tier choice

        [Fact]
        public void ExpeditionTiers_UnlockByCrisisLevel_AndPlayingATierPicksItsChallenges()
        {
            // Crisis level 3 is the starting point for which tier columns are open.
            hub.Value.crisisLevel = 3;
            var selected = Asset<LevelInfoVariable>();
            selected.Value = NewLevel(LevelType.Expedition);
            var tier1 = Hunting(1); tier1._TierType = TierType.Tier1;
            var tier2 = Hunting(2); tier2._TierType = TierType.Tier2;
            selected.Value.challengeLevelInfo = new ChallengeLevelInfo { hardcodedChallenges = new List<ExpeditionChallengeInfo> { tier1, tier2 } };
            var tier = Asset<TierTypeVariable>();
            var challenges = Asset<ExpeditionChallengeCollection>();
            // Three tier columns, each with a challenge selector, canvas group, crisis modifier,
            // locked marker and header.
            var selects = new SelectChallenge[3];
            var canvases = new CanvasGroup[3];
            int played = 0;
            var onPlay = new UnityEngine.Events.UnityEvent();
            onPlay.AddListener(() => played++);
            var fields = new List<(string, object)> { ("selectedLevelInfoVariable", selected), ("hubDataVariable", hub), ("_TierTypeVariable", tier), ("challengeCollections", challenges), ("onPlayButtonClick", onPlay) };
            for (int i = 0; i < 3; i++)
            {
                selects[i] = Add<SelectChallenge>();
                canvases[i] = Make<CanvasGroup>();
                var modifier = Add<ModdifierUI>(("_iconElements", new List<ModdifierUI_IconElement>()), ("questionMarks", new List<GameObject>()), ("levelText", Make<TMPro.TextMeshProUGUI>()));
                // Field names are built from the column number, for example tier1Challenges,
                // tier1Canvas and requiredCrisis1.
                fields.AddRange(new (string, object)[] { ($"tier{i + 1}Challenges", selects[i]), ($"tier{i + 1}Canvas", canvases[i]), ($"requiredCrisis{i + 1}", modifier),
                    ($"tier{i + 1}Locked", new GameObject()), ($"requireCrisisTier{i + 1}_Header", Make<TMPro.TextMeshProUGUI>()) });
            }
            var popup = Add<ExpeditionChallengesPopupSetter>(fields.ToArray());
            EngineLoop.Step();

            // At crisis 3 the first two tiers are expected fully visible and the third dimmed to
            // 0.25.
            Assert.Equal(new[] { 1f, 1f, 0.25f }, canvases.Select(c => c.alpha));
            hub.Value.crisisLevel = 2;
            // A second popup with the same fields drives the same canvas groups, now at crisis 2,
            // which leaves only tier 1 open.
            Add<ExpeditionChallengesPopupSetter>(fields.ToArray());
            EngineLoop.Step();
            Assert.Equal(new[] { 1f, 0.25f, 0.25f }, canvases.Select(c => c.alpha));

            // Choosing tier 1 sets Tier1, loads only the Tier1 challenge into the collection and
            // counts one play.
            selects[0].Click();
            Assert.Equal(TierType.Tier1, tier.Value);
            Assert.Equal(new ExpeditionChallengeInfo[] { tier1 }, challenges.List.Cast<ExpeditionChallengeInfoHolder>().Select(c => c._Info));
            Assert.Equal(1, played);
        }

        // ---- character stat upgrade

        [Fact]
        public void StatUpgrade_SpendsTheLevelCost_AndRaisesTheStat_UntilPointsRunShort()
        {
            hub.Value.collectedPoints = 1500;
            var difficulty = Asset<DifficultyLevelVariable>();
            difficulty.Value = DifficultyLevel.Standard;
            // Only the hub and difficulty are given. Ui creates every child text, button and info
            // row the popup reads.
            var popup = Ui<HUBUpgradeCharacterPopupSetter>(("hubDataVariable", hub), ("difficultyLevelVariable", difficulty));
            EngineLoop.Step();
            var vitality = (SelectItem)Field(popup, "vitalityButton");
            var noPoints = (GameObject)Field(popup, "noPointsInfo");
            // vitalityInfo is a child component, so its valueText is reached through two Field
            // calls.
            var row = (Text)Field(Field(popup, "vitalityInfo"), "valueText");
            // At vitality level 0 the row shows 100HP.
            Assert.Equal("100HP", row.text);

            vitality.Click();
            // Selecting vitality previews the next level's 110HP without spending anything.
            Assert.Equal("110HP", row.text);
            popup.Upgrade();

            // One upgrade here costs 1000: 1500 − 1000 = 500, and vitality goes from 0 to 1.
            Assert.Equal(500, hub.Value.collectedPoints);
            Assert.Equal(1, hub.Value.vitalityLevel);
            // These texts and the stats page fact (level 3 shows "13" and "4") both fit vitality
            // level + 10 and level + 1.
            Assert.Equal("11", ((TMPro.TextMeshProUGUI)Field(popup, "vitalityLevelText")).text);
            Assert.Equal("2", ((Text)Field(popup, "levelText")).text);
            // 500 is padded to four digits.
            Assert.Equal("0500", ((Text)Field(popup, "pointsText")).text);
            // 500 is less than the next cost, so the no-points notice is shown while the row
            // previews 120HP.
            Assert.True(noPoints.activeSelf);
            Assert.Equal("120HP", row.text);

            popup.Upgrade();
            // An upgrade without enough points changes neither points nor level.
            Assert.Equal((500, 1), (hub.Value.collectedPoints, hub.Value.vitalityLevel));

            // Spending every last point shows a total of zero.
            hub.Value.collectedPoints = (int)Field(popup, "cachedCost");
            // With points set exactly to the private cachedCost, the upgrade spends all of them.
            popup.Upgrade();
            Assert.Equal("0000", ((Text)Field(popup, "pointsText")).text);
        }

        // ---- crisis monitor

        [Fact]
        public void CrisisMonitor_ShowsRequirementProgress_AndUpgradeSpendsThem()
        {
            // The hub starts with three Scrap and 150 points.
            hub.Value.unlockedItems.AddRange(new[] { ItemID.Scrap, ItemID.Scrap, ItemID.Scrap });
            hub.Value.collectedPoints = 150;
            var difficulty = Asset<DifficultyLevelVariable>();
            difficulty.Value = DifficultyLevel.Standard;
            var requirements = Asset<CrisisLevelRequirementsDatabase>();
            // Crisis level 1 needs 2 Scrap, a score of 100 and 0 Velociraptor kills.
            requirements.data = new List<CrisisLevelRequirements> { new CrisisLevelRequirements { level = 1, isAvailable = true, requirements = new List<CrisisSingleRequirement> {
                new CrisisSingleRequirement { requirementType = CrisisSingleRequirement.RequirementType.Item, itemID = ItemID.Scrap, value = 2 },
                new CrisisSingleRequirement { requirementType = CrisisSingleRequirement.RequirementType.Score, value = 100 },
                new CrisisSingleRequirement { requirementType = CrisisSingleRequirement.RequirementType.KillEnemy, dinoTag = EnemyInfo.DinoTag.Velociraptor, value = 0 } } } };
            // The row prefab and content are built with Ui. The content at depth 0 only gets its
            // GameObject fields.
            var row = Ui<CrisisRequirementUI>();
            var content = (RectTransform)Ui(typeof(RectTransform), 0);
            var popup = Ui<HUBCrisisMonitorPopupSetter>(("_hubDataVariable", hub), ("_difficultyLevelVariable", difficulty),
                ("_crisisLevelRequirementsDatabase", requirements), ("requirementUI_prefab", row), ("contentRectTransform", content));
            EngineLoop.Step();

            var progress = content.GetComponentsInChildren<CrisisRequirementUI>().Select(r => ((TMPro.TextMeshProUGUI)Field(r, "_ProgressCompletedTextMesh")).text);
            // Each row shows current over required, capped at the required value: 3 Scrap show
            // (2/2) and 150 points show (100/100).
            Assert.Equal(new[] { "(2/2)", "(100/100)", "(0/0)" }, progress);
            // All requirements are met, so the increase button is shown.
            Assert.True(((GameObject)Field(popup, "increaseButton")).activeSelf);

            popup.Upgrade();

            Assert.Equal(1, hub.Value.crisisLevel);
            // The upgrade spends the requirements: 150 − 100 = 50 points and 3 − 2 = 1 Scrap, and
            // crisis rises from 0 to 1.
            Assert.Equal(50, hub.Value.collectedPoints);
            Assert.Equal(new[] { ItemID.Scrap }, hub.Value.unlockedItems);
            // The database has no level above 1, so the fully-upgraded label is expected.
            Assert.True(((GameObject)Field(popup, "fullyUpgradeLabelElement")).activeSelf);
        }

        // ---- character stats page

        [Fact]
        public void StatsPage_ShowsLevelsPointsAndCrisis()
        {
            hub.Value.vitalityLevel = 3;
            hub.Value.collectedPoints = 42;
            hub.Value.crisisLevel = 2;
            var page = Ui<InventoryCharacterStatsPopupSetter>(("hubDataVariable", hub));
            EngineLoop.Step();

            // Vitality 3 shows "13", 42 points show "0042", and the player level shows "4".
            Assert.Equal("13", ((TMPro.TextMeshProUGUI)Field(page, "vitalityLevelText")).text);
            Assert.Equal("0042", ((Text)Field(page, "pointsText")).text);
            Assert.Equal("4", ((Text)Field(page, "levelText")).text);
            Assert.Equal("2", ((Text)Field(page, "crisisText")).text);
            // The HP text matches AlgorithmsHolder's vitality value for level 3 with "HP"
            // appended.
            Assert.Equal(AlgorithmsHolder.GetPlayerVitalityValue(3) + "HP", ((Text)Field(Field(page, "vitalityInfo"), "valueText")).text);
        }

        // ---- challenge list

        [Fact]
        public void ChallengeList_ShowsEachChallengeWithProgress_AndMarksItDoneOnRefresh()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            // An empty rewards list, so the reward row comes from the challenge's own points.
            current.Value.challengeLevelInfo = new ChallengeLevelInfo { rewards = new List<ChallengeLevelInfo.ChallengeRewardInfo>() };
            var challenges = Asset<ExpeditionChallengeCollection>();
            var hunt = new ExpeditionChallengeInfoHolder { _Info = Hunting(5), _Progress = 2 };
            // The reward points sit on the challenge info, and the reward row shows them as "30".
            hunt._Info._RewardPoints = 30;
            challenges.Add(hunt);
            var content = (RectTransform)Ui(typeof(RectTransform), 0);
            var list = Ui<ExpeditionUI>(("selectedLevelInfoVariable", current), ("challengeCollections", challenges), ("contentRectTransform", content));

            list.Set();
            var row = content.GetComponentInChildren<ExpeditionChallengeUI>();
            var progress = (TMPro.TextMeshProUGUI)Field(row, "_ProgressTextMesh");
            // The row shows the challenge's key KILL_DINO and progress over amount, 2/5.
            Assert.Equal("KILL_DINO", ((TMPro.TextMeshProUGUI)Field(row, "_TextMesh")).text);
            Assert.Equal("2/5", progress.text);
            Assert.Equal("30", ((Text)Field(content.GetComponentInChildren<ExpecitionChallenge_RewardUI>(), "_PointsText")).text);

            // Progress reaching the amount of 5 followed by Refresh marks the row completed and
            // clears its progress text.
            hunt._Progress = 5;
            list.Refresh();
            Assert.True(row._IsCompleted);
            Assert.Equal("", progress.text);
        }

        // ---- pause inventory tabs

        [Fact]
        public void InventoryTabs_OpenOnTheInventoryFirst_AndTheStatsTabShowsOnlyStats()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            var index = Asset<IntVariable>();
            // -1 means no tab has been stored yet.
            index.Value = -1;
            var fields = new (string, object)[] { ("CurrentLevel", current), ("selectedLevelInfoVariable", current), ("_hubDataVariable", hub),
                ("selectedInventoryMenuIndex", index), ("allRectList", new List<InventoryPopupSetter.InvScreen>()), ("allCanvasGroupList", new List<InventoryPopupSetter.InvCanvScreen>()) };
            var inventory = Ui<InventoryPopupSetter>(fields);
            EngineLoop.Step();
            var screens = new[] { "weaponScreen", "datapadsScreen", "mapScreen", "statsScreen", "inventoryScreen" }.Select(n => (GameObject)Field(inventory, n)).ToArray();

            // The first open goes to the Inventory tab and stores 5 as the index.
            Assert.Equal((InventoryPopupSetter.InventoryScreenMode.Inventory, 5), (inventory.currentScreen, index.Value));
            // The screens array follows the order weapon, datapads, map, stats, inventory, so only
            // the last is active.
            Assert.Equal(new[] { false, false, false, false, true }, screens.Select(s => s.activeSelf));
            // The level has no challenge info, so the no-challenge placeholder is shown.
            Assert.True(((GameObject)Field(inventory, "noChallengeData")).activeSelf);

            ((SelectItem)Field(inventory, "statsButton")).Click();
            // The stats button switches the mode to Stats, stores 4, and leaves only the stats
            // screen active.
            Assert.Equal((InventoryPopupSetter.InventoryScreenMode.Stats, 4), (inventory.currentScreen, index.Value));
            Assert.Equal(new[] { false, false, false, true, false }, screens.Select(s => s.activeSelf));

            // The map tab, stored on a level that had a map, opens the datapads on one without.
            index.Value = (int)InventoryPopupSetter.InventoryScreenMode.Map;
            // The stored map tab on a level whose map object list is empty reopens on Datapads and
            // stores 1.
            var reopened = Ui<InventoryPopupSetter>(fields);
            EngineLoop.Step();
            Assert.Equal((InventoryPopupSetter.InventoryScreenMode.Datapads, 1), (reopened.currentScreen, index.Value));
        }

        // ---- keycards page

        [Theory]
        [InlineData(new[] { 3 }, true, false)]
        [InlineData(new int[0], false, true)]
        public void KeycardsPage_ShowsTheCardsHeld_OrTheNotAvailableText(int[] items, bool red, bool notAvailable)
        {
            // The first case holds one item and expects the red icon without the notice. The empty
            // case expects the not-available notice. The blue icon is never expected.
            var collection = Asset<IntCollection>();
            foreach (var item in items) collection.Add(item);
            var page = Ui<InventoryCardsPopupSetter>(("itemCollection", collection));
            EngineLoop.Step();

            Assert.Equal(red, ((GameObject)Field(page, "redCardIcon")).activeSelf);
            Assert.False(((GameObject)Field(page, "blueCardIcon")).activeSelf);
            Assert.Equal(notAvailable, ((GameObject)Field(page, "notAvailableText")).activeSelf);
        }

        // ---- gear grid

        [Fact]
        public void GearGrid_CountsHubAndLevelItemsLessUsedOnes_FillsTwentySlots_AndSelectsTheFirst()
        {
            var flashlight = Asset<ItemInfo>();
            flashlight.ItemID = ItemID.Flashlight;
            flashlight.ItemNameKey = "FLASHLIGHT";
            // Scrap is hidden from the inventory, so it gets no tile.
            var hidden = Asset<ItemInfo>();
            hidden.ItemID = ItemID.Scrap;
            hidden.isVisibleInInventory = false;
            var items = Asset<UpgradeItemDatabase>();
            items.items.AddRange(new[] { flashlight, hidden });
            hub.Value.unlockedItems.AddRange(new[] { ItemID.Flashlight, ItemID.Flashlight, ItemID.Scrap });
            var collected = Asset<IntCollection>();
            // Hub count 2 plus 1 collected in the level, minus 1 used, gives a Flashlight amount
            // of 2.
            collected.Add((int)ItemID.Flashlight);
            var used = Asset<IntCollection>();
            used.Add((int)ItemID.Flashlight);
            var content = (RectTransform)Ui(typeof(RectTransform), 0);
            var page = Ui<InventoryEquipmentPopupSetter>(("hubDataVariable", hub), ("upgradeItemDatabase", items), ("_LevelInventoryItemCollection", collected),
                ("_levelInventoryItemUsed", used), ("contentRectTransform", content), ("equipementItemPrefab", Ui<GearItemUI>().gameObject));
            EngineLoop.Step();

            var tiles = content.GetComponentsInChildren<GearItemUI>();
            // A single tile, the Flashlight, showing "2".
            Assert.Equal("2", ((Text)Field(tiles.Single(), "amountText")).text);
            // The content still holds 20 children with only one item to show.
            Assert.Equal(20, content.childCount);
            // The first tile is selected, and the header shows its name key.
            Assert.Equal("FLASHLIGHT", ((Text)Field(page, "itemNameHeader")).text);
        }

        // ---- level statistics page

        [Fact]
        public void StatisticsPage_CountsFoundDatapadsAndCards_AndIsNotAvailableInTheHub()
        {
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            var datapads = Asset<StringCollection>();
            // The level has datapads "a" and "b", and only "a" has a PDA key, which gives 1/2.
            datapads.Add("a");
            datapads.Add("b");
            HUBController.AddKey("a", HUBController.HUBPrefType.PDA);
            var items = Asset<IntCollection>();
            // Two card types and one ammo entry count as 2 cards out of the level's 4, shown as
            // 2/4.
            foreach (var item in new[] { Collectable.CollectionType.RedCard, Collectable.CollectionType.YellowCard, Collectable.CollectionType.Ammo })
                items.Add((int)item);
            var page = Ui<InventoryStatisticPopupSetter>(("_LevelInfo", current), ("_CurrentLevelDatapadIds", datapads), ("_ItemCollection", items), ("_LevelCardsAmount", Int(4)));
            var pads = Texts((UnityEngine.Events.UnityEvent<string>)Field(page, "onDatapadsCounterrSet"));
            var cards = Texts((UnityEngine.Events.UnityEvent<string>)Field(page, "onCardsCounterrSet"));

            EngineLoop.Step();
            Assert.Equal("1/2", pads.Last());
            Assert.Equal("2/4", cards.Last());

            // Turning the same level into a HUB level and stepping again swaps the statistics for
            // the not-available object.
            current.Value.levelType = LevelType.HUB;
            EngineLoop.Step();
            Assert.True(((GameObject)Field(page, "notAvailableGameObject")).activeSelf);
            Assert.False(((GameObject)Field(page, "statisticGameObject")).activeSelf);
        }

        // ---- inventory 3D previews

        [Fact]
        public void GearPreview_ShowsOnlyTheSelectedArmoursPivots_WithItsMaterial()
        {
            var armour = Asset<ItemInfo>();
            armour.ItemID = ItemID.Exoskeleton;
            armour._ItemType = ItemType.Armor;
            var items = Asset<UpgradeItemDatabase>();
            items.items.Add(armour);
            // Exoskeleton is the selected armour. Its gear entry has a material and a pivot, while
            // the DivingSuit entry has only a pivot.
            hub.Value.selectedArmorID = ItemID.Exoskeleton;
            var material = new Material(Shader.Find("Exo"));
            var gear = new List<CharacterGearChanger.CharacterGear>
            {
                new CharacterGearChanger.CharacterGear { _ItemID = ItemID.Exoskeleton, _ItemType = ItemType.Armor, mainMaterial = material, pivots = new[] { new GameObject("Exo") } },
                new CharacterGearChanger.CharacterGear { _ItemID = ItemID.DivingSuit, _ItemType = ItemType.Armor, pivots = new[] { new GameObject("Suit") } }
            };
            var body = Make<MeshRenderer>();
            Add<CharacterGearChanger>(("hubDataVariable", hub), ("upgradeItemDatabase", items), ("mainRenderer", body), ("gearObject", gear));
            EngineLoop.Step();

            Assert.True(gear[0].pivots[0].activeSelf);
            Assert.False(gear[1].pivots[0].activeSelf);
            // Only the selected armour's pivot is shown, and the body renderer takes its material,
            // checked through the shader name.
            Assert.Equal("Exo", body.sharedMaterial.shader.name);
        }

        [Fact]
        public void WeaponPreview_ReplacesThePivotsModelWithTheSelectedWeapon()
        {
            // A camera tagged WeaponCam is created before the spawner is added.
            new GameObject("WeaponCam") { tag = "WeaponCam" }.AddComponent<Camera>();
            var weapons = Asset<WeaponCollection>();
            foreach (var name in new[] { "Pistol", "Shotgun" })
            {
                var weapon = Asset<Weapon>();
                weapon.InventoryWeaponPrefab = new GameObject(name);
                weapons.WeaponDetailsList.Add(new WeaponCollection.WeaponDetails { WeaponScriptableObject = weapon });
            }
            var pivot = Asset<GameObjectVariable>();
            pivot.Value = new GameObject("Pivot");
            new GameObject("Old").transform.SetParent(pivot.Value.transform);
            // Index 1 picks the second weapon, the shotgun.
            var spawner = Add<WeaponInvSpawner>(("weaponCollection", weapons), ("pivot", pivot), ("selectedUIWeaponIndex", Int(1)));
            EngineLoop.Step();

            spawner.SpawnPrefab();

            // The pivot's old child is gone, and the single child keeps the prefab's name
            // "Shotgun".
            Assert.Equal(1, pivot.Value.transform.childCount);
            Assert.Equal("Shotgun", pivot.Value.transform.GetChild(0).name);
        }

        // ---- hub episode map and level select

        [Fact]
        public void EpisodeMap_UnlocksTheFirstUnfinishedLevel_AndPlayPicksItsChallenges()
        {
            var levels = new[] { NewLevel(LevelType.Story), NewLevel(LevelType.Story) };
            // The second level is named L2. Only the first level has a challenge.
            levels[1].levelName = "L2";
            levels[0].challengeLevelInfo = new ChallengeLevelInfo { hardcodedChallenges = new List<ExpeditionChallengeInfo> { Hunting(1) } };
            var episode = Asset<EpisodeInfo>();
            // The episode reports 2 total episodes and has no extra entries.
            episode.totalEpisodes = 2;
            episode.other = new List<EpisodeInfo.LevelInfoExtraWrapper>();
            episode.levels = levels.Select(l => new EpisodeInfo.LevelInfoWrapper { level = l }).ToList();
            var database = Asset<EpisodesDatabase>();
            database.items = new List<EpisodeInfo> { episode };
            // Builds a SelectItem prefab with the given name and a RectTransform.
            SelectItem Item(string name)
            {
                var item = Ui<SelectItem>();
                item.name = name;
                item.gameObject.AddComponent<RectTransform>();
                return item;
            }
            var line = Ui<LineBetweenObjects>();
            line.gameObject.AddComponent<RectTransform>();
            line.gameObject.AddComponent<Image>();
            var content = (RectTransform)Ui(typeof(RectTransform), 0);
            var selected = Asset<LevelInfoVariable>();
            var moved = Asset<BoolVariable>();
            var tier = Asset<TierTypeVariable>();
            // The tier starts at Tier2, so its reset to Default on play can be seen.
            tier.Value = TierType.Tier2;
            var challenges = Asset<ExpeditionChallengeCollection>();
            var map = Ui<HUBMapLevelSelectPopupSetter>(("hubDataVariable", hub), ("episodesDatabase", database), ("contentRectTransform", content),
                ("itemNormalUnlockedPrefab", Item("Unlocked").gameObject), ("itemLockedPrefab", Item("Locked").gameObject), ("mapLinePrefab", line.gameObject),
                ("selectedLevelInfoVariable", selected), ("_IsMoveToNextLevel", moved), ("_TierTypeVariable", tier), ("challengeCollections", challenges),
                ("requiredCrisis", Ui<ModdifierUI>(("_iconElements", new List<ModdifierUI_IconElement>()), ("questionMarks", new List<GameObject>()))));
            int played = 0;
            ((UnityEngine.Events.UnityEvent)Field(map, "onPlayButtonClick")).AddListener(() => played++);
            EngineLoop.Step();

            // Nothing is finished, so the first level's node uses the unlocked prefab and the
            // second the locked one, both instantiated as "(Clone)".
            Assert.Equal(new[] { "Unlocked(Clone)", "Locked(Clone)" }, content.GetComponentsInChildren<SelectItem>().Select(i => i.name));
            // The first unfinished level is preselected and the play button is shown.
            Assert.Same(levels[0], selected.Value);
            Assert.True(((GameObject)Field(map, "playButton")).activeSelf);

            // Play sets the move flag, resets the tier to Default, loads the level's one challenge
            // and counts one play.
            map.ClickPlayButton();

            Assert.True(moved.Value);
            Assert.Equal(TierType.Default, tier.Value);
            Assert.Single(challenges.List);
            Assert.Equal(1, played);
        }

        // ---- level-end cutscene

        [Fact]
        public void EndCutscene_SwitchesToTheCutsceneCamera_AndStartsTheLevelsCutscene()
        {
            var oldCamera = Make<Camera>();
            // The old camera starts as Camera.main. The fact expects it to lose the tag.
            oldCamera.tag = "MainCamera";
            var current = Asset<LevelInfoVariable>();
            current.Value = NewLevel(LevelType.Story);
            var timeline = Asset<UnityEngine.Playables.PlayableAsset>();
            var prefab = new GameObject("Cutscene");
            prefab.AddComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = timeline;
            // The cutscene prefab is stored inactive with a director holding the timeline. An
            // active clone of it is expected after Play.
            prefab.SetActive(false);
            current.Value.endLevelCutscenePrefab = prefab;
            var cutsceneCamera = Make<Camera>();
            var cutscene = Ui<StartLevelEndCutscene>(("cutsceneCam", cutsceneCamera), ("currentLevel", current));
            int played = 0;
            ((UnityEngine.Events.UnityEvent)Field(cutscene, "onCutscenePlay")).AddListener(() => played++);

            cutscene.Play();

            // The cutscene camera becomes Camera.main and the old one becomes Untagged.
            Assert.Same(cutsceneCamera, Camera.main);
            Assert.Equal("Untagged", oldCamera.tag);
            Assert.Contains(Object.FindObjectsOfType<UnityEngine.Playables.PlayableDirector>(), d => d.name == "Cutscene(Clone)" && d.gameObject.activeSelf);
            Assert.True(StartLevelEndCutscene.isPlaying);
            Assert.Equal(1, played);
            // The fog end of 40 is the level's own fog setting.
            Assert.Equal(40f, RenderSettings.fogEndDistance);
        }

        // ---- VHS tape collection

        [Fact]
        public void TapeCollection_CountsFoundTapesAndTheIntro_AndPlaysTheSelectedOne()
        {
            I2.Loc.LocalizationManager.AddTerm("en", "TAPES_COUNTER", "Tapes {0}/{1}");
            I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
            var tapes = Asset<VHSCollectionDatabase>();
            // Three tapes, including the intro one.
            foreach (var type in new[] { VHS_Type.LastMan, VHS_Type.LostWorld, VHS_Type.Loreta_intro_complex })
            {
                var tape = Asset<VHS_Info>();
                tape._VhsType = type;
                tapes.vhs.Add(tape);
            }
            // Only LastMan has been found.
            hub.Value.foundVHS.Add(VHS_Type.LastMan);
            var content = (RectTransform)Ui(typeof(RectTransform), 0);
            var selected = Asset<ScriptableObjectArchitecture.VHS_InfoVariable>();
            var fields = new (string, object)[] { ("_vhsCollectionDatabase", tapes), ("_hubDataVariable", hub), ("contentRectTransform", content),
                ("selectedVHSInfoVariable", selected), ("coverPrefab", Ui<VHSCoverUI>().gameObject), ("empty_coverPrefab", Ui<VHSCoverUI>().gameObject),
                ("workInProgress_coverPrefab", Ui<VHSCoverUI>().gameObject) };
            var collection = Ui<HUBVHSCollectionPopupSetter>(fields);
            int played = 0;
            ((UnityEngine.Events.UnityEvent)Field(collection, "OnPlayVHS")).AddListener(() => played++);
            EngineLoop.Step();

            // "Tapes {0}/{1}" upper-cased with 2 of 16: the found tape plus the intro.
            Assert.Equal("TAPES 2/16", ((Text)Field(collection, "tapesHeaderText")).text);
            var covers = content.GetComponentsInChildren<VHSCoverUI>();
            // Sixteen covers are laid out although the database holds three tapes, and the second
            // cover carries no tape info.
            Assert.Equal(16, covers.Length);
            Assert.Null(covers[1].GetInfo());

            // Clicking the first cover selects its tape. PlayVHS writes it to the selected
            // variable and raises OnPlayVHS once.
            covers[0].Click();
            collection.PlayVHS();

            Assert.Same(tapes.vhs[0], selected.Value);
            Assert.Equal(1, played);

            // Reopened with that tape highlighted, play keeps it without a click.
            var reopened = Ui<HUBVHSCollectionPopupSetter>(fields);
            EngineLoop.Step();
            reopened.PlayVHS();
            Assert.Same(tapes.vhs[0], selected.Value);
        }
    }
}
