/*
 * Rebuilds the label every frame from the localized early-access text and the application version,
 * so a language change shows at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class VersionTextSetter : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    void Update()
    {
        _text.text = LocalizationManager.GetTranslation("EARLY_ACCESS") + " - ver. " + Application.version;
    }
}
