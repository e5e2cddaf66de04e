/*
 * Stretches and rotates this UI image so it draws a 5-unit-thick line between two RectTransforms,
 * and updates it every frame while both are active. SetObjects must be called before the first
 * Update. The endpoints are ordered left to right, so the arctangent angle (-90 to 90 degrees) is
 * enough to orient the line. For example, ends at (0,0) and (30,40) give centre (15,20), length 50
 * and an angle of about 53.13 degrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineBetweenObjects : MonoBehaviour
{
    private RectTransform object1, object2;
    private Image image;
    private RectTransform rectTransform;

    public void SetObjects(GameObject one, GameObject two)
    {
        object1 = one.GetComponent<RectTransform>();
        object2 = two.GetComponent<RectTransform>();

        if (object1.localPosition.x > object2.localPosition.x)
        {
            Swap(ref object1, ref object2);
        }
    }

    void Swap(ref RectTransform first, ref RectTransform second)
    {
        RectTransform temp;
        temp = first;
        first = second;
        second = temp;
    }

    void Start()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (object1.gameObject.activeSelf && object2.gameObject.activeSelf)
        {
            rectTransform.localPosition = (object1.localPosition + object2.localPosition) / 2;
            Vector3 n = object2.localPosition - object1.localPosition;
            rectTransform.sizeDelta = new Vector3(n.magnitude, 5);
            rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 180 * Mathf.Atan(n.y / n.x) / Mathf.PI));
        }
    }
}
