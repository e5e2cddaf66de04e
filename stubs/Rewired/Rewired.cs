// Stand-in for Rewired: players, actions, controllers and their maps. No devices are read: the host
// presses actions on a player or elements on a controller, and the maps turn element presses into actions.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }
    public enum Pole { Positive, Negative }
    public enum AxisRange { Full, Positive, Negative }

    public struct ControllerIdentifier
    {
        public Guid hardwareTypeGuid;
        public ControllerType controllerType;
    }

    public class ControllerStatusChangedEventArgs
    {
        public ControllerStatusChangedEventArgs(Controller controller) { this.controller = controller; }
        public Controller controller { get; }
    }

    public static class ReInput
    {
        static readonly Dictionary<string, int> s_Actions = new Dictionary<string, int>();

        static ReInput() { EngineLoop.ResetHook += Reset; Reset(); }

        static void Reset()
        {
            // Rewired's own ReInput.isReady is read-only and false until its input manager has
            // initialised, but here it starts true on every reset.
            isReady = true;
            s_Actions.Clear();
            players = new PlayerHelper();
            controllers = new ControllerHelper();
            userDataStore = new UserDataStore_PlayerPrefs();
            ControllerConnectedEvent = ControllerDisconnectedEvent = null;
        }

        /// <summary>Host side: settable; the input manager counts as initialised unless the host says otherwise.</summary>
        public static bool isReady { get; set; }
        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }
        public static UserDataStore_PlayerPrefs userDataStore { get; private set; }
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>Host side: names an action, as the input manager's data does.</summary>
        public static void AddAction(int id, string name) => s_Actions[name] = id;
        internal static int ActionId(string name) => s_Actions.TryGetValue(name, out int id) ? id : -1;

        /// <summary>Host side: plugs a joystick in; it is assigned to the first player.</summary>
        public static void ConnectJoystick(Joystick joystick)
        {
            controllers.m_Joysticks.Add(joystick);
            players.GetPlayer(0).controllers.m_Joysticks.Add(joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
        }

        /// <summary>Host side: unplugs a joystick; its maps leave every player.</summary>
        public static void DisconnectJoystick(Joystick joystick)
        {
            controllers.m_Joysticks.Remove(joystick);
            foreach (var player in players.m_Players)
            {
                player.controllers.m_Joysticks.Remove(joystick);
                player.controllers.maps.m_Maps.RemoveAll(m => m.controllerType == ControllerType.Joystick && m.controllerId == joystick.id);
            }
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
        }

        public sealed class PlayerHelper
        {
            internal readonly List<Player> m_Players = new List<Player> { new Player(0) };
            public Player GetPlayer(int playerId) => m_Players.FirstOrDefault(p => p.id == playerId);
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> m_Joysticks = new List<Joystick>();
            internal Controller m_LastActive;
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();

            internal Controller Find(ControllerType type, int id) => type == ControllerType.Keyboard ? Keyboard
                : type == ControllerType.Mouse ? (Controller)Mouse : m_Joysticks.FirstOrDefault(j => j.id == id);
        }
    }

    public class Player
    {
        readonly Dictionary<int, int> m_DownAt = new Dictionary<int, int>(), m_UpAt = new Dictionary<int, int>();
        readonly Dictionary<int, float> m_Axes = new Dictionary<int, float>();

        public Player(int id) { this.id = id; }

        public int id { get; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        /// <summary>Host side: presses or releases an action's button; a press counts as "down" in the current frame.</summary>
        public void SetButton(int actionId, bool pressed)
        {
            if (pressed == m_DownAt.ContainsKey(actionId)) return;
            if (pressed) m_DownAt[actionId] = Time.frameCount;
            else { m_DownAt.Remove(actionId); m_UpAt[actionId] = Time.frameCount; }
        }

        /// <summary>Host side: sets an axis action's value (-1..1).</summary>
        public void SetAxis(int actionId, float value) => m_Axes[actionId] = value;

        IEnumerable<(Controller controller, ActionElementMap map)> Bound(int actionId) =>
            controllers.maps.m_Maps.Where(m => m.enabled).SelectMany(m => m.AllMaps.Where(a => a.actionId == actionId)
                .Select(a => (ReInput.controllers.Find(m.controllerType, m.controllerId), a))).Where(b => b.Item1 != null);

        public bool GetButtonDown(int actionId) => m_DownAt.TryGetValue(actionId, out int frame) && frame == Time.frameCount
            || Bound(actionId).Any(b => b.controller.GetButtonDown(b.map.elementIdentifierId));
        public bool GetButtonDown(string actionName) => GetButtonDown(ReInput.ActionId(actionName));
        public bool GetButtonUp(int actionId) => m_UpAt.TryGetValue(actionId, out int frame) && frame == Time.frameCount
            || Bound(actionId).Any(b => b.controller.GetButtonUp(b.map.elementIdentifierId));
        public bool GetButton(int actionId) => m_DownAt.ContainsKey(actionId) || Bound(actionId).Any(b => b.controller.GetButton(b.map.elementIdentifierId));

        public bool GetAnyButtonDown() => m_DownAt.Values.Contains(Time.frameCount)
            || controllers.maps.m_Maps.Where(m => m.enabled).Any(m => m.AllMaps.Any(a =>
                ReInput.controllers.Find(m.controllerType, m.controllerId)?.GetButtonDown(a.elementIdentifierId) == true));

        /// <summary>
        /// Each held bound button adds a full 1 or -1 in the same frame, and the sum is clamped,
        /// with none of the gravity and sensitivity smoothing Rewired applies to digital axes.
        /// </summary>
        public float GetAxis(int actionId)
        {
            float value = m_Axes.TryGetValue(actionId, out float v) ? v : 0f;
            foreach (var (controller, map) in Bound(actionId))
                if (controller.GetButton(map.elementIdentifierId)) value += map.axisContribution == Pole.Positive ? 1f : -1f;
            return Mathf.Clamp(value, -1f, 1f);
        }

        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));

        /// <summary>
        /// Unlike Rewired, where a player's GetLastActiveController reports that player's own last
        /// active controller, this helper returns the one controller shared by all players.
        /// </summary>
        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> m_Joysticks = new List<Joystick>();
            public Keyboard Keyboard => ReInput.controllers.Keyboard;
            public IList<Joystick> Joysticks => m_Joysticks;
            /// <summary>The controller whose element was pressed last, or null before any press.</summary>
            public Controller GetLastActiveController() => ReInput.controllers.m_LastActive;
            public MapHelper maps { get; } = new MapHelper();
        }

        public sealed class MapHelper
        {
            internal readonly List<ControllerMap> m_Maps = new List<ControllerMap>();
            readonly List<ControllerMap> m_Defaults = new List<ControllerMap>();

            /// <summary>Host side: gives the player a map, as the input manager's data does; a copy is kept as its default.</summary>
            public void AddMap(ControllerMap map)
            {
                m_Maps.Add(map);
                m_Defaults.Add(map.Clone());
            }

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) =>
                m_Maps.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);

            public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType) => m_Maps.Where(m => m.controllerType == controllerType);

            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (var map in GetAllMaps(controllerType))
                    map.CopyFrom(m_Defaults.First(d => d.controllerType == controllerType && d.controllerId == map.controllerId && d.categoryId == map.categoryId && d.layoutId == map.layoutId));
            }

            /// <summary>Turns a map category on or off for this player's input.</summary>
            public void SetMapsEnabled(bool state, int categoryId)
            {
                foreach (var map in m_Maps) if (map.categoryId == categoryId) map.enabled = state;
            }
        }
    }
}
