// Stand-in for Rewired's Unity UI input module, its input manager component and the demo UI pointer:
// the module's first player mouse is the virtual pointer whose position the host sets.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired
{
    public class InputManager : MonoBehaviour { }
}

namespace Rewired.Integration.UnityUI
{
    public class PlayerMouse
    {
        public Vector2 screenPosition { get; set; }
    }

    public class RewiredStandaloneInputModule : BaseInputModule
    {
        public IList<PlayerMouse> PlayerMice { get; } = new List<PlayerMouse> { new PlayerMouse() };
        protected override Vector2 PointerPosition => Demos.UIPointer.Pointer_Pos;
    }
}

namespace Rewired.Demos
{
    public class UIPointer : MonoBehaviour
    {
        /// <summary>The virtual pointer's screen position: the current UI module's first player mouse.</summary>
        public static Vector2 Pointer_Pos => EventSystem.current?.currentInputModule is Integration.UnityUI.RewiredStandaloneInputModule module && module.PlayerMice.Count > 0
            ? module.PlayerMice[0].screenPosition : Vector2.zero;
    }
}
