// Stand-in for Rewired's controllers and controller maps: element presses set by the host, and maps
// binding elements to actions, one element map per binding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        readonly Dictionary<int, int> m_DownAt = new Dictionary<int, int>(), m_UpAt = new Dictionary<int, int>();

        public int id { get; protected set; }
        public abstract ControllerType type { get; }
        public Guid hardwareTypeGuid { get; protected set; }

        /// <summary>Host side: presses or releases an element (key or button) by its element identifier id.</summary>
        public void SetButton(int elementIdentifierId, bool pressed)
        {
            if (pressed == m_DownAt.ContainsKey(elementIdentifierId)) return;
            if (pressed) { m_DownAt[elementIdentifierId] = Time.frameCount; ReInput.controllers.m_LastActive = this; }
            else { m_DownAt.Remove(elementIdentifierId); m_UpAt[elementIdentifierId] = Time.frameCount; }
        }

        public bool GetButton(int elementIdentifierId) => m_DownAt.ContainsKey(elementIdentifierId);
        public bool GetButtonDown(int elementIdentifierId) => m_DownAt.TryGetValue(elementIdentifierId, out int f) && f == Time.frameCount;
        public bool GetButtonUp(int elementIdentifierId) => m_UpAt.TryGetValue(elementIdentifierId, out int f) && f == Time.frameCount;
        public bool GetAnyButtonDown() => m_DownAt.Values.Contains(Time.frameCount);
        internal int FirstButtonDown() => m_DownAt.Where(e => e.Value == Time.frameCount).Select(e => e.Key).DefaultIfEmpty(-1).First();

        /// <summary>
        /// Joysticks keep this default, so each of their elements is named "Button N" here; Rewired
        /// names the elements of recognized joysticks from their hardware definitions.
        /// </summary>
        internal virtual string ElementName(int elementIdentifierId) => "Button " + elementIdentifierId;
    }

    /// <summary>Keys are elements whose identifier id is their KeyCode.</summary>
    public sealed class Keyboard : Controller
    {
        public override ControllerType type => ControllerType.Keyboard;
        /// <summary>Host side: presses or releases a key.</summary>
        public void SetKey(KeyCode key, bool pressed) => SetButton((int)key, pressed);
        internal override string ElementName(int elementIdentifierId) => ((KeyCode)elementIdentifierId).ToString();
    }

    /// <summary>Buttons 0..2 are the left, right and middle buttons.</summary>
    public sealed class Mouse : Controller
    {
        public override ControllerType type => ControllerType.Mouse;
        internal override string ElementName(int elementIdentifierId) => elementIdentifierId == 0 ? "Left Mouse Button"
            : elementIdentifierId == 1 ? "Right Mouse Button" : "Mouse Button " + elementIdentifierId;
    }

    public sealed class Joystick : Controller
    {
        public Joystick(int id, Guid hardwareTypeGuid) { this.id = id; this.hardwareTypeGuid = hardwareTypeGuid; }
        public override ControllerType type => ControllerType.Joystick;
    }

    public sealed class ControllerMap
    {
        static int s_NextElementMapId;
        readonly List<ActionElementMap> m_ElementMaps = new List<ActionElementMap>();

        public ControllerMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId = 0, Guid hardwareGuid = default)
        {
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            this.hardwareGuid = hardwareGuid;
        }

        public ControllerType controllerType { get; }
        public int controllerId { get; }
        public int categoryId { get; }
        public int layoutId { get; }
        public Guid hardwareGuid { get; }
        public bool enabled { get; set; } = true;
        public IList<ActionElementMap> AllMaps => m_ElementMaps;

        public bool ContainsElementMap(int elementMapId) => GetElementMap(elementMapId) != null;
        public ActionElementMap GetElementMap(int elementMapId) => m_ElementMaps.FirstOrDefault(m => m.id == elementMapId);
        public bool DeleteElementMap(int elementMapId) => m_ElementMaps.RemoveAll(m => m.id == elementMapId) > 0;

        /// <summary>Binds an element to an action; the host uses it for the default maps, the input mapper for new bindings.</summary>
        public ActionElementMap CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, string elementIdentifierName = null)
        {
            var map = new ActionElementMap(this, ++s_NextElementMapId, actionId, axisContribution, elementIdentifierId,
                elementIdentifierName ?? ReInput.controllers.Find(controllerType, controllerId)?.ElementName(elementIdentifierId) ?? "Button " + elementIdentifierId);
            m_ElementMaps.Add(map);
            return map;
        }

        internal ControllerMap Clone()
        {
            var copy = new ControllerMap(controllerType, controllerId, categoryId, layoutId, hardwareGuid);
            copy.CopyFrom(this);
            return copy;
        }

        internal void CopyFrom(ControllerMap source) => SetElementMaps(source.m_ElementMaps);

        internal void SetElementMaps(IEnumerable<ActionElementMap> maps)
        {
            var copies = new List<ActionElementMap>();
            foreach (var m in maps) copies.Add(new ActionElementMap(this, m.id, m.actionId, m.axisContribution, m.elementIdentifierId, m.elementIdentifierName));
            m_ElementMaps.Clear();
            m_ElementMaps.AddRange(copies);
        }
    }

    public sealed class ActionElementMap
    {
        [Newtonsoft.Json.JsonConstructor]
        internal ActionElementMap(ControllerMap controllerMap, int id, int actionId, Pole axisContribution, int elementIdentifierId, string elementIdentifierName)
        {
            this.controllerMap = controllerMap;
            this.id = id;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.elementIdentifierId = elementIdentifierId;
            this.elementIdentifierName = elementIdentifierName;
        }

        [Newtonsoft.Json.JsonIgnore] public ControllerMap controllerMap { get; }
        public int id { get; }
        public int actionId { get; }
        public Pole axisContribution { get; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        [Newtonsoft.Json.JsonIgnore] public KeyCode keyCode => controllerMap.controllerType == ControllerType.Keyboard ? (KeyCode)elementIdentifierId : KeyCode.None;
    }
}
