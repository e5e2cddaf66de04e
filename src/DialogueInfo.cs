/*
 * Asset describing one speaker's dialogue: its ID, the character, the ordered lines with voice
 * clip and timing, and a wait before the first line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogueInfo : ScriptableObject
{
	[Serializable]
	public class DialogueData
	{
		public string _Line;

		public AudioClip _VoiceClip;

		public float speed = 0.05f;

		public float waitAtTheEnd = 1f;
	}

	public enum DialogueCharacter
	{
		None,
		Asia,
		Unknown,
		Rick,
		Dr_Wysk
	}

	public DIALOGUE_ID _ID;

	public DialogueCharacter _Character;

	public List<DialogueData> _Datas;

	public float _WaitAtStart = 0.5f;
}
