/*
 * Tests menu-side components in a fresh scene: the popup proxy and popup-queue listeners, the
 * early-access analytics setter, the death camera and the main-menu helpers. Each test builds
 * objects through the SceneBuilder helpers, sometimes setting private fields by name. It then
 * drives them by direct calls or EngineLoop.Step and checks the popup queue, recorded analytics
 * events, camera, cursor or application state. xUnit creates a new instance for each test, so the
 * constructor's scene and settings setup runs before every test.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.UI;
using I2.Loc;
using ScriptableObjectArchitecture;
using Solitaire.DoozyUIExtensions;
using Unity.Services.Analytics;
using UnityEngine;
using Xunit;
using static Game.Tests.SceneBuilder;

namespace Game.Tests
{
    public class MenuTests
    {
        public MenuTests()
        {
            NewScene();
            StartSettingsStore();
        }

        /// <summary>
        /// Registers a prefab under a name so the proxy can find it by that name. By default it is
        /// queued and refuses duplicates, which the duplicate test relies on for Save.
        /// </summary>
        static UIPopup RegisterPopup(string name, bool queued = true, bool duplicates = false)
        {
            var prefab = new GameObject(name).AddComponent<UIPopup>();
            prefab.AddToPopupQueue = queued;
            prefab.DuplicatesAllowedInQueue = duplicates;
            UIPopup.Register(name, prefab);
            return prefab;
        }

        /// <summary>
        /// The name also prefixes the localisation key, so L1 gets L1_KEY. The analytics test
        /// stores its timer preferences under keys that begin with this name.
        /// </summary>
        static LevelInfo Level(string name)
        {
            var level = Asset<LevelInfo>();
            level.name = level.levelName = name;
            level.levelNameKey = name + "_KEY";
            return level;
        }

        /// <summary>
        /// Wraps each level in argument order, so with no levels the episode gets an empty list.
        /// </summary>
        static EpisodeInfo Episode(string name, params LevelInfo[] levels)
        {
            var episode = Asset<EpisodeInfo>();
            episode.episodeName = name;
            episode.episodeNameKey = name + "_KEY";
            episode.levels = levels.Select(l => new EpisodeInfo.LevelInfoWrapper { level = l }).ToList();
            return episode;
        }

        // ---- popup proxy and popup-queue reactions

        [Fact]
        public void Proxy_ShowsNamedPopupThroughQueue_AndOnlyHidesWhenDisabled()
        {
            RegisterPopup("Pause");
            var proxy = Add<DoozyUIPopupProxy>();

            // Because the popup is queued, showing it makes it both the only visible popup and the
            // queue's current popup.
            proxy.ShowPopup("Pause");

            var shown = Assert.Single(UIPopup.VisiblePopups);
            Assert.Equal("Pause", shown.PopupName);
            Assert.Same(shown, UIPopupManager.CurrentVisibleQueuePopup);
            // After the proxy is disabled, the next show is ignored, so exactly one popup stays
            // visible, but the later hide still works.
            proxy.SetEnableState(false);
            proxy.ShowPopup("Pause");
            Assert.Single(UIPopup.VisiblePopups);
            proxy.HidePopup("Pause");
            Assert.Empty(UIPopup.VisiblePopups);
            Assert.True(UIPopupManager.QueueIsEmpty);
        }

        [Fact]
        public void Proxy_DropsSecondCopyOfQueuedPopup_UnlessDuplicatesAllowed()
        {
            RegisterPopup("Save");
            RegisterPopup("Note", duplicates: true);
            var proxy = Add<DoozyUIPopupProxy>();

            proxy.ShowPopup("Save");
            proxy.ShowPopup("Save");
            proxy.ShowPopup("Note");
            proxy.ShowPopup("Note");

            // Save refuses duplicates and Note allows them, so four requests leave three queue
            // entries.
            Assert.Equal(3, UIPopupManager.PopupQueue.Count);
            Assert.Equal(new[] { "Save", "Note", "Note" }, UIPopupManager.PopupQueue.Select(d => d.Popup.PopupName));
            // Hiding the current popup, Save, advances the queue to the next entry, Note.
            UIPopupManager.CurrentVisibleQueuePopup.Hide(false);
            Assert.Equal("Note", UIPopupManager.CurrentVisibleQueuePopup.PopupName);
            proxy.ClearQueueAfterCurrentPopup();
            Assert.True(UIPopupManager.QueueIsEmpty);
        }

        [Fact]
        public void QueueUpdater_TellsWhichPopupsAreVisible_AndDestroyClearEmptiesQueue()
        {
            RegisterPopup("Map");
            RegisterPopup("Other", queued: false);
            // Only Map counts as a checked popup and nothing is ignored.
            var updater = Add<UIObjectPopupQueueUpdater>(("checkPopupNames", new List<string> { "Map" }), ("ignorePopupNames", new List<string>()));
            var calls = new List<string>();
            // Each injected event appends its tag to calls, so both which reactions fire and their
            // order can be asserted.
            EngineLoop.SetField(updater, "m_OnQueueEmptyAction", Listen(calls, "empty"));
            EngineLoop.SetField(updater, "m_OnOtherPopupVisible", Listen(calls, "other"));
            EngineLoop.SetField(updater, "m_OnCheckPopupVisible", Listen(calls, "check"));
            var proxy = Add<DoozyUIPopupProxy>();

            proxy.ShowPopup("Map");
            proxy.ShowPopup("Other");
            proxy.HidePopup("Other");
            proxy.HidePopup("Map");
            // Trace: showing Map fires check, and showing the unqueued Other fires other. Hiding
            // Other leaves Map visible, so check fires again. Hiding Map empties the queue, which
            // fires empty.
            Assert.Equal(new[] { "check", "other", "check", "empty" }, calls);

            proxy.ShowPopup("Map");
            proxy.ShowPopup("Map2");
            var clear = Add<PopupOnDestroyClear>();
            Object.Destroy(clear.gameObject);
            // The destroy only takes effect during the step, so the queue is checked afterwards.
            EngineLoop.Step();
            Assert.True(UIPopupManager.QueueIsEmpty);
            Assert.Null(UIPopupManager.CurrentVisibleQueuePopup);
        }

        /// <summary>
        /// Invoking the returned event records the given name in calls.
        /// </summary>
        static UnityEngine.Events.UnityEvent Listen(List<string> calls, string name)
        {
            var e = new UnityEngine.Events.UnityEvent();
            e.AddListener(() => calls.Add(name));
            return e;
        }

        // ---- gameplay analytics

        [Fact]
        public void EarlyAccessPopup_SendsSummedLevelTimes_OnceServicesRun()
        {
            var database = Asset<EpisodesDatabase>();
            database.items = new List<EpisodeInfo> { Episode("E1", Level("L1")) };
            FBPP.SetInt("L1_levelTimerFirstTime", 100);
            FBPP.SetInt("L1_levelTimer", 80);

            Add<EarlyAccessPopupSetter>(("_database", database));
            EngineLoop.Step();
            // With no Analytics component in the scene, a step records no event.
            Assert.Empty(AnalyticsService.Instance.RecordedEvents);

            Add<Analytics>();
            Add<EarlyAccessPopupSetter>(("_database", database));
            EngineLoop.Step();

            var e = (CustomEvent)Assert.Single(AnalyticsService.Instance.RecordedEvents);
            Assert.Equal("earlyAccess1FinishedEvent", e.Name);
            // Each total sums a stored timer over the episode's levels. With one level at 100
            // first-time and 80 fastest, the totals are 100 and 80.
            Assert.Equal(100, e.Parameters["earlyAccess1_totalFirstTimes"]);
            Assert.Equal(80, e.Parameters["earlyAccess1_totalFastestTimes"]);
        }

        // ---- death view

        [Fact]
        public void DeathCamera_TakesMainTag_AndFreesCursor()
        {
            var oldCam = new GameObject("Cam").AddComponent<Camera>();
            oldCam.tag = "MainCamera";
            var deathCam = new GameObject("DeathCam").AddComponent<Camera>();
            var sound = new GameObject("DeathSound");
            sound.SetActive(false);
            var calls = new List<string>();
            var controller = Add<DeathCameraController>(("deathCam", deathCam), ("DeathSound", sound), ("onDeath", Listen(calls, "death")));
            // The cursor is locked first so the test can see SetUnlocked release it.
            Cursor.lockState = CursorLockMode.Locked;

            controller.SetUnlocked();

            // SetUnlocked moves the MainCamera tag to the death camera, leaves the old camera
            // Untagged, activates the inactive sound and fires onDeath once.
            Assert.Same(deathCam, Camera.main);
            Assert.Equal("Untagged", oldCam.tag);
            Assert.True(sound.activeSelf);
            Assert.Equal(new[] { "death" }, calls);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }

        // ---- main-menu odds and ends

        [Fact]
        public void MainMenu_LinkOpensUrl_QuitQuits_MenuKeepsCursorFree()
        {
            Add<LinkController>(("Link", "https://example.org/news")).OnClick();
            Add<QuitGame>().Quit();
            Add<MenuSceneCursorUnlocker>();
            // The cursor is locked after the unlocker is added, so only the step can explain the
            // free, visible cursor asserted below.
            Cursor.lockState = CursorLockMode.Locked;
            EngineLoop.Step();

            Assert.Equal("https://example.org/news", Application.lastOpenedURL);
            Assert.True(Application.quitRequested);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
        }
    }
}
