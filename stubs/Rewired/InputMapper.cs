// Stand-in for Rewired's InputMapper: binds the next element pressed on the context map's controller to
// the context's action, or times out after options.timeout seconds of real time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class InputMapper
    {
        static readonly List<InputMapper> s_Listening = new List<InputMapper>();
        Context m_Context;
        float m_StartTime;
        int m_StartFrame;

        static InputMapper()
        {
            EngineLoop.FrameHook += () => { foreach (var mapper in s_Listening.ToArray()) mapper.Poll(); };
            EngineLoop.ResetHook += s_Listening.Clear;
        }

        public Options options { get; } = new Options();
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<TimedOutEventData> TimedOutEvent;
        public event Action<StoppedEventData> StoppedEvent;

        public bool Start(Context context)
        {
            Stop();
            m_Context = context;
            m_StartTime = Time.realtimeSinceStartup;
            m_StartFrame = Time.frameCount;
            s_Listening.Add(this);
            return true;
        }

        public void Stop()
        {
            if (!s_Listening.Remove(this)) return;
            StoppedEvent?.Invoke(new StoppedEventData());
        }

        public void RemoveAllEventListeners()
        {
            InputMappedEvent = null;
            TimedOutEvent = null;
            StoppedEvent = null;
        }

        void Poll()
        {
            if (Time.realtimeSinceStartup - m_StartTime >= options.timeout)
            {
                TimedOutEvent?.Invoke(new TimedOutEventData());
                Stop();
                return;
            }
            var map = m_Context.controllerMap;
            var controller = ReInput.controllers.Find(map.controllerType, map.controllerId);
            int element = controller?.FirstButtonDown() ?? -1;
            if (element < 0 || Time.frameCount <= m_StartFrame) return;
            if (m_Context.actionRange == AxisRange.Full && !options.allowButtonsOnFullAxisAssignment) return;

            // One binding per element in a map: the element leaves any other binding it had.
            foreach (var other in new List<ActionElementMap>(map.AllMaps))
                if (other.elementIdentifierId == element && other != m_Context.actionElementMapToReplace) map.DeleteElementMap(other.id);
            var mapped = m_Context.actionElementMapToReplace;
            if (mapped != null && mapped.controllerMap == map)
            {
                mapped.elementIdentifierId = element;
                mapped.elementIdentifierName = controller.ElementName(element);
            }
            else mapped = map.CreateElementMap(m_Context.actionId, m_Context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive, element);
            InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = mapped });
            Stop();
        }

        public sealed class Options
        {
            public float timeout = 5f;
            /// <summary>
            /// These two flags have no effect in this stub because Poll reads only buttons, never
            /// axes; Rewired's InputMapper also maps axis movement and uses them to skip mouse
            /// motion.
            /// </summary>
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
            public bool allowButtonsOnFullAxisAssignment = true;
        }

        public sealed class Context
        {
            public int actionId;
            public ControllerMap controllerMap;
            public AxisRange actionRange;
            public ActionElementMap actionElementMapToReplace;
        }

        public sealed class InputMappedEventData { public ActionElementMap actionElementMap; }
        public sealed class TimedOutEventData { }
        public sealed class StoppedEventData { }
    }
}
