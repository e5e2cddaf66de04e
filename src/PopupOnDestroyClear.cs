/*
 * Empties the Doozy UIPopupManager queue when this object is destroyed.
 */
using Doozy.Engine.UI;
using UnityEngine;

public class PopupOnDestroyClear: MonoBehaviour
{
    private void OnDestroy()
    {
        UIPopupManager.ForceClearQueue();
    }
}
