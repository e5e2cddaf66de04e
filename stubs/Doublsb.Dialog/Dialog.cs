// Stand-in for Doublsb's dialog system: a DialogData is one line split into inline commands (/wait:N/, /color:x/, /close/ ...),
// and the DialogManager shows the lines it is given one after another, printing each at its speed and keeping what it showed; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace Doublsb.Dialog
{
    public enum Command { print, color, emote, size, sound, speed, click, close, wait }

    [System.Serializable]
    public class Emotion { }

    public class DialogData
    {
        static readonly Regex s_Command = new Regex("/(print|color|emote|size|sound|speed|click|close|wait)(?::([^/]*))?/");

        public readonly string Character;
        public readonly List<DialogCommand> Commands = new List<DialogCommand>();
        public readonly UnityAction Callback;
        public readonly float StartDelay, PrintSpeed;

        public DialogData(string text, string character) : this(text, character, null, false, 0f, 0.05f, null, "", "") { }

        public DialogData(string text, string character, UnityAction callback, bool isAsk, float startDelay, float printSpeed, AudioClip voice, string prefix, string suffix)
        {
            Character = character;
            Callback = callback;
            StartDelay = startDelay;
            PrintSpeed = printSpeed;
            var line = prefix + text + suffix;
            int at = 0;
            foreach (Match m in s_Command.Matches(line))
            {
                if (m.Index > at) Commands.Add(new DialogCommand(Command.print, line.Substring(at, m.Index - at)));
                Commands.Add(new DialogCommand((Command)System.Enum.Parse(typeof(Command), m.Groups[1].Value), m.Groups[2].Value));
                at = m.Index + m.Length;
            }
            if (at < line.Length) Commands.Add(new DialogCommand(Command.print, line.Substring(at)));
        }
    }

    public class DialogManager : MonoBehaviour
    {
        /// <summary>Host side: the lines shown so far, in order, and the text printed of the current one.</summary>
        public List<DialogData> Shown { get; } = new List<DialogData>();
        public string Printed { get; private set; } = "";
        Coroutine m_Showing;

        /// <summary>Replaces whatever is showing with these lines.</summary>
        public void Show(List<DialogData> data, int option)
        {
            if (m_Showing != null) StopCoroutine(m_Showing);
            m_Showing = StartCoroutine(ShowLines(data));
        }

        IEnumerator ShowLines(List<DialogData> data)
        {
            foreach (var line in data)
            {
                Shown.Add(line);
                Printed = "";
                if (line.StartDelay > 0f) yield return new WaitForSeconds(line.StartDelay);
                foreach (var c in line.Commands)
                {
                    if (c.Command == Command.close) break;
                    if (c.Command == Command.wait) yield return new WaitForSeconds(float.Parse(c.Context, CultureInfo.InvariantCulture));
                    if (c.Command == Command.print)
                        foreach (var ch in c.Context) { Printed += ch; yield return new WaitForSeconds(line.PrintSpeed); }
                }
                line.Callback?.Invoke();
            }
        }
    }
}
