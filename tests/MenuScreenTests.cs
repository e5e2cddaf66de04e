/*
 * Tests for the menu, options, save/load and in-game HUD components, each building a small scene
 * from plain GameObjects and ScriptableObject variables and then asserting on texts, variable
 * values, stored preferences and raised events. The static helpers from SceneBuilder (NewScene,
 * Add, Asset) and EngineLoop (Step, Run, SetField) drive the setup and frame updates. The helpers
 * in this class build the pieces that recur across tests: UI objects, option rows, list entry
 * prefabs, content parents, level and episode assets. Each test gets a fresh scene, settings store
 * and the English language from the constructor, and most tests call EngineLoop.Step once so
 * component start-up code runs before any assertion.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.Progress;
using I2.Loc;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.SceneBuilder;

namespace Game.Tests
{
    public class MenuScreenTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so this constructor resets the
        /// scene, the settings store and the current language before each one. Tests then add their
        /// own localization terms on top.
        /// </summary>
        public MenuScreenTests()
        {
            NewScene();
            StartSettingsStore();
            LocalizationManager.CurrentLanguageCode = "en";
        }

        // A UI object (with its RectTransform), optionally under a parent.
        static T Ui<T>(Component parent = null) where T : Component
        {
            // The GameObject is named after the component type, which only helps when reading the
            // hierarchy.
            var go = new GameObject(typeof(T).Name);
            // The RectTransform is added before T so that T always sits on a UI object; it also
            // replaces the plain Transform, which the SetParent call below then moves.
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent.transform);
            return go.AddComponent<T>();
        }

        // An option row or save slot as the prefabs hold it: a label and a value text as children.
        static SaveItem Row()
        {
            // The row itself is a bare RectTransform object, and both Text children are parented
            // under it so they travel with the row when a prefab copy is instantiated.
            var row = Ui<RectTransform>();
            // The SaveItem's private "text" field gets the label child and its "time" field gets
            // the value child; option rows reuse the same shape, so Label and Value read either
            // kind.
            return Add<SaveItem>(row.gameObject, ("text", Ui<Text>(row)), ("time", Ui<Text>(row)));
        }
        static string Label(SaveItem row) => Text(row, "text");
        static string Value(SaveItem row) => Text(row, "time");
        /// <summary>
        /// Reads a private instance field by name through reflection and casts it to Text. A wrong
        /// field name makes GetField return null and the call throws, and a field of another type
        /// fails the cast, so a renamed field shows up as an exception rather than a wrong value.
        /// </summary>
        static string Text(Component c, string field) => ((Text)c.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c)).text;

        // A list entry prefab with its label, and the content it is instantiated under.
        static GameObject Entry<T>() where T : Component
        {
            // Used as a prefab: the popup under test is expected to copy it under a Content
            // parent, so its "text" field must already point at its own child Text for the copies
            // to be readable with Text(i, "text").
            var entry = Ui<RectTransform>();
            return Add<T>(entry.gameObject, ("text", Ui<Text>(entry))).gameObject;
        }
        /// <summary>
        /// The parent that list popups instantiate their entries under; tests count and read its
        /// children.
        /// </summary>
        static RectTransform Content() => new GameObject("Content").AddComponent<RectTransform>();

        /// <summary>
        /// Creates a fresh IntVariable asset holding the given value; each call makes a new asset,
        /// so no two tests share one.
        /// </summary>
        static IntVariable Int(int value) { var v = Asset<IntVariable>(); v.Value = value; return v; }
        static BoolVariable Bool(bool value) { var v = Asset<BoolVariable>(); v.Value = value; return v; }

        /// <summary>
        /// Returns an event that appends the given name to the shared list each time it is raised,
        /// so one list can record the order of several different events.
        /// </summary>
        static UnityEvent Listen(List<string> calls, string name)
        {
            var e = new UnityEvent();
            e.AddListener(() => calls.Add(name));
            return e;
        }

        /// <summary>
        /// The asset name, level name and name key all get the same string so lookups by any of
        /// them find the level; for example Level("L2") later matches a finished-level entry whose
        /// key is "L2".
        /// </summary>
        static LevelInfo Level(string name, LevelType type = LevelType.Story)
        {
            var level = Asset<LevelInfo>();
            level.name = level.levelName = name;
            level.levelNameKey = name;
            level.levelType = type;
            return level;
        }

        /// <summary>
        /// The params array is copied into a list, so Database() with no arguments gives an empty
        /// but non-null item list.
        /// </summary>
        static EpisodesDatabase Database(params EpisodeInfo[] episodes)
        {
            var database = Asset<EpisodesDatabase>();
            database.items = episodes.ToList();
            return database;
        }

        static EpisodeInfo Episode(string name, params LevelInfo[] levels)
        {
            var episode = Asset<EpisodeInfo>();
            episode.episodeName = name;
            // Each level is wrapped in a LevelInfoWrapper with only its level set, keeping the
            // given order.
            episode.levels = levels.Select(l => new EpisodeInfo.LevelInfoWrapper { level = l }).ToList();
            return episode;
        }

        // ---- popup input mode

        [Fact]
        public void PopupInputMode_OnDemandTakesUiInputUntilDestroyed_AwakeModeIgnoresOverrides()
        {
            // An EventSystem is made current so the popup can find the input module on it.
            var events = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            UnityEngine.EventSystems.EventSystem.current = events;
            var module = events.gameObject.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
            // The module starts disabled, so enabling it can only come from the popup.
            module.enabled = false;
            var popup = Add<InGameMenuPopupSetter>(("_InputState", BasicPopupSetter.InputStateOverrideMode.OnDemand));
            // An OnDemand popup is expected to switch UI input on as soon as it is added.
            Assert.True(module.enabled);
            Object.Destroy(popup.gameObject);
            // Destroy only takes effect at the end of a frame, so one step is needed before the
            // module is expected to be off again.
            EngineLoop.Step();
            Assert.False(module.enabled);

            // An Awake-mode popup is expected to ignore a later override call, leaving the module
            // enabled.
            Add<InGameMenuPopupSetter>(("_InputState", BasicPopupSetter.InputStateOverrideMode.Awake)).OverrideInputState(false);
            Assert.True(module.enabled);
        }

        // ---- general and HUD options

        [Fact]
        public void GeneralOptions_FovArrowWrapsAndSaves_ResetRestoresDefaults()
        {
            // The flashlight flag starts true so the reset step can be seen turning it off.
            var fov = Int(60);
            var flashlight = Bool(true);
            var fovText = Add<Text>();
            // Only the left arrow and reset rows are wired; other option rows are left unset.
            SaveItem left = Row(), reset = Row();
            var popup = Add<GeneralOptionsPopupSetter>(("fovVariable", fov), ("fovText", fovText), ("fovButton_left", left),
                ("resetToDefaultButton", reset), ("isFlashlightRotateEffectEnabled", flashlight));
            popup.Set();

            // From 60, one press on the left arrow is expected to wrap round to 90, which is then
            // written to the variable, the stored preference, the popup's own text and the arrow
            // row's value.
            left.Click();

            Assert.Equal(90, fov.Value);
            Assert.Equal(90, FBPP.GetInt(PlayerPrefsKeys.FovValueKey));
            Assert.Equal("90", fovText.text);
            Assert.Equal("90", Value(left));
            // Reset is expected to put the field of view back to 65 and turn the flashlight rotate
            // effect off; the stored flag is read with a default of 9, so reading 0 proves that a
            // value was written.
            reset.Click();
            Assert.Equal(65, fov.Value);
            Assert.False(flashlight.Value);
            Assert.Equal(0, FBPP.GetInt(PlayerPrefsKeys.IsFlashlightRotateEffectEnabledKey, 9));
        }

        [Fact]
        public void HudOptions_ToggleFlipsSavesAndRelabels()
        {
            // The terms are registered in lower case while the row values checked below are upper
            // case.
            LocalizationManager.AddTerm("en", "ON", "on");
            LocalizationManager.AddTerm("en", "OFF", "off");
            var hud = Bool(true);
            var row = Row();
            // Set fills the row from the variable; with the flag true the row reads ON before any
            // click.
            Add<HudOptionsPopupSetter>(("isHUDEnabled", hud), ("hudButton", row)).Set();
            Assert.Equal("ON", Value(row));

            // A click is expected to flip the flag, store it and relabel the row in the same call.
            row.Click();

            Assert.False(hud.Value);
            Assert.False(PlayerPrefsController.GetBoolValue(PlayerPrefsKeys.IsHUDEnabledKey, true));
            Assert.Equal("OFF", Value(row));
        }

        // ---- video options

        [Fact]
        public void VideoOptions_WindowModeCyclesToExclusiveFullscreen()
        {
            // Starting at 2 the row reads as windowed; one click is expected to move to 0, which
            // maps to exclusive fullscreen.
            var mode = Int(2);
            var row = Row();
            // The resolution text and both progressors are supplied even though the test does not
            // check them.
            var popup = Add<VideoOptionsPopupSetter>(("fullscreenMode", mode), ("fullscreenButton", row), ("resolutionText", Add<Text>()),
                ("resolutionScaleProgressor", Add<Progressor>()), ("brightnessProgressor", Add<Progressor>()));
            popup.Set();
            Assert.Equal("WINDOW_MODE_WINDOWED", Value(row));

            row.Click();

            Assert.Equal(0, mode.Value);
            // The default of 9 makes sure the 0 read back was actually stored and is not just a
            // missing-key default.
            Assert.Equal(0, FBPP.GetInt(PlayerPrefsKeys.FullscreenModeKey, 9));
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
            Assert.Equal("WINDOW_MODE_EXCLUSIVE_FULLSCREEN", Value(row));
        }

        // ---- controls options

        [Fact]
        public void ControlsOptions_SensitivityRightArrowWrapsToOne()
        {
            // The level starts at 30 and the bar is expected to read 1, while after the wrap to
            // level 1 it reads 1/30, so the bar is checked as level divided by 30 at both ends.
            var x = Int(30);
            var right = Row();
            var bar = Add<Progressor>();
            Add<ControlsOptionsPopupSetter>(("xAxisSensitivityLevel", x), ("x_sens_arrow_right_button", right),
                ("xAxisSensitivityProgressor", bar), ("yAxisSensitivityProgressor", Add<Progressor>())).Set();
            Assert.Equal(1f, bar.Value);

            right.Click();

            Assert.Equal(1, x.Value);
            // Compared to five decimal places because 1/30 is not exact in float.
            Assert.Equal(1 / 30f, bar.Value, 5);
            Assert.Equal(1, FBPP.GetInt(PlayerPrefsKeys.X_AxisSensitivityKey));
        }

        // ---- language

        [Fact]
        public void Language_ClickFrenchStoresAndSwitches()
        {
            // The French term for ON is lower case; the French row is expected to show it
            // upper-cased as OUI once French is chosen.
            LocalizationManager.AddTerm("fr", "ON", "oui");
            // The language tag starts as "en" so the click can be seen rewriting it.
            var tag = Asset<StringVariable>();
            tag.Value = "en";
            LocalizationManager.AddTerm("fr", "TITLE", "Langue");
            var title = Add<Text>();
            // A Localize component on an unrelated Text checks that switching language refreshes
            // other localized texts in the scene, not just the popup's rows.
            title.gameObject.AddComponent<Localize>().Term = "TITLE";
            SaveItem english = Row(), french = Row();
            Add<LanguagePopupSetter>(("languageTag", tag), ("englishButton", english), ("frenchButton", french)).Set();
            // Before the switch only the row of the current language shows a value.
            Assert.Equal("ON", Value(english));

            french.Click();

            // After the click the language is expected in the tag variable, in the stored LANG
            // preference and as the current localization language.
            Assert.Equal("fr", tag.Value);
            Assert.Equal("fr", FBPP.GetString("LANG"));
            Assert.Equal("fr", LocalizationManager.CurrentLanguageCode);
            Assert.Equal("OUI", Value(french));
            // The English row loses its value, so only the selected language row is marked.
            Assert.Equal("", Value(english));
            // The French row label is expected to show its term key, as no translation for it is
            // added here.
            Assert.Equal("LANGUAGES/FRENCH", Label(french));
            Assert.Equal("Langue", title.text);
        }

        // ---- new game difficulty

        [Fact]
        public void Difficulty_ChoosingHardStartsNewGame()
        {
            var content = Content();
            var hub = Asset<HUBDataVariable>();
            var level = Asset<DifficultyLevelVariable>();
            var multiplier = Asset<FloatVariable>();
            var save = Asset<StringVariable>();
            save.Value = "old";
            var next = Bool(false);
            var calls = new List<string>();
            // Both the normal and the hard entry prefabs are given, and the result list must still
            // hold one entry per DifficultyLevel value.
            Add<DifficultyPopupSetter>(("contentRectTransform", content), ("itemUnlockedPrefab", Entry<SelectItem>()), ("itemUnlockedPrefab_Hard", Entry<SelectItem>()),
                ("hubDataVariable", hub), ("selectedDifficultyLevel", level), ("difficulityMultiplier", multiplier), ("playerSaveData", save),
                ("_IsMoveToNextLevel", next), ("onDifficulitySelected", Listen(calls, "selected")));
            // One step lets the popup build its list before the entries are read.
            EngineLoop.Step();

            var items = content.GetComponentsInChildren<SelectItem>();
            Assert.Equal(System.Enum.GetValues(typeof(DifficultyLevel)).Length, items.Length);
            // Single fails the test if the HARD label is missing or appears more than once.
            var hard = items.Single(i => Text(i, "text") == "HARD");
            hard.Click();

            // Choosing a difficulty is expected to start a new game: unlocked items reduced to
            // only the flashlight, the save string cleared, difficulty and its multiplier stored,
            // the move-to-next-level flag raised and the selected event fired once.
            Assert.Equal(new[] { ItemID.Flashlight }, hub.Value.unlockedItems);
            Assert.Equal("", save.Value);
            Assert.Equal(DifficultyLevel.Hard, level.Value);
            Assert.Equal(AlgorithmsHolder.GetDifficulityMultiplier(DifficultyLevel.Hard), multiplier.Value);
            Assert.True(next.Value);
            Assert.Equal(new[] { "selected" }, calls);
        }

        // ---- episode select

        [Fact]
        public void EpisodeSelect_OpenEpisodePicksFirstLevel_EmptyOneIsLocked()
        {
            // Episode A has two levels and B has none; the empty episode is expected to be shown
            // as a locked entry.
            LevelInfo l1 = Level("L1"), l2 = Level("L2");
            EpisodeInfo a = Episode("A", l1, l2), b = Episode("B");
            var content = Content();
            var episode = Asset<EpisodeInfoVariable>();
            var level = Asset<LevelInfoVariable>();
            var calls = new List<string>();
            var locked = new BoolUnityEvent();
            // The locked event carries a bool, recorded with its value so focus and unfocus can be
            // told apart in one list.
            locked.AddListener(v => calls.Add("locked " + v));
            Add<EpisodeSelectPopupSetter>(("contentRectTransform", content), ("itemUnlockedPrefab", Entry<SelectItem>()), ("itemLockedPrefab", Entry<SelectItem>()),
                ("episodesDatabase", Database(a, b)), ("selectedEpisodeInfoVariable", episode), ("selectedLevelInfoVariable", level),
                ("onEpisodeSelected", Listen(calls, "selected")), ("onLockedSelected", locked));
            EngineLoop.Step();

            var items = content.GetComponentsInChildren<SelectItem>();
            // The locked episode's name is hidden behind "???", and the entries keep database
            // order.
            Assert.Equal(new[] { "A", "???" }, items.Select(i => Text(i, "text")));
            // Clicking the open episode selects it and its first level, L1; focus and unfocus on
            // the locked one raise the locked event with true and then false.
            items[0].Click();
            items[1].OnFocus();
            items[1].OnUnFocus();

            Assert.Same(a, episode.Value);
            Assert.Same(l1, level.Value);
            Assert.Equal(new[] { "selected", "locked True", "locked False" }, calls);
        }

        // ---- level select

        [Fact]
        public void LevelSelect_FirstUnplayedLevelOpen_RestLocked()
        {
            // The translation is lower case, yet locked entries are expected to show "[LOCKED]".
            LocalizationManager.AddTerm("en", "LOCKED", "locked");
            var content = Content();
            var hub = Asset<HUBDataVariable>();
            // A fresh hub save has no finished levels, so only the first level counts as
            // reachable.
            hub.Value = new GameData.HubSaveData();
            Add<LevelSelectPopupSetter>(("contentRectTransform", content), ("itemUnlockedPrefab", Entry<SelectItem>()), ("itemLockedPrefab", Entry<SelectItem>()),
                ("episodesDatabase", Database(Episode("A", Level("L1"), Level("L2")))), ("hubDataVariable", hub));
            EngineLoop.Step();

            var labels = content.GetComponentsInChildren<SelectItem>().Select(i => Text(i, "text")).ToArray();
            // The list is expected to hold eight entries even though the episode has two levels;
            // the first is open as L1 and all seven others read "[LOCKED]".
            Assert.Equal(8, labels.Length);
            Assert.Equal("L1", labels[0]);
            Assert.All(labels.Skip(1), l => Assert.Equal("[LOCKED]", l));
        }

        [Fact]
        public void LevelSelect_FocusOnPlayedLevelShowsBestScores_UnplayedShowsNoneFound()
        {
            var content = Content();
            var hub = Asset<HUBDataVariable>();
            hub.Value = new GameData.HubSaveData();
            // Only L2 is marked finished, with 125 seconds and one secret; 125 seconds is 2
            // minutes 5 seconds, shown as "02:05".
            hub.Value.finishedLevelInfos.Add(new GameData.HubSaveData.FinishedLevelInfo { key = "L2", levelTimer = 125, secretCounter = 1 });
            LevelInfo l1 = Level("L1"), l2 = Level("L2");
            // With four secrets per level, focusing L2 shows 1/4 and focusing L1 shows 0/4.
            l1.TotalSecrets = l2.TotalSecrets = 4;
            var scores = new GameObject("Scores");
            Text time = Add<Text>(), secrets = Add<Text>();
            Add<LevelSelectPopupSetter>(("contentRectTransform", content), ("itemUnlockedPrefab", Entry<SelectItem>()), ("itemLockedPrefab", Entry<SelectItem>()),
                ("episodesDatabase", Database(Episode("A", l1, l2))), ("hubDataVariable", hub), ("bestScores", scores), ("levelTimeInfo", time), ("secretsInfo", secrets));
            EngineLoop.Step();

            var items = content.GetComponentsInChildren<SelectItem>();
            // L2 is open here because a finished entry exists for it, so both levels carry their
            // names.
            Assert.Equal(new[] { "L1", "L2" }, items.Take(2).Select(i => Text(i, "text")));
            items[1].OnFocus();
            Assert.True(scores.activeSelf);
            Assert.Equal("02:05", time.text);
            Assert.Equal("1/4", secrets.text);
            // Focusing an unplayed level hides the best-scores object but still updates the
            // secrets text, to 0/4.
            items[0].OnFocus();
            Assert.False(scores.activeSelf);
            Assert.Equal("0/4", secrets.text);
        }

        [Fact]
        public void EpisodeSelect_EmptyDatabaseListsNothing()
        {
            var content = Content();
            // Only the content and an empty database are wired; the popup is expected to start
            // without the other fields and add no children.
            Add<EpisodeSelectPopupSetter>(("contentRectTransform", content), ("episodesDatabase", Database()));
            EngineLoop.Step();
            Assert.Equal(0, content.transform.childCount);
        }

        // ---- changelog and credits

        [Fact]
        public void Changelog_HeadingsYellow_TitleDropped_ScrolledToTopAtFrameEnd()
        {
            var text = Add<TextMeshProUGUI>();
            var scroll = Add<ScrollRect>();
            var group = Add<CanvasGroup>();
            // The canvas group starts transparent so the test can see when the popup makes it
            // visible.
            group.alpha = 0f;
            var popup = Add<ChangelogSetter>(("_scrollRect", scroll), ("_canvasGroup", group), ("_textMeshProUGUI", text),
                ("_changelog", new TextAsset("Changelog\n## 1.2\nFixed X")));

            popup.Set();
            // Set alone leaves the group transparent; scrolling to the top and showing the text
            // are expected only after a frame passes.
            Assert.Equal(0f, group.alpha);
            EngineLoop.Step();

            var nl = System.Environment.NewLine;
            // The title line is dropped, the heading is wrapped in bold yellow tags, and every
            // kept line ends with Environment.NewLine, including the last.
            Assert.Equal("<b><color=\"yellow\">## 1.2</color></b>" + nl + "Fixed X" + nl, text.text);
            // A vertical normalized position of 1 is the top of a ScrollRect.
            Assert.Equal(1f, scroll.verticalNormalizedPosition);
            Assert.Equal(1f, group.alpha);
        }

        [Fact]
        public void Credits_KeepEveryLine()
        {
            var text = Add<TextMeshProUGUI>();
            var popup = Add<CreditsPopupSetter>(("_scrollRect", Add<ScrollRect>()), ("_canvasGroup", Add<CanvasGroup>()), ("_textMeshProUGUI", text),
                ("_credits", new TextAsset("Credits\nCode")));
            popup.Set();
            var nl = System.Environment.NewLine;
            // Unlike the changelog, the credits keep their first line, and each line still ends
            // with a newline.
            Assert.Equal("Credits" + nl + "Code" + nl, text.text);
        }

        // ---- extras

        [Fact]
        public void Extras_EntriesLockedAndReportFocus()
        {
            // The entry is created standalone rather than under a content parent, because the
            // popup is handed it directly as a disabled item.
            var item = Entry<SelectItem>().GetComponent<SelectItem>();
            var calls = new List<bool>();
            var locked = new BoolUnityEvent();
            locked.AddListener(calls.Add);
            Add<ExtrasPopupSetter>(("disabledItems", new List<SelectItem> { item }), ("onLockedSelected", locked));
            EngineLoop.Step();

            // The second unfocus raises nothing, as an unfocus only counts after a matching focus.
            item.OnFocus();
            item.OnUnFocus();
            item.OnUnFocus();

            // Disabled entries are expected to have their label replaced by "???".
            Assert.Equal("???", Text(item, "text"));
            Assert.Equal(new[] { true, false }, calls);
        }

        // ---- save/load slots

        [Fact]
        public void SaveSlots_EmptySlotsListed_ClickSavesToSlot()
        {
            // The EMPTY term is translated with angle brackets so the expected label shows the
            // translation was used inside the dashes.
            LocalizationManager.AddTerm("en", "EMPTY", "<EMPTY>");
            var content = Content();
            var selected = new List<int>();
            var onSave = new IntUnityEvent();
            onSave.AddListener(selected.Add);
            var database = Database();
            // A hub level is set on the database while the slots are built, although no episodes
            // are listed.
            database.hubLevel = Level("HUB");
            Add<SaveLoadPopupSetter>(("contentRectTransform", content), ("itemUnlockedPrefab", Row().gameObject), ("episodesDatabase", database), ("onSaveSelected", onSave));
            EngineLoop.Step();

            var slots = content.GetComponentsInChildren<SaveItem>();
            // Eight slots are expected, all empty, since no save strings are stored in this test.
            Assert.Equal(8, slots.Length);
            Assert.All(slots, s => Assert.Equal("--- <EMPTY> ---", Label(s)));
            // The raised value is the slot's index, so clicking the fourth slot reports 3.
            slots[3].Click();
            Assert.Equal(new[] { 3 }, selected);
        }

        [Fact]
        public void LoadSlots_LoadKnownLevelWithBadDifficultyAsStandard_UnknownLevelNotLoadable()
        {
            // The level key L7 is translated to Docks, and the slot label is expected upper-cased
            // as DOCKS.
            LocalizationManager.AddTerm("en", "L7", "Docks");
            // Slot 1 holds a save for a known level with difficulty 99, which is not a valid
            // DifficultyLevel, and a time of 86400 seconds, one day.
            FBPP.SetString(PlayerPrefsKeys.SaveFileKey + 1, "{\"appVersion\":\"0.9\",\"saveVersion\":5,\"levelSaveData\":{\"levelName\":\"L7\",\"difficultyLevel\":99,\"time\":86400}}");
            // Slot 2 holds a save for a level that is not in the database and from an older app
            // version; it is expected to be labelled as not supported.
            FBPP.SetString(PlayerPrefsKeys.SaveFileKey + 2, "{\"appVersion\":\"0.8\",\"saveVersion\":5,\"levelSaveData\":{\"levelName\":\"OLD\"}}");
            // A VersionManager is present in the scene while the slots are built.
            Add<VersionManager>();
            var content = Content();
            var selected = new List<int>();
            var onSave = new IntUnityEvent();
            onSave.AddListener(selected.Add);
            var database = Database(Episode("A", Level("L7")));
            database.hubLevel = Level("HUB");
            var difficulty = Asset<DifficultyLevelVariable>();
            var toLoad = Asset<LevelInfoVariable>();
            var saveData = Asset<StringVariable>();
            var next = Bool(true);
            var popup = Add<SaveLoadPopupSetter>(("contentRectTransform", content), ("itemUnlockedPrefab", Row().gameObject), ("episodesDatabase", database), ("onSaveSelected", onSave),
                ("m_difficultyLevelVariable", difficulty), ("levelToLoad", toLoad), ("playerSaveData", saveData), ("_IsMoveToNextLevel", next));
            // isLoad is set before the first step, so the slots are built in load mode.
            popup.isLoad = true;
            EngineLoop.Step();

            var slots = content.GetComponentsInChildren<SaveItem>();
            Assert.Equal("DOCKS", Label(slots[1]));
            // 86400 seconds is shown as one day after the epoch origin in yy/MM/dd HH:mm:ss form,
            // with a trailing space in the expected text.
            Assert.Equal("70/01/02 00:00:00 ", Value(slots[1]));
            Assert.Equal("[NOT SUPPORTED SAVE 0.8]", Label(slots[2]));
            // Slot 0 has no save and slot 2 is unsupported; clicking either is expected to raise
            // nothing.
            slots[0].Click();
            slots[2].Click();
            Assert.Empty(selected);
            // Loading slot 1 is expected to raise its index, fall back to Standard for the invalid
            // difficulty, select L7 as the level to load, copy the raw save string into the player
            // save data and clear the move-to-next-level flag.
            slots[1].Click();

            Assert.Equal(new[] { 1 }, selected);
            Assert.Equal(DifficultyLevel.Standard, difficulty.Value);
            Assert.Equal("L7", toLoad.Value.levelName);
            Assert.Equal(FBPP.GetString(PlayerPrefsKeys.SaveFileKey + 1), saveData.Value);
            Assert.False(next.Value);
        }

        // ---- in-game menu

        [Fact]
        public void InGameMenu_WaveLevelRaisesOnlyWaveMode()
        {
            var level = Asset<LevelInfoVariable>();
            // A Wave level should raise only the wave event, not the hub or expedition ones.
            level.Value = Level("W", LevelType.Wave);
            var calls = new List<string>();
            Add<InGameMenuPopupSetter>(("_CurrentLevel", level), ("onWaveMode", Listen(calls, "wave")), ("onHubLevel", Listen(calls, "hub")),
                ("onExpeditionLevel", Listen(calls, "expedition"))).Set();
            Assert.Equal(new[] { "wave" }, calls);
        }

        // ---- loading screen

        [Fact]
        public void Loader_BackToMenuShowsFallback_AndTapeCounterRuns()
        {
            // The fallback sprite is checked by reference, so the image must receive this exact
            // instance.
            var fallback = new Sprite();
            var image = Add<Image>();
            var timer = Add<Text>();
            // The back-to-menu flag starts true; the loader is expected to consume it by setting
            // it false and to raise backToMainMenu instead of normalLoad.
            var back = Bool(true);
            var calls = new List<string>();
            Add<LoaderBackgroundSetter>(("backgroundImage", image), ("fallbackSprite", fallback), ("vhsTimer", timer), ("_IsBackToMainMenu", back),
                ("rewindImagesGroup", Add<CanvasGroup>()), ("backToMainMenu", Listen(calls, "menu")), ("normalLoad", Listen(calls, "load")));
            EngineLoop.Step();

            Assert.Same(fallback, image.sprite);
            Assert.False(back.Value);
            Assert.Equal(new[] { "menu" }, calls);
            // The tape counter text is "TCR: --:", two-digit minutes from 00 to 49, a colon,
            // two-digit seconds, then a tab and " CAM1".
            Assert.Matches(@"^TCR: --:[0-4]\d:\d\d\t CAM1$", timer.text);
            var first = timer.text;
            // Running 0.3 seconds of frames is expected to change the counter text at least once.
            EngineLoop.Run(0.3f);
            Assert.NotEqual(first, timer.text);
        }

        // ---- pickup notices

        [Fact]
        public void PickupNotice_AddsUpperCasedLine()
        {
            // The term formats the item name into its text; the line is then expected fully
            // upper-cased, so "key" becomes "YOU GOT KEY".
            LocalizationManager.AddTerm("en", "YOU_GOT", "You got {0}");
            var content = Content();
            var calls = new List<string>();
            // The item prefab is a CollectableUI whose "_Text" points at a Text on the same
            // object.
            var info = Add<CollectableInfoUI>(("contentRectTransform", content), ("itemPrefab", Add<CollectableUI>(("_Text", Add<Text>())).gameObject),
                ("onCollect", Listen(calls, "collect")));
            EngineLoop.Step();

            info.OnCollected("key");

            // Assert.Single also proves exactly one line was added for one pickup.
            var line = Assert.Single(content.GetComponentsInChildren<CollectableUI>());
            Assert.Equal("YOU GOT KEY", Text(line, "_Text"));
            Assert.Equal(new[] { "collect" }, calls);
        }

        // ---- notice feed

        [Fact]
        public void NoticeFeed_FirstResupplySkipped_SecondTranslatedAndUpperCased()
        {
            // The feed is expected to translate the resupply id and format it into RESUPPLY_READY;
            // the lower-case id "ammo" ends up as Bullets.
            LocalizationManager.AddTerm("en", "RESUPPLY_READY", "{0} ready");
            LocalizationManager.AddTerm("en", "AMMO", "Bullets");
            var content = Content();
            var feed = Add<SecretsInfo>(("contentRectTransform", content), ("itemPrefab", Add<CollectableUI>(("_Text", Add<Text>())).gameObject),
                ("dontClearList", new List<GameObject>()));
            EngineLoop.Step();

            // The first resupply notice adds no line; only the second does.
            feed.OnResupply("ammo");
            Assert.Equal(0, content.transform.childCount);
            feed.OnResupply("ammo");

            var line = Assert.Single(content.GetComponentsInChildren<CollectableUI>());
            Assert.Equal("BULLETS READY", Text(line, "_Text"));
        }

        [Fact]
        public void NoticeFeed_TutorialHintShowsItsTerm_AndHiddenFeedAddsHiddenLines()
        {
            LocalizationManager.AddTerm("en", "HINT_JUMP", "Press jump");
            var content = Content();
            // The hint prefab is built by hand: a Text child and a Localize on that child are set
            // into the hint's private fields.
            var hint = Ui<TutorialHintUI>();
            var label = Ui<Text>(hint);
            EngineLoop.SetField(hint, "_Text", label);
            EngineLoop.SetField(hint, "_TextLoc", label.gameObject.AddComponent<Localize>());
            var feed = Add<SecretsInfo>(("contentRectTransform", content), ("tutorialHintPrefab", hint.gameObject), ("dontClearList", new List<GameObject>()));
            EngineLoop.Step();

            // Messages are hidden before the hint arrives, so the new line is expected to be added
            // inactive.
            feed.HideTutorialMessages();
            feed.OnTutorialDataTriggered(new TutorialHintData { LocKey = "HINT_JUMP" });
            // A step lets the feed finish adding the hint line before it is inspected.
            EngineLoop.Step();

            var line = content.transform.GetChild(0);
            Assert.False(line.gameObject.activeSelf);
            // Showing messages again reactivates the line, and after a frame its text is the
            // translated HINT_JUMP term.
            feed.ShowTutorialMessages();
            EngineLoop.Step();
            Assert.Equal("Press jump", line.GetComponentInChildren<Text>().text);
        }

        // ---- badges

        [Fact]
        public void Badges_OnePerCollectionType_NewestFirst()
        {
            var sprite = new Sprite();
            var database = Asset<CollectedItemUIDatabase>();
            // Only RedCard has a database entry with a sprite; BlueCard has none.
            database.items = new List<CollectedItemUI> { new CollectedItemUI { collectionType = TalnoDex.Scripts.Collectable.CollectionType.RedCard, Sprite = sprite } };
            var content = Content();
            // A child added before the first frame and another added after it sit in the content
            // next to any badges.
            new GameObject("Old").transform.SetParent(content.transform);
            var got = new List<Sprite>();
            var onSet = new SpriteUnityEvent();
            onSet.AddListener(got.Add);
            var badge = Add<BadgeCollectedUI>(("onSpriteSet", onSet));
            var controller = Add<BadgeCollectedControllerUI>(("inventoryItemsDatabase", database), ("contentRectTransform", content), ("itemPrefab", badge.gameObject));
            EngineLoop.Step();
            new GameObject("Other").transform.SetParent(content.transform);

            // RedCard is collected twice and BlueCard once; only the first RedCard is expected to
            // produce a badge and a sprite event.
            controller.OnCollected(TalnoDex.Scripts.Collectable.CollectionType.RedCard);
            controller.OnCollected(TalnoDex.Scripts.Collectable.CollectionType.RedCard);
            controller.OnCollected(TalnoDex.Scripts.Collectable.CollectionType.BlueCard);

            // Two children are expected, with the badge at index 0, so the newest badge is
            // inserted first.
            Assert.Equal(2, content.transform.childCount);
            Assert.NotNull(content.transform.GetChild(0).GetComponent<BadgeCollectedUI>());
            Assert.Equal(new[] { sprite }, got);
        }

        // ---- level timer

        [Fact]
        public void LevelTimer_StartsFromStoredSeconds()
        {
            var seconds = new List<int>();
            var onSet = new IntUnityEvent();
            onSet.AddListener(seconds.Add);
            var text = Add<TextMeshProUGUI>();
            // The timer starts from 65 seconds, which is 1 minute 5 seconds and shows as "01:05".
            Add<UITimer>(("startTimeVal", Int(65)), ("textUI", text), ("onTimerCounterSet", onSet));
            EngineLoop.Step();

            Assert.Equal(65, seconds[0]);
            Assert.Equal("01:05", text.text);
            // The timer counts real time, so the loop steps frames every 20 ms for up to three
            // seconds waiting for the next whole second.
            var until = System.DateTime.UtcNow.AddSeconds(3);
            while (seconds.Last() == 65 && System.DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(20);
                EngineLoop.Step();
            }
            // If no tick arrived within three seconds, the last value is still 65 and this fails.
            Assert.Equal(66, seconds.Last());
        }

        // ---- combo

        [Fact]
        public void Combo_ShownNextFrameWithTwoDigits_SingleHitIgnored()
        {
            GameObject main = new GameObject("Main"), combo = new GameObject("Combo"), points = new GameObject("Points");
            var number = Add<Text>();
            var setter = Add<ComboUISetter>(("main", main), ("numberText", number), ("pointsText", Add<Text>()), ("ptsText", Add<Text>()),
                ("comboPointsText", Add<Text>()), ("comboPtsText", Add<Text>()), ("comboRect", Content()), ("pointsRect", Content()),
                ("comboPart", combo), ("pointsPart", points));

            // The combo shows on the next frame, padded to two digits, so 7 reads "07", with the
            // combo part on and the points part off.
            setter.ShowCombo(7);
            EngineLoop.Step();
            Assert.Equal("07", number.text);
            Assert.True(combo.activeSelf);
            Assert.False(points.activeSelf);

            // The text is cleared so that any write by the next call would be visible.
            number.text = "";
            // A combo of 1 is expected to change nothing.
            setter.ShowCombo(1);
            EngineLoop.Step();
            Assert.Equal("", number.text);
        }

        // ---- damage overlay

        [Fact]
        public void DamageOverlay_HidesForUnknownTag_ShowsRotatedSpriteForKnown()
        {
            // The overlay image sits under a Canvas so it has a RectTransform whose rotation can
            // be read.
            var canvas = Ui<Canvas>();
            var image = Ui<Image>(canvas);
            var sprite = new Sprite();
            var database = Asset<DamageOverlaySpriteDatabase>();
            // The single weighted sprite has weight 1, so the random pick can only return it.
            database.overlays.Add(new DamageOverlayUI { dinoTag = EnemyInfo.DinoTag.Velociraptor, weightedSprite = new[] { new WeightedSprite { sprite = sprite, weight = 1f } } });
            var overlay = Add<DamageOverlay>(("overlayImage", image), ("overlayDatabase", database));
            EngineLoop.Step();

            // A tag with no database entry hides the image.
            overlay.ShowRandomDamage(EnemyInfo.DinoTag.None);
            Assert.False(image.enabled);
            overlay.ShowRandomDamage(EnemyInfo.DinoTag.Velociraptor);
            Assert.True(image.enabled);
            Assert.Same(sprite, image.sprite);
            // Euler angles come back in 0 to 360, so a tilt within plus or minus 90 degrees shows
            // as at most 90 or at least 270.
            var z = image.rectTransform.rotation.eulerAngles.z;
            Assert.True(z <= 90f || z >= 270f);
        }

        // ---- enemy health bar

        [Fact]
        public void EnemyHealth_NeverShowsZeroWhileAlive_DeadClearsAndIgnoresName()
        {
            var bar = Add<Progressor>();
            Text percent = Add<Text>(), name = Add<Text>();
            var image = Add<Image>();
            var ui = Add<EnemyHealthInfoUI>(("Progressor", bar), ("percentageTxt", percent), ("enemyNameTxt", name), ("healthImage", image), ("endColor", Color.red));

            // 0.004 is 0.4 percent; while alive the text is expected to show at least "1%", never
            // "0%".
            ui.Set(0.004f);
            Assert.Equal("1%", percent.text);
            // At zero health the bar takes the end colour and clears the percent text; a name set
            // afterwards is ignored and stays empty.
            ui.Set(0f);
            ui.SetName("Rex");

            Assert.Equal(Color.red, image.color);
            Assert.Equal("", percent.text);
            Assert.Equal("", name.text);
        }

        // ---- arrow hints

        static SingleUIHint Hint(Component parent)
        {
            // A hint built by hand: its own transform, a child RectTransform as the angle object
            // and a canvas group at alpha 0.5 are written into private fields.
            var hint = Ui<SingleUIHint>(parent);
            var group = hint.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0.5f;
            EngineLoop.SetField(hint, "rect", hint.transform);
            EngineLoop.SetField(hint, "angle", Ui<RectTransform>(hint));
            EngineLoop.SetField(hint, "canvasGroup", group);
            return hint;
        }

        [Fact]
        public void ArrowHints_OnePerEnemy_FarthestBeyondLimitFadeOut()
        {
            // A camera tagged MainCamera is created for the controller's screen projection.
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var level = Asset<LevelInfoVariable>();
            level.Value = Level("L1");
            level.Value.arrowHints = ArrowHints.Enemy;
            var player = Asset<GameObjectVariable>();
            player.Value = new GameObject("Player");
            var enemies = Asset<GameObjectCollection>();
            // Twelve enemies stand in a line at z = 10 through 21, so their distances to the
            // player at the origin are all different.
            for (int i = 0; i < 12; i++) enemies.Add(new GameObject("Enemy" + i) { transform = { position = new Vector3(0, 0, 10 + i) } });
            var hud = Ui<RectTransform>();
            var prefab = Hint(hud);
            // A fixed delta time of 0.1 makes each fade step exactly 0.1.
            TimeScaleController.DeltaTime = 0.1f;
            Add<ArrowHintController>(("currentLevelInfo", level), ("playerTarget", player), ("enemyArrowTargets", enemies), ("arrow", prefab),
                ("exit", Hint(hud)), ("hud", hud), ("maxEnemyHints", 10));

            EngineLoop.Step();

            // The prefab also lives under the hud and is excluded, leaving the exit hint and one
            // hint per enemy; the expected count is 12.
            var alphas = hud.GetComponentsInChildren<SingleUIHint>().Where(h => h != prefab).Select(h => h.GetFade()).ToArray();
            Assert.Equal(12, alphas.Length);
            // With at most ten enemy hints, the ten nearest are expected to fade in one step from
            // 0.5 to 0.6.
            Assert.Equal(10, alphas.Count(a => System.Math.Abs(a - 0.6f) < 1e-4));
            Assert.Equal(2, alphas.Count(a => a == 0f)); // 0.5 - 5 * 0.1
        }

        [Fact]
        public void SingleHint_FadesByDeltaTimeAndStopsAtZero()
        {
            var hint = Hint(Ui<RectTransform>());
            // With alpha 0.5 and delta time 0.1, one plain ResetFade gives 0.4.
            TimeScaleController.DeltaTime = 0.1f;
            hint.ResetFade();
            Assert.Equal(0.4f, hint.GetFade(), 5);
            // Passing 5 takes a larger step, leaving the fade below zero.
            hint.ResetFade(5f);
            Assert.True(hint.GetFade() < 0f);
            // The next plain call is expected to clamp to exactly 0 rather than go further below.
            hint.ResetFade();
            Assert.Equal(0f, hint.GetFade());
        }

        // ---- death popup

        [Fact]
        public void DeathPopup_WaveLevelEnablesOnlyWaveObjects()
        {
            var level = Asset<LevelInfoVariable>();
            level.Value = Level("W", LevelType.Wave);
            GameObject wave = new GameObject("Wave"), story = new GameObject("Story"), hide = new GameObject("Hide");
            // Both enable lists start inactive so the test can see which one the popup switches
            // on.
            wave.SetActive(false);
            story.SetActive(false);
            Add<DeadInfoPopupSetter>(("_levelInfo", level), ("gameObjectsToEnableOnWave", new List<GameObject> { wave }),
                ("gameObjectsToEnable", new List<GameObject> { story }), ("gameObjectsToDisable", new List<GameObject> { hide }));
            EngineLoop.Step();
            // On a wave level only the wave list is enabled; the story list stays off and the
            // object to disable stays active.
            Assert.True(wave.activeSelf);
            Assert.False(story.activeSelf);
            Assert.True(hide.activeSelf);
        }

        // ---- list entries

        [Fact]
        public void ShopItem_PadsCost_AndNeedsMoreThanCost()
        {
            GameObject available = new GameObject("A"), unavailable = new GameObject("U");
            var cost = Add<Text>();
            var item = Add<ShopItem>(("itemName", Add<TextMeshProUGUI>()), ("costAvailableText", cost), ("costUnavailableText", Add<Text>()),
                ("image", Add<Image>()), ("costAvailableParent", available), ("costUnavailableParent", unavailable));

            // The cost is padded to four digits, so 42 reads "0042".
            item.Set("Gun", 42, true, ItemType.Default, null, null, false);
            Assert.Equal("0042", cost.text);
            Assert.True(available.activeSelf);
            // With 42 passed in for a 42 cost, the shop item is expected to turn unavailable, so
            // it needs more than the cost.
            item.UpdateCost(42);
            Assert.False(available.activeSelf);
            Assert.True(unavailable.activeSelf);
        }

        [Fact]
        public void SelectChallenge_ToggleEntrySelectsAndDeselects()
        {
            var calls = new List<string>();
            var entry = Add<SelectChallenge>(("_challengeDesc", Add<TextMeshProUGUI>()), ("isToggle", true), ("onSelect", Listen(calls, "select")), ("onDeselect", Listen(calls, "deselect")));
            // In toggle mode a second select deselects; the focus between them changes neither the
            // state nor the event order.
            entry.OnSelect();
            entry.OnFocus();
            entry.OnSelect();
            Assert.Equal(new[] { "select", "deselect" }, calls);
            Assert.False(entry.IsSelected());
        }

        [Fact]
        public void SelectItem_UnfocusOnlyAfterFocus_SelectTurnsHoverCheckOff()
        {
            var calls = new List<string>();
            var item = Entry<SelectItem>().GetComponent<SelectItem>();
            // The CheckMouseOver on the item is expected to be switched off while the item is
            // selected and back on when it is deselected.
            var check = item.gameObject.AddComponent<CheckMouseOver>();
            item.Set("A", () => calls.Add("click"), () => calls.Add("focus"), () => calls.Add("unfocus"));
            // The first unfocus comes before any focus and is expected to be ignored.
            item.OnUnFocus();
            item.OnFocus();
            item.OnUnFocus();
            item.Click();
            item.OnSelect();
            Assert.False(check.enabled);
            item.OnDeselect();
            Assert.True(check.enabled);
            Assert.Equal(new[] { "focus", "unfocus", "click" }, calls);
        }

        [Fact]
        public void InventoryItem_PadsCost()
        {
            var cost = Add<Text>();
            GameObject available = new GameObject("A"), unavailable = new GameObject("U");
            var item = Add<InventoryItem>(("itemName", Add<TextMeshProUGUI>()), ("itemDesc", Add<TextMeshProUGUI>()), ("itemDescLong", Add<TextMeshProUGUI>()),
                ("costAvailableText", cost), ("costUnavailableText", Add<Text>()), ("image", Add<Image>()),
                ("costAvailableParent", available), ("costUnavailableParent", unavailable));
            // The cost 50 reads "0050", and the false argument starts the item as unavailable.
            item.Set("Vest", "Armor", 50, false, null, null);
            Assert.Equal("0050", cost.text);
            Assert.True(unavailable.activeSelf);
            Assert.False(available.activeSelf);

            // Here 50 passed in for a 50 cost makes the inventory item available.
            item.UpdateCost(50);
            Assert.True(available.activeSelf);
            Assert.False(unavailable.activeSelf);
        }

        // ---- combo colours and the level timer

        [Fact]
        public void Combo_PointsKeepTheirOwnUnitColour()
        {
            Text points = Add<Text>(), pts = Add<Text>();
            points.color = Color.red;
            // The unit text starts blue with zero alpha.
            pts.color = new Color(0f, 0f, 1f, 0f);
            var setter = Add<ComboUISetter>(("main", new GameObject("Main")), ("numberText", Add<Text>()), ("pointsText", points), ("ptsText", pts),
                ("comboPointsText", Add<Text>()), ("comboPtsText", Add<Text>()), ("comboRect", Content()), ("pointsRect", Content()),
                ("comboPart", new GameObject("Combo")), ("pointsPart", new GameObject("Points")));
            setter.ShowPoints(120);
            EngineLoop.Step();
            Assert.Equal("120", points.text);
            // After points are shown the unit text is expected to be fully opaque blue: its colour
            // kept and its alpha set to 1.
            Assert.Equal(Color.blue, pts.color);
        }

        [Fact]
        public void LevelTimer_StoppedTimerCanStartAgain()
        {
            var seconds = new List<int>();
            var onSet = new IntUnityEvent();
            onSet.AddListener(seconds.Add);
            // No start time or text is wired, so only tick events are counted.
            var timer = Add<UITimer>(("onTimerCounterSet", onSet));
            EngineLoop.Step();
            // After stopping, one step lets any last tick land before the count is taken; a
            // further step must add nothing.
            timer.StopTimer();
            EngineLoop.Step();
            int count = seconds.Count;
            EngineLoop.Step();
            Assert.Equal(count, seconds.Count);
            // Starting again is expected to resume ticking within one frame.
            timer.StartTimerIfNotRunning();
            EngineLoop.Step();
            Assert.True(seconds.Count > count);
        }

        // ---- version text

        [Fact]
        public void VersionText_ShowsEarlyAccessAndVersion_PositionSetterMovesOnlyX()
        {
            LocalizationManager.AddTerm("en", "EARLY_ACCESS", "<EARLY_ACCESS>");
            // The expected text is the EARLY_ACCESS translation, " - ver. " and the application
            // version.
            Application.version = "0.9.1";
            var text = Add<Text>();
            Add<VersionTextSetter>(("_text", text));
            EngineLoop.Step();
            Assert.Equal("<EARLY_ACCESS> - ver. 0.9.1", text.text);
            // The setter is built with Ui so its transform is a RectTransform whose anchored
            // position can be set and read.
            var mover = Ui<RectTransformPositionSetter>();
            ((RectTransform)mover.transform).anchoredPosition = new Vector2(1f, 7f);
            // Set(40) is expected to change only x, so y keeps 7.
            mover.Set(40);
            Assert.Equal(new Vector2(40f, 7f), ((RectTransform)mover.transform).anchoredPosition);
        }
    }
}
