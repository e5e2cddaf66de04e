/*
 * Shows a memo by setting a localized text's term from a string variable, and keeps a static flag
 * telling whether a memo is open. Set is private and also turns the flag on.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;

public class MemoSetter : MonoBehaviour
{
    [SerializeField] private StringVariable memoKey;
    [SerializeField] private Localize textLoc;
    public static bool isMemoActive;

    private void Set()
    {
        isMemoActive = true;
        textLoc.Term = memoKey.Value;
    }

    public void SetMemoState(bool state)
    {
        isMemoActive = state;
    }
}
