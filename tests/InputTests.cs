/*
 * Checks the Rewired-driven input features: rebinding in the key bindings popup, any-key and click
 * handling, the virtual pointer over UI, key labels and glyphs, interaction prompts, tutorial
 * zones, saved bindings and the kick. The constructor gives player 0 a keyboard map (W, Space, E)
 * and a mouse map (FIRE), then boots input. It presses Q for one step so the keyboard becomes the
 * used controller. Tests push input through keyboard, mouse and player buttons and advance frames
 * with EngineLoop. Private serialized fields are set by name through Add and read back by
 * reflection through Field.
 */
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.UI;
using I2.Loc;
using Rewired;
using Rewired.Integration.UnityUI;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.SceneBuilder;
using static InputHelper;

namespace Game.Tests
{
    public class InputTests
    {
        readonly Player player;
        readonly Keyboard keyboard;
        readonly ControllerMap keyboardMap, mouseMap;
        readonly PlayerInputActionsVariable actions;
        /// <summary>
        /// Holds the controller the game treats as last used; the popup, binding text and hint
        /// checker all read it.
        /// </summary>
        readonly ControllerVariable controller = Asset<ControllerVariable>();

        // The input manager's data: the default keyboard and mouse maps of player 0.
        public InputTests()
        {
            NewScene();
            player = ReInput.players.GetPlayer(0);
            keyboard = ReInput.controllers.Keyboard;
            // Keyboard and mouse maps for controller id 0 in the Default category. Tests reset or
            // inspect them directly.
            keyboardMap = new ControllerMap(ControllerType.Keyboard, 0, (int)ActionCategory.Default);
            keyboardMap.CreateElementMap((int)ActionID.MOVE_Y, Pole.Positive, (int)KeyCode.W);
            keyboardMap.CreateElementMap((int)ActionID.JUMP, Pole.Positive, (int)KeyCode.Space);
            keyboardMap.CreateElementMap((int)ActionID.ACTION, Pole.Positive, (int)KeyCode.E);
            mouseMap = new ControllerMap(ControllerType.Mouse, 0, (int)ActionCategory.Default);
            // FIRE is on mouse element 0. The FIRE rebind test expects this binding to leave the
            // mouse map.
            mouseMap.CreateElementMap((int)ActionID.FIRE, Pole.Positive, 0);
            player.controllers.maps.AddMap(keyboardMap);
            player.controllers.maps.AddMap(mouseMap);
            // The boot object hands the player over, and the keyboard once the player has used it.
            actions = BootInput(controller);
            // Q is bound to no action in these maps, so the press only changes the used
            // controller; releasing it keeps later steps from seeing a held key.
            keyboard.SetKey(KeyCode.Q, true);
            EngineLoop.Step();
            keyboard.SetKey(KeyCode.Q, false);
        }

        /// <summary>
        /// A popup row, where the "time" text shows the row's current binding label.
        /// </summary>
        static SaveItem Row(string name) => Add<SaveItem>(new GameObject(name),
            ("text", Add<Text>(new GameObject("text"))), ("time", Add<Text>(new GameObject("time"))), ("image", Add<Image>(new GameObject("image"))));

        /// <summary>
        /// Reads a non-public instance field by name. A wrong name makes GetField return null and
        /// the call throw, and a wrong T makes the cast throw.
        /// </summary>
        static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        static string RowText(SaveItem row) => Field<Text>(row, "time").text;

        (KeyBindingsPopupSetter popup, Dictionary<string, SaveItem> rows, Text device, IntVariable index, List<string> shown) KeyBindingsPopup()
        {
            // Every private SaveItem field on the popup gets its own row, keyed by field name
            // (e.g. "jumpButton", "inputDevice_left"), so a new SaveItem field gets a row
            // automatically.
            var names = typeof(KeyBindingsPopupSetter).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Where(f => f.FieldType == typeof(SaveItem)).Select(f => f.Name);
            var rows = names.ToDictionary(n => n, Row);
            var device = Add<Text>(new GameObject("device"));
            var index = Asset<IntVariable>();
            var fields = rows.Select(r => (r.Key, (object)r.Value)).Concat(new (string, object)[]
                { ("_PlayerInputActionsVariable", actions), ("_ControllerVariable", controller), ("inputText", device), ("inputDeviceIndex", index) });
            var popup = Add<KeyBindingsPopupSetter>(fields.ToArray());
            var shown = new List<string>();
            // Records each onShowGamepadButton raise so tests can check when the gamepad entry was
            // shown.
            Field<UnityEngine.Events.UnityEvent>(popup, "onShowGamepadButton").AddListener(() => shown.Add("gamepad"));
            // Set fills the rows for the current device before the tests read them.
            popup.Set();
            return (popup, rows, device, index, shown);
        }

        // ---- rebind a key

        [Fact]
        public void KeyBindingsPopup_RebindsJumpToTheNextKeyAndSavesIt()
        {
            var (_, rows, device, index, _) = KeyBindingsPopup();
            Assert.Equal(0, index.Value);
            Assert.Equal("KEYBOARD/MOUSE", device.text);
            Assert.Equal("[Space]", RowText(rows["jumpButton"]));

            // Clicking a row starts waiting for a new input and shows "..." meanwhile.
            rows["jumpButton"].Click();
            Assert.Equal("...", RowText(rows["jumpButton"]));
            // The key comes 0.2 s into the wait. The timeout test shows a key at 4.5 s is too
            // late.
            EngineLoop.Run(0.2f);
            keyboard.SetKey(KeyCode.J, true);
            EngineLoop.Step();

            Assert.Equal("[J]", RowText(rows["jumpButton"]));
            Assert.Equal(KeyCode.J, GetActionElementMapForController(player, ActionID.JUMP, keyboard).keyCode);
            // Resetting to defaults and then loading the saved player data must bring back J,
            // which shows the rebind was saved, not just applied.
            player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            LoadPlayerDataNow(player);
            Assert.Equal(KeyCode.J, GetActionElementMapForController(player, ActionID.JUMP, keyboard).keyCode);
        }

        [Fact]
        public void KeyBindingsPopup_NoKeyWithinTheTimeoutLeavesTheRowsUnchanged()
        {
            var (_, rows, _, _, _) = KeyBindingsPopup();
            rows["jumpButton"].Click();
            // After 4.5 s the wait has ended, so J is ignored and both the label and the binding
            // stay Space.
            EngineLoop.Run(4.5f);
            keyboard.SetKey(KeyCode.J, true);
            EngineLoop.Step();
            Assert.Equal("[Space]", RowText(rows["jumpButton"]));
            Assert.Equal(KeyCode.Space, GetActionElementMapForController(player, ActionID.JUMP, keyboard).keyCode);
        }

        [Fact]
        public void KeyBindingsPopup_FireMovedFromMouseToKeyboardLeavesTheMouse()
        {
            var (_, rows, _, _, _) = KeyBindingsPopup();
            rows["attackButton"].Click();
            EngineLoop.Run(0.2f);
            keyboard.SetKey(KeyCode.F, true);
            EngineLoop.Step();
            // Binding FIRE to F removes it from the mouse map entirely and leaves exactly one FIRE
            // element on the keyboard.
            Assert.Empty(mouseMap.AllMaps);
            Assert.Equal(KeyCode.F, keyboardMap.AllMaps.Single(m => m.actionId == (int)ActionID.FIRE).keyCode);
        }

        [Fact]
        public void KeyBindingsPopup_DeviceArrowsWrapAndADisconnectStopsTheRebind()
        {
            var (_, rows, device, index, shown) = KeyBindingsPopup();
            // From index 0 the left arrow wraps to 4, the Xbox One controller entry, and raises
            // onShowGamepadButton. From 4 the right arrow wraps back to 0.
            rows["inputDevice_left"].Click();
            Assert.Equal(4, index.Value);
            Assert.Equal("XBOXONE CONTROLLER", device.text);
            Assert.Equal(new[] { "gamepad" }, shown);
            rows["inputDevice_right"].Click();
            Assert.Equal(0, index.Value);

            // A joystick with a JUMP map on button 0, so the pad entry has a binding to show.
            var guid = new System.Guid("19002688-7406-4f4a-8340-8d25335406c8");
            var pad = new Joystick(3, guid);
            var padMap = new ControllerMap(ControllerType.Joystick, 3, (int)ActionCategory.Default, 0, guid);
            padMap.CreateElementMap((int)ActionID.JUMP, Pole.Positive, 0);
            player.controllers.maps.AddMap(padMap);
            ReInput.ConnectJoystick(pad);
            // Connecting the pad leaves the selected entry at 4. The next step refreshes the rows
            // to "[Button 0]".
            Assert.Equal(4, index.Value);
            EngineLoop.Step();
            Assert.Equal("[Button 0]", RowText(rows["jumpButton"]));
            rows["jumpButton"].Click();
            EngineLoop.Run(0.2f);
            // Disconnecting during a rebind clears the label and leaves the player with no
            // joystick maps.
            ReInput.DisconnectJoystick(pad);
            EngineLoop.Step();
            Assert.Equal("", RowText(rows["jumpButton"]));
            Assert.Empty(player.controllers.maps.GetAllMaps(ControllerType.Joystick));
        }

        [Fact]
        public void KeyBindingsPopup_ARowOfAPadTypeNotConnectedRestoresTheRows()
        {
            var (_, rows, _, _, _) = KeyBindingsPopup();
            // The pad entry is selected with no pad connected. The wait starts ("...") but by 0.2
            // s the label is cleared.
            rows["inputDevice_left"].Click();
            rows["jumpButton"].Click();
            Assert.Equal("...", RowText(rows["jumpButton"]));
            EngineLoop.Run(0.2f);
            Assert.Equal("", RowText(rows["jumpButton"]));
        }

        // ---- press any key

        [Fact]
        public void AnyKey_FiresOnceAndNotWhenABlockingButtonIsDown()
        {
            int hits = 0;
            // JUMP is set as a blocking action and ACTION as a counting one.
            var logic = Add<AnyKeyLogic>(("_PlayerInputActionsVariable", actions), ("disableButtonActions", new List<ActionID> { ActionID.JUMP }),
                ("buttonActions", new List<ActionID> { ActionID.ACTION }));
            Field<UnityEngine.Events.UnityEvent>(logic, "onAnyKeyHit").AddListener(() => hits++);
            // E is bound to ACTION, so one hit.
            keyboard.SetKey(KeyCode.E, true);
            EngineLoop.Step();
            Assert.Equal(1, hits);
            // E is still held here too. With Space (JUMP) down, the count must stay at 1.
            keyboard.SetKey(KeyCode.Space, true);
            keyboard.SetKey(KeyCode.Q, true);
            EngineLoop.Step();
            Assert.Equal(1, hits);
        }

        [Fact]
        public void ClickToContinue_TapsOnTheLeftMouseButton()
        {
            var handler = Add<InputClickHidePrefabHandler>();
            int taps = 0;
            handler.onTap.AddListener(() => taps++);
            // Only the left button (index 0) counts as a tap; the press of button 1 before it adds
            // nothing.
            ReInput.controllers.Mouse.SetButton(1, true);
            EngineLoop.Step();
            ReInput.controllers.Mouse.SetButton(0, true);
            EngineLoop.Step();
            Assert.Equal(1, taps);
        }

        // ---- virtual pointer over UI

        [Fact]
        public void PointerOverButton_EntersOnceAndClicksOnTheSelectAction()
        {
            // An EventSystem driven by Rewired's input module, so the virtual pointer of player 0
            // does the hovering.
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            var module = events.AddComponent<RewiredStandaloneInputModule>();
            var root = new GameObject("Button");
            root.AddComponent<RectTransform>();
            int clicks = 0, overs = 0;
            root.AddComponent<UIButton>().OnClick.AddListener(() => clicks++);
            var check = Add<CheckMouseOver>(root);
            Field<UnityEngine.Events.UnityEvent>(check, "onPointerOver").AddListener(() => overs++);
            var label = new GameObject("Label");
            // With the default centered pivot, the 200x50 image at (500, 300) covers x 400–600 and
            // y 275–325, so the pointer at (520, 310) is inside it.
            label.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
            label.AddComponent<Image>();
            label.transform.SetParent(root.transform);
            label.transform.position = new Vector3(500, 300);

            module.PlayerMice[0].screenPosition = new Vector2(520, 310);
            // Two frames over the button must still give one pointer-over, so it fires on entry
            // and not every frame.
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal(1, overs);
            // Pressing player button 26 while hovering clicks the button once.
            player.SetButton(26, true);
            EngineLoop.Step();
            Assert.Equal(1, clicks);

            // With the pointer moved to (0, 0), outside the image, a fresh release and press must
            // not click.
            module.PlayerMice[0].screenPosition = new Vector2(0, 0);
            player.SetButton(26, false);
            EngineLoop.Step();
            player.SetButton(26, true);
            EngineLoop.Step();
            Assert.Equal(1, clicks);
        }

        // ---- glyph or key label

        [Fact]
        public void BindingText_ShowsTheKeyNameWithoutAGlyphAndTheGlyphWhenThereIsOne()
        {
            // With an empty glyph database, the label is the key name "E" and the glyph image is
            // hidden.
            var glyphs = Asset<GlyphsDatabase>();
            var text = Add<Text>(new GameObject("text"));
            var glyph = Add<Image>(new GameObject("glyph"));
            Add<InputBindingTextSetter>(("_ControllerVariable", controller), ("_PlayerInputActionsVariable", actions), ("_text", text),
                ("_glyph", glyph), ("_actionID", ActionID.ACTION), ("glyphsDatabase", glyphs));
            EngineLoop.Step();
            Assert.Equal("E", text.text);
            Assert.False(glyph.gameObject.activeSelf);

            var sprite = new Sprite();
            // A keyboard table now has a sprite for E. Pressing mouse button 1 makes the mouse the
            // used controller.
            glyphs.tables.Add(new GlyphTable { glyphDevice = GlyphType.Keyboard, glyphs = new List<SingleGlyph> { new SingleGlyph { elementID = (int)KeyCode.E, poles = new List<PoleGlyph>(), sprite = sprite } } });
            ReInput.controllers.Mouse.SetButton(1, true);
            EngineLoop.Step();
            Assert.Same(ReInput.controllers.Mouse, controller.Value);
            // The controller changed on the previous step, and the display refreshes on this one:
            // empty text, with the glyph shown using the sprite.
            EngineLoop.Step();
            Assert.Equal("", text.text);
            Assert.Same(sprite, glyph.sprite);
            Assert.True(glyph.gameObject.activeSelf);
        }

        // ---- interaction prompt text

        [Fact]
        public void HintText_FillsTheLevelRequirementAndTheKeyName()
        {
            // The terms registered here produce the expected strings after the checker upper-cases
            // them.
            LocalizationManager.CurrentLanguageCode = "en";
            LocalizationManager.AddTerm("en", "REQUIRED_LEVEL", "Requires level {0}");
            LocalizationManager.AddTerm("en", "Tutorial/OPEN", "Open [{0}]");
            var text = Add<TextMeshProUGUI>(new GameObject("text"));
            var checker = Add<HintsTextChecker>(("controllerVariable", controller), ("_playerInputActionsVariable", actions), ("text", text),
                ("displayGlyph", Add<Image>(new GameObject("glyph"))), ("glyphParent", new GameObject("glyphParent")));

            // With no input action, {0} is filled with requiredLevel (5) and the text is centered.
            checker.SetData(new InputBindingData { inputAction = ActionID.NONE, key = "REQUIRED_LEVEL", requiredLevel = 5 });
            Assert.Equal("REQUIRES LEVEL 5", text.text);
            Assert.Equal(TextAlignmentOptions.Center, text.alignment);
            // With an action, {0} is filled with its key name, E from the keyboard map.
            checker.SetData(new InputBindingData { inputAction = ActionID.ACTION, key = "Tutorial/OPEN" });
            Assert.Equal("OPEN [E]", text.text);
            // null clears the text.
            checker.SetData(null);
            Assert.Equal("", text.text);
        }

        [Fact]
        public void InteractionRay_BelowTheRequiredLevelShowsTheRequirementAndDoesNotUse()
        {
            // The lever sits on the layer named "Action", one unit in front of the camera, so the
            // interaction ray can hit it.
            LayerMask.SetLayerName(12, "Action");
            var hub = Asset<HUBDataVariable>();
            hub.Value = new GameData.HubSaveData { vitalityLevel = 1 };
            var shown = new List<InputBindingData>();
            var onShow = Asset<InputBindingEvent>();
            onShow.AddListener(shown.Add);
            var eyes = new GameObject("eyes").AddComponent<Camera>();
            Add<InteractAction>(("cam", eyes), ("onActionShow", onShow), ("_PlayerInputActionsVariable", actions), ("_hubDataVariable", hub),
                ("actionText", Add<TextMeshProUGUI>(new GameObject("text"))));
            var lever = Add<LevelObjecLeaver>(("_RequiredPlayerLevel", 5));
            lever.gameObject.AddComponent<BoxCollider>();
            lever.gameObject.layer = 12;
            lever.transform.position = Vector3.forward;
            lever.SetIsInRange(true);

            EngineLoop.Step();
            // At vitalityLevel 1 with required level 5, the prompt shows the requirement, and
            // pressing ACTION does not interact.
            Assert.Equal((ActionID.NONE, "REQUIRED_LEVEL", 5), (shown.Last().inputAction, shown.Last().key, shown.Last().requiredLevel));
            player.SetButton((int)ActionID.ACTION, true);
            EngineLoop.Step();
            Assert.False(lever.WasInteracted);
            // The button is released and pressed again so a new press is seen. With vitalityLevel
            // 4 the same lever interacts.
            hub.Value.vitalityLevel = 4;
            player.SetButton((int)ActionID.ACTION, false);
            EngineLoop.Step();
            player.SetButton((int)ActionID.ACTION, true);
            EngineLoop.Step();
            Assert.True(lever.WasInteracted);
        }

        // ---- tutorial hint zone

        [Fact]
        public void TutorialZone_RaisesItsHintForThePlayerLayerOnly()
        {
            // Only a body on the layer named "ThirdPerson" should trigger the zone. The crate, on
            // the default layer, enters first and must raise nothing.
            LayerMask.SetLayerName(9, "ThirdPerson");
            var hints = new List<TutorialHintData>();
            var zone = Add<TutorialObject>(("_TutorialKey", "Tutorial/JUMP"), ("_ActionID", ActionID.JUMP));
            zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            Field<TutorialHintDataUnityEvent>(zone, "_OnTutorialDataEventTrigger").AddListener(hints.Add);
            var other = new GameObject("Crate");
            other.AddComponent<BoxCollider>();
            other.AddComponent<Rigidbody>();
            EngineLoop.Step();
            var body = new GameObject("Player") { layer = 9 };
            body.AddComponent<BoxCollider>();
            body.AddComponent<Rigidbody>();
            EngineLoop.Step();
            // Exactly one hint, raised by the player body, carrying the zone's key and action.
            Assert.Equal(("Tutorial/JUMP", ActionID.JUMP), (hints.Single().LocKey, hints.Single().ActionID));
        }

        // ---- saved bindings

        [Fact]
        public void SavedBindings_LoadWhenReadyAndAgainWhenAPadConnects()
        {
            // Rebinds JUMP to K and saves it, then resets the keyboard to defaults so only a load
            // can bring K back.
            keyboardMap.DeleteElementMap(keyboardMap.AllMaps.Single(m => m.actionId == (int)ActionID.JUMP).id);
            keyboardMap.CreateElementMap((int)ActionID.JUMP, Pole.Positive, (int)KeyCode.K);
            SavePlayerDataNow(player);
            player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            // While Rewired is not ready, nothing is loaded and JUMP stays Space. Once ready, the
            // next step loads K.
            ReInput.isReady = false;
            Add<PlayerPrefsRewired>();
            EngineLoop.Step();
            Assert.Equal(KeyCode.Space, GetActionElementMapForController(player, ActionID.JUMP, keyboard).keyCode);
            ReInput.isReady = true;
            EngineLoop.Step();
            Assert.Equal(KeyCode.K, GetActionElementMapForController(player, ActionID.JUMP, keyboard).keyCode);

            // Defaults again, then a joystick connects. The connect triggers another load, so K is
            // back without a step.
            player.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
            ReInput.ConnectJoystick(new Joystick(1, System.Guid.Empty));
            Assert.Equal(KeyCode.K, GetActionElementMapForController(player, ActionID.JUMP, keyboard).keyCode);
        }

        // ---- the player's kick

        [Fact]
        public void Kick_SpendsStaminaAndHurtsWhatIsInFrontOnce()
        {
            // Stamina starts at 100. The "dino" target is 2 units ahead of the eyes at the origin.
            var stamina = Asset<FloatVariable>();
            stamina.Value = 100;
            var hub = Asset<HUBDataVariable>();
            hub.Value = new GameData.HubSaveData();
            var foot = new GameObject("foot").AddComponent<Animator>();
            int attacks = 0, hits = 0;
            var kick = Add<FootController>(("_CameraRaySpawn", new GameObject("eyes")), ("_PlayerInputActionsVariable", actions), ("_hubDataVariable", hub),
                ("footKickStamina", stamina), ("kickDamage", 25f), ("footAnimator", foot));
            kick.onAttack.AddListener(() => attacks++);
            kick.onHit.AddListener(() => hits++);
            var dino = Add<TalnoDex.Scripts.Health>(new GameObject("dino"));
            dino.gameObject.AddComponent<BoxCollider>();
            dino.transform.position = new Vector3(0, 0, 2);

            // One kick press uses all the stamina (down to 0), raises onAttack once and uses the
            // animator's FootHit parameter.
            player.SetButton((int)ActionID.KICK, true);
            EngineLoop.Step();
            Assert.Equal((0f, 1), (stamina.Value, attacks));
            Assert.Contains(foot.parameters, p => p.nameHash == Animator.StringToHash("FootHit"));
            // Two Hit calls for one kick deal 25 damage only once: health 75, one hit.
            kick.Hit();
            kick.Hit();
            Assert.Equal((75f, 1), (dino.HealthCount, hits));

            // Release and press again, with stamina at 0. The test expects no second attack.
            player.SetButton((int)ActionID.KICK, false);
            EngineLoop.Step();
            player.SetButton((int)ActionID.KICK, true);
            EngineLoop.Step();
            Assert.Equal(1, attacks);
        }
    }
}
