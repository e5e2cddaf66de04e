/*
 * Stores a character's emotion and chat sound clips, plus a list of call sounds that is filled,
 * read and cleared through its methods; GetCallSE returns the list itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Doublsb.Dialog
{
    [RequireComponent(typeof(Image))]
    public class Character : MonoBehaviour
    {
        public Emotion Emotion;

        public AudioClip[] ChatSE;
        List<AudioClip> callSE = new List<AudioClip>();

        public List<AudioClip> GetCallSE()
        {
            return callSE;
        }
        public void AddCallSEClip(AudioClip clip)
        {
            callSE.Add(clip);
        }
        public void ClearCallSE()
        {
            callSE.Clear();
        }
    }
}
