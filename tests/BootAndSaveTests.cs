/*
 * Checks start-up settings, slot saving, loading at scene start, save upgrades, hub carry-over,
 * level object restore, pause timing and scene singletons. Each test gets a fresh scene from
 * SceneBuilder, with the Steam client language set to English and the settings store started.
 * Components are wired to ScriptableObject assets through Add's field-name/value pairs, and
 * EngineLoop.Step drives their Unity lifecycle. Saves travel as JSON strings in a StringVariable
 * or in FBPP slot keys. Tests build and read that JSON with SaveSettings, so it carries the same
 * "$type" metadata the saver writes.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.SceneBuilder;

namespace Game.Tests
{
    public class BootAndSaveTests
    {
        /// <summary>
        /// TypeNameHandling.All writes "$type" on every object. That lets lists of BaseSaveData
        /// come back as LevelObjectSaveData. The saver's output contains "$type" (asserted below),
        /// so test-built saves must use these settings too or the loader would read plain base
        /// records.
        /// </summary>
        static readonly JsonSerializerSettings SaveSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// xUnit makes a new instance for every Fact, so this runs before each test and no scene or
        /// settings state carries over between tests.
        /// </summary>
        public BootAndSaveTests()
        {
            NewScene();
            // Baseline Steam client language for the language fallback.
            // Language_FollowsSteamClientUntilSaved overrides it within its own test.
            Steamworks.SteamApps.ClientLanguage = "english";
            StartSettingsStore();
        }

        // ---- settings loaded and applied at start

        [Fact]
        public void Settings_AreLoadedAndAppliedAtStart()
        {
            // The language is stored before the controller exists, so the test expects start-up to
            // apply the stored "pl" over the Steam client's "english".
            PlayerPrefsController.SetLanguage("pl");
            var fov = Asset<IntVariable>();
            var resolutionScale = Asset<IntVariable>();
            var sensitivity = Asset<IntVariable>();
            var music = Asset<IntVariable>();
            var hud = Asset<BoolVariable>();
            var levelStats = Asset<BoolVariable>();
            // Each tuple names a private field of the new component and the asset to put in it; a
            // renamed field in PlayerPrefsController must be renamed here too.
            Add<PlayerPrefsController>(("fovValue", fov), ("resolutionScaleLevel", resolutionScale), ("xAxisSensitivityLevel", sensitivity),
                ("musicVolumeLevel", music), ("isHUDEnabled", hud), ("isLevelStatsEnabled", levelStats));

            // One step runs the controller's start-up. Only the language was stored, so the other
            // asserted values are what start-up produces with no stored keys.
            EngineLoop.Step();

            Assert.Equal(65, fov.Value);
            Assert.Equal(17, resolutionScale.Value);
            Assert.Equal(15, sensitivity.Value);
            Assert.Equal(10, music.Value);
            Assert.True(hud.Value);
            Assert.False(levelStats.Value);
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
            Assert.Equal("pl", LocalizationManager.CurrentLanguageCode);
        }

        [Fact]
        public void StoredBool_CountsAsTrueOnlyWhenOne_AndDefaultOnlyWhenMissing()
        {
            // A stored 2 reads as false even though the default is true: only 1 counts as true,
            // and the default applies only when the key is missing.
            PlayerPrefsController.SetIntValue("flag", 2);
            Assert.False(PlayerPrefsController.GetBoolValue("flag", true));
            Assert.True(PlayerPrefsController.GetBoolValue("missing", true));
            // A stored 0 is returned as 0, not replaced by the default 9.
            PlayerPrefsController.SetIntValue("zero", 0);
            Assert.Equal(0, PlayerPrefsController.GetIntValue("zero", 9));
        }

        [Fact]
        public void Language_FollowsSteamClientUntilSaved()
        {
            // With no stored language the code maps the Steam client name, e.g. "schinese" to
            // "zh-CN", and an unknown name like "klingon" to "en".
            Steamworks.SteamApps.ClientLanguage = "schinese";
            Assert.Equal("zh-CN", PlayerPrefsController.GetLanguage());
            Steamworks.SteamApps.ClientLanguage = "klingon";
            Assert.Equal("en", PlayerPrefsController.GetLanguage());
            // Once a language is stored, GetLanguage returns it and ignores the Steam client.
            PlayerPrefsController.SetLanguage("de");
            Assert.Equal("de", PlayerPrefsController.GetLanguage());
        }

        // ---- save the game to a slot

        static (Saver saver, StringVariable data, IntGameEvent request, SaveLoadObjectCollection objects, GameEvent saved) MakeSaver(bool savingEnabled = true)
        {
            // Builds a Saver on fresh assets. Its current level is a LevelInfo named "MELTDOWN",
            // so every save it writes should carry that level name.
            var data = Asset<StringVariable>();
            var request = Asset<IntGameEvent>();
            var objects = Asset<SaveLoadObjectCollection>();
            var saved = Asset<GameEvent>();
            var level = Asset<LevelInfoVariable>();
            level.Value = Asset<LevelInfo>();
            level.Value.levelName = "MELTDOWN";
            // savingEnabled comes straight from the argument, so MakeSaver(savingEnabled: false)
            // yields a saver that should ignore requests.
            var saver = Add<Saver>(("savingEnabled", savingEnabled), ("playerSaveData", data), ("m_OnSaveRequest", request),
                ("m_SaveLoadObjectCollection", objects), ("m_CurrentLevel", level), ("m_OnGameSaved", saved));
            return (saver, data, request, objects, saved);
        }

        /// <summary>
        /// The SaveIDComponent on the same GameObject supplies the id that the level object's save
        /// record reports (7 in, record.saveID 7 out).
        /// </summary>
        static LevelObject MakeLevelObject(int saveID)
        {
            var go = new GameObject("Door");
            Add<SaveIDComponent>(go, ("saveID", saveID));
            return Add<LevelObject>(go);
        }

        [Fact]
        public void SaveRequest_WritesTheSlotWithTypesAndLevelObjects()
        {
            var (_, data, request, objects, saved) = MakeSaver();
            var door = MakeLevelObject(7);
            // The door goes into the collection the saver snapshots, then a step runs its start-up
            // before its state is changed.
            objects.Add(door, true);
            EngineLoop.Step();
            door.SetFullfiledState(true);
            int savedCount = 0;
            saved.AddListener(() => savedCount++);

            // The event's int selects the slot: 2 writes FBPP key "SaveFile2". The same JSON also
            // lands in playerSaveData, and the saved event fires once.
            request.Raise(2);

            string json = FBPP.GetString("SaveFile2", "");
            Assert.Contains("\"$type\"", json);
            Assert.Equal(data.Value, json);
            Assert.Equal(1, savedCount);
            var game = JsonConvert.DeserializeObject<GameData>(json, SaveSettings);
            // Version 5 is the version VersionManager treats as current; its no-op upgrade below
            // uses 5.
            Assert.Equal(5, game.saveVersion);
            Assert.Equal("MELTDOWN", game.levelSaveData.levelName);
            // The collection held one door, so exactly one record is expected, typed by its
            // "$type" as LevelObjectSaveData with the fulfilled state set above.
            var record = Assert.IsType<LevelObjectSaveData>(Assert.Single(game.levelSaveData.levelObjects));
            Assert.Equal(7, record.saveID);
            Assert.True(record.isFullfiled);
        }

        [Fact]
        public void SaveRequest_IsIgnoredWhileSavingDisabled()
        {
            // With saving disabled, a request writes no slot key and leaves playerSaveData empty.
            var (_, data, request, _, _) = MakeSaver(savingEnabled: false);
            request.Raise(1);
            Assert.False(FBPP.HasKey("SaveFile1"));
            Assert.True(string.IsNullOrEmpty(data.Value));
        }

        [Fact]
        public void SaveToString_KeepsTheLastSaveWhenTheSnapshotFails()
        {
            var (saver, data, _, _, saved) = MakeSaver();
            int savedCount = 0;
            saved.AddListener(() => savedCount++);
            data.Value = "previous";
            // A level variable with no LevelInfo in it makes building the snapshot fail.
            // SaveToString must then return the earlier "previous" string and not raise the saved
            // event.
            EngineLoop.SetField(saver, "m_CurrentLevel", Asset<LevelInfoVariable>());

            Assert.Equal("previous", saver.SaveToString());
            Assert.Equal(0, savedCount);
        }

        [Fact]
        public void SaveDestroyed_StopsAnsweringRequests()
        {
            var (saver, _, request, _, _) = MakeSaver();
            // Destroy takes effect on the next step. After that, a raised request must reach no
            // saver, so slot 3 stays unwritten.
            Object.Destroy(saver.gameObject);
            EngineLoop.Step();
            request.Raise(3);
            Assert.False(FBPP.HasKey("SaveFile3"));
        }

        // ---- load a save at scene start

        static (Loader loader, StringVariable data, GameDataEvent loaded, HUBDataVariable hub, IntCollection items, FloatVariable stamina) MakeLoader(string save, params (string, object)[] more)
        {
            // Builds a Loader whose playerSaveData holds the given save string. The extra (field,
            // value) pairs in more are appended after the standard wiring, e.g. the corrupted and
            // old-save events.
            var data = Asset<StringVariable>();
            data.Value = save;
            var loaded = Asset<GameDataEvent>();
            var hub = Asset<HUBDataVariable>();
            var items = Asset<IntCollection>();
            var stamina = Asset<FloatVariable>();
            var loader = Add<Loader>(new[] { ("playerSaveData", (object)data), ("m_OnGameLoaded", loaded), ("m_HubSaveDataVariable", hub),
                ("_ItemCollection", items), ("m_Stamina", stamina) }.Concat(more).ToArray());
            return (loader, data, loaded, hub, items, stamina);
        }

        [Fact]
        public void NoSave_StartsFreshWithEnduranceStatsAndFlashlight()
        {
            // An empty save string means no save. The hub's enduranceLevel 3 should set stamina to
            // the endurance value for level 3 and unlock the flashlight.
            var (_, _, loaded, hub, _, stamina) = MakeLoader("");
            hub.Value = new GameData.HubSaveData { enduranceLevel = 3 };
            // The list is seeded with a non-null entry, so a null Last() proves the loaded event
            // fired with null rather than not firing.
            var raised = new List<GameData> { new GameData() };
            loaded.AddListener(d => raised.Add(d));

            EngineLoop.Step();

            Assert.Equal(AlgorithmsHolder.GetPlayerEnduranceValue(3), (int)stamina.Value);
            Assert.Contains(ItemID.Flashlight, hub.Value.unlockedItems);
            Assert.Null(raised.Last());
        }

        [Fact]
        public void Save_RestoresItemsAndRaisesTheLoadedData()
        {
            // Saved at version 5 so it loads without an upgrade. Items 4 and 900 and stamina 42
            // are the values checked after loading.
            var save = new GameData { saveVersion = 5, hubSaveData = new GameData.HubSaveData(), levelSaveData = new GameData.LevelSaveData { levelName = "FACILITY", itemCollected = new List<int> { 4, 900 }, stamina = 42,
                levelObjects = new List<BaseSaveData> { new LevelObjectSaveData { saveID = 7, isFullfiled = true } } } };
            var (_, _, loaded, hub, items, stamina) = MakeLoader(JsonConvert.SerializeObject(save, SaveSettings));
            GameData raised = null;
            loaded.AddListener(d => raised = d);

            EngineLoop.Step();

            // Collected items come back in their saved order, and the hub variable gets the same
            // hubSaveData instance the loaded event carried.
            Assert.Equal(new[] { 4, 900 }, items.List.Cast<int>());
            Assert.Equal(42f, stamina.Value);
            Assert.Equal("FACILITY", raised.levelSaveData.levelName);
            Assert.True(Assert.IsType<LevelObjectSaveData>(Assert.Single(raised.levelSaveData.levelObjects)).isFullfiled);
            Assert.Same(raised.hubSaveData, hub.Value);
        }

        [Fact]
        public void CorruptSave_IsReportedByItsVersion()
        {
            // Two passes with the same broken record. At the current version 5 the failure counts
            // as a corrupted save; at version 4 it counts as an old save that is not supported.
            foreach (var (version, expectCorrupted) in new[] { (5, true), (4, false) })
            {
                // Each pass starts its own scene so the first pass's loader and listener cannot
                // answer the second.
                NewScene();
                // The record is a plain BaseSaveData with saveID 3, matching the door below, so
                // the door finds its id but not the record type it expects.
                var save = new GameData { saveVersion = version, levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { new BaseSaveData { saveID = 3 } } } };
                bool corrupted = false, oldNotSupported = false;
                var onCorrupted = new UnityEngine.Events.UnityEvent();
                onCorrupted.AddListener(() => corrupted = true);
                var onOld = new UnityEngine.Events.UnityEvent();
                onOld.AddListener(() => oldNotSupported = true);
                var (_, _, loaded, _, _, _) = MakeLoader(JsonConvert.SerializeObject(save, SaveSettings), ("onSaveCorrupted", onCorrupted), ("onOldSaveNotSupported", onOld));
                // The scene's listener hands the loaded data to the level object, whose record cast fails.
                var door = MakeLevelObject(3);
                var response = new GameDataUnityEvent();
                response.AddListener(door.LoadFromString);
                // Forwards every raised GameData from the loaded event to the response, which
                // calls the door's LoadFromString.
                Add<GameDataEventListener>(("_event", loaded), ("_response", response));

                EngineLoop.Step();

                Assert.Equal(expectCorrupted, corrupted);
                Assert.Equal(!expectCorrupted, oldNotSupported);
            }
        }

        // ---- upgrade an old save

        [Fact]
        public void VersionManager_UpgradesAVersion3SaveThroughVersions4And5()
        {
            // Adding the component makes it the scene's active instance, which is why Instance and
            // manager are used interchangeably below.
            var manager = Add<VersionManager>();
            var old = new GameData
            {
                saveVersion = 3,
                hubSaveData = new GameData.HubSaveData(),
                levelSaveData = new GameData.LevelSaveData { weaponCollection = Enumerable.Range(0, 7).Select(i => new WeaponSaveData { WeaponAmmoCount = i + 1 }).ToList() }
            };

            // UpgradeSave takes the JSON and the version it was saved at; modified reports whether
            // any upgrade step changed it.
            string save = VersionManager.Instance.UpgradeSave(JsonConvert.SerializeObject(old, SaveSettings), old.saveVersion, out bool modified);

            var upgraded = JsonConvert.DeserializeObject<GameData>(save, SaveSettings);
            Assert.True(modified);
            // Going from 3 through 4 to 5, the flashlight becomes the only unlocked item. A new
            // weapon entry with ammo 0 is inserted at index 6, so the old seventh entry (ammo 7)
            // moves to index 7 and the list grows from 7 to 8.
            Assert.Equal(new[] { ItemID.Flashlight }, upgraded.hubSaveData.unlockedItems);
            Assert.Equal(8, upgraded.levelSaveData.weaponCollection.Count);
            Assert.Equal(0, upgraded.levelSaveData.weaponCollection[6].WeaponAmmoCount);
            Assert.Equal(7, upgraded.levelSaveData.weaponCollection[7].WeaponAmmoCount);

            // A save already at version 5 comes back as the identical string with modified false.
            string current = JsonConvert.SerializeObject(upgraded, SaveSettings);
            Assert.Equal(current, manager.UpgradeSave(current, 5, out bool modifiedAgain));
            Assert.False(modifiedAgain);
        }

        [Fact]
        public void UpgradeUseCase3_ConvertsAFlatSaveAndCreditsFinishedLevels()
        {
            // A flat save with level fields at the top level, numbers stored as strings ("2",
            // "55"), and lists in Json.NET "$values" wrappers.
            string flat = new JObject
            {
                ["appVersion"] = "0.9",
                ["levelName"] = "MELTDOWN",
                ["difficultyLevel"] = "2",
                ["playerHealth"] = "55",
                ["hubSaveData"] = new JObject(),
                ["levelObjects"] = new JObject { ["$type"] = "List", ["$values"] = new JArray(new JObject { ["$type"] = typeof(LevelObjectSaveData).AssemblyQualifiedName, ["saveID"] = 9, ["isFullfiled"] = true }) },
                ["itemCollected"] = new JObject { ["$values"] = new JArray(3) },
                ["weaponCollection"] = new JObject { ["$values"] = new JArray(new JObject { ["WeaponFireMode"] = 2 }) },
                ["playerPositon"] = new JObject { ["x"] = 1, ["y"] = 2, ["z"] = 3 },
            }.ToString();

            // Upgrade returns JSON that must deserialize as a nested version-5 GameData under
            // SaveSettings.
            var game = JsonConvert.DeserializeObject<GameData>(new GameObject().AddComponent<UpgradeUseCase_3>().Upgrade(flat), SaveSettings);

            Assert.Equal(5, game.saveVersion);
            Assert.Equal(55, game.levelSaveData.playerHealth);
            Assert.Equal(new Vector3(1, 2, 3), game.levelSaveData.playerPositon);
            Assert.True(Assert.IsType<LevelObjectSaveData>(Assert.Single(game.levelSaveData.levelObjects)).isFullfiled);
            Assert.Equal(new[] { 3 }, game.levelSaveData.itemCollected);
            // The flat fire mode value 2 is expected to come out as WeaponFireMode.single.
            Assert.Equal((int)WeaponFireMode.single, Assert.Single(game.levelSaveData.weaponCollection).WeaponFireMode);
            // A flat save in MELTDOWN is credited with one finished level keyed "INTO THE ABYSS".
            // Its points are 3000 times the Hard multiplier, with difficultyLevel "2" read as
            // Hard.
            Assert.Equal("INTO THE ABYSS", Assert.Single(game.hubSaveData.finishedLevelInfos).key);
            Assert.Equal((int)(3000 * AlgorithmsHolder.GePointsMultiplier(DifficultyLevel.Hard)), game.hubSaveData.collectedPoints);
        }

        [Fact]
        public void UpgradeUseCase3_RejectsALevelObjectThatIsNotSaveData()
        {
            // The only level object's "$type" names GameData, which is not a save-data record, so
            // Upgrade must throw VersionManagerException.
            string flat = new JObject
            {
                ["hubSaveData"] = new JObject(),
                ["levelObjects"] = new JObject { ["$values"] = new JArray(new JObject { ["$type"] = typeof(GameData).AssemblyQualifiedName }) },
            }.ToString();
            Assert.Throws<VersionManagerException>(() => new GameObject().AddComponent<UpgradeUseCase_3>().Upgrade(flat));
        }

        // ---- keep hub progress for the next level

        [Fact]
        public void NextLevel_KeepsHubProgressAndDropsLevelState()
        {
            var data = Asset<StringVariable>();
            var hub = Asset<HUBDataVariable>();
            hub.Value = new GameData.HubSaveData { collectedPoints = 700 };
            data.Value = JsonConvert.SerializeObject(new GameData { saveVersion = 5, levelSaveData = new GameData.LevelSaveData { levelName = "FACILITY" }, hubSaveData = new GameData.HubSaveData() }, SaveSettings);
            // The setter rewrites playerSaveData for the next level, using the hub variable as the
            // source of hub progress.
            var setter = Add<PlayerSaveDataNextLevelSetter>(("playerSaveData", data), ("hubDataVariable", hub));

            // Reset drops the level state, replaces the saved empty hub with the variable's hub
            // (700 points) and keeps version 5.
            setter.Reset();

            var game = JsonConvert.DeserializeObject<GameData>(data.Value, SaveSettings);
            Assert.Null(game.levelSaveData);
            Assert.Equal(700, game.hubSaveData.collectedPoints);
            Assert.Equal(5, game.saveVersion);

            // Text that is not valid JSON makes RestartLevel clear the save to an empty string.
            data.Value = "{not json";
            setter.RestartLevel();
            Assert.Equal("", data.Value);
        }

        // ---- restore a level object from a save by its saveID

        [Fact]
        public void LevelObject_RestoresItsStateBySaveID()
        {
            // Collects hint targets from level objects that were not found in the save.
            var hints = Asset<GameObjectCollection>();
            var saved = MakeLevelObject(7);
            EngineLoop.Step();
            saved.SetFullfiledState(true);
            // The record comes from GetSaveData of an object with id 7 in the fulfilled state, so
            // the save holds exactly one record, for id 7.
            var data = new GameData { levelSaveData = new GameData.LevelSaveData { levelObjects = new List<BaseSaveData> { saved.GetSaveData() } } };

            var fresh = MakeLevelObject(7);
            bool found = false;
            var onFound = new UnityEngine.Events.UnityEvent();
            onFound.AddListener(() => found = true);
            EngineLoop.SetField(fresh, "onFoundInSave", onFound);
            // A fresh object with the same id 7 finds its record and raises onFoundInSave.
            fresh.LoadFromString(data);
            Assert.True(found);

            var other = MakeLevelObject(8);
            // Id 8 has no record. With a Collectable on the same GameObject, loading should add
            // that GameObject to hintTargets.
            Add<Collectable>(other.gameObject, ("hintTargets", hints));
            other.LoadFromString(data);
            Assert.Equal(new[] { other.gameObject }, hints.List.Cast<GameObject>());
        }

        // ---- pause and global delta time

        [Fact]
        public void Pause_StopsTimeAndFreesTheCursor()
        {
            // Each Step(0.05f) advances one frame of 0.05 s. While unpaused, the cursor is locked.
            Add<TimeScaleController>();
            EngineLoop.Step(0.05f);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            // Pausing sets timeScale to 0, while TimeScaleController.DeltaTime still reports the
            // 0.05 s frame, and the cursor is freed.
            TimeScaleController.IsGamePaused = true;
            EngineLoop.Step(0.05f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0.05f, TimeScaleController.DeltaTime, 4);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            // On the first frame after unpausing, the test expects DeltaTime 0 and timeScale back
            // to 1.
            TimeScaleController.IsGamePaused = false;
            EngineLoop.Step(0.05f);
            Assert.Equal(0f, TimeScaleController.DeltaTime);
            Assert.Equal(1f, Time.timeScale);
        }

        // ---- scene singletons and coroutine host

        [Fact]
        public void CoroutineHandler_KeepsTheFirstAcrossScenes()
        {
            // The second handler is destroyed on the first step. `second == null` uses Unity's
            // overloaded equality, which is true for destroyed objects.
            var first = Add<CoroutineHandler>();
            var second = Add<CoroutineHandler>();
            EngineLoop.Step();

            Assert.True(second == null);
            Assert.Same(first, CoroutineHandler.Instance);
            // The first handler must survive loading another scene and stay the instance.
            SceneManager.LoadScene("Level");
            Assert.True(first != null);

            // VisualEffectsPivot follows the same rule: the first is kept, the copy is destroyed.
            var pivot = Add<VisualEffectsPivot>();
            var copy = Add<VisualEffectsPivot>();
            EngineLoop.Step();
            Assert.True(copy == null);
            Assert.Same(pivot, VisualEffectsPivot.Instance);
        }

        [Fact]
        public void MonoSingleton_FindsTheActiveInstance()
        {
            // Instance returns the active manager. After the object is destroyed and a step runs,
            // Instance compares equal to null.
            var manager = Add<VersionManager>();
            Assert.Same(manager, VersionManager.Instance);
            Object.Destroy(manager.gameObject);
            EngineLoop.Step();
            Assert.True(VersionManager.Instance == null);
        }
    }
}
