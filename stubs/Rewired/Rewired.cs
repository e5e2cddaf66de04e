// Stand-in for Rewired: ReInput reports readiness and a Player answers button presses that the host sets; no devices are read.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        static ReInput() { EngineLoop.ResetHook += () => isReady = true; }

        /// <summary>Host side: settable; the input manager counts as initialised unless the host says otherwise.</summary>
        public static bool isReady { get; set; } = true;
    }

    public class Player
    {
        readonly Dictionary<int, int> m_PressedAtFrame = new Dictionary<int, int>();

        public Player(int id = 0, string name = "Player0") { this.id = id; this.name = name; }

        public int id { get; }
        public string name { get; }

        /// <summary>Host side: presses or releases an action's button; a press counts as "down" in the current frame.</summary>
        public void SetButton(int actionId, bool pressed)
        {
            if (!pressed) m_PressedAtFrame.Remove(actionId);
            else if (!m_PressedAtFrame.ContainsKey(actionId)) m_PressedAtFrame[actionId] = Time.frameCount;
        }

        public bool GetButtonDown(int actionId) => m_PressedAtFrame.TryGetValue(actionId, out int frame) && frame == Time.frameCount;
    }
}
