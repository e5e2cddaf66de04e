/*
 * Two-choice enum for skew span handling; Default has underlying value zero.
 */
using UnityEngine;
using TMPro;

namespace DG.Tweening
{
    public enum TMPSkewSpanMode
    {
        Default,
        AsMaxSkewFactor
    }
}
