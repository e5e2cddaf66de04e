/*
 * Builds a chromatic-aberration look by stacking two tinted, offset copies of a UI graphic behind
 * this object's other children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChromaticAbberationUIText : MonoBehaviour
{
    private GameObject baseObj;

    private void Awake()
    {
    }

    private List<MaskableGraphic> abberrations = new List<MaskableGraphic>();
    
    private void AbberateObject(GameObject gObj)
    {
        // Each clone is parented to this transform and moved to sibling index 0, so it renders
        // before, and therefore behind, later siblings; the second clone ends up first of all.
        var uiText = Instantiate(gObj, transform).GetComponent<MaskableGraphic>();

        uiText.transform.SetAsFirstSibling();

        uiText.color = new Color(0.33333333f, 0f, 0f);
        
        abberrations.Add(uiText);

        RectTransform rectTransform = uiText.GetComponent<RectTransform>();
        // (right + down) * 4 is (4, -4, 0), shifting the red copy right and down in local units;
        // the blue copy below moves twice as far, to (8, -8, 0).
        rectTransform.localPosition += (Vector3.right + Vector3.down) * 4;

        var uiText2 = Instantiate(gObj, transform).GetComponent<MaskableGraphic>();
        uiText2.transform.SetAsFirstSibling();

        uiText2.color = new Color(0,0,0.33333333f);
        abberrations.Add(uiText2);

        RectTransform rectTransform2 = uiText2.GetComponent<RectTransform>();
        rectTransform2.localPosition += (Vector3.right + Vector3.down) * 8;

    }
}
