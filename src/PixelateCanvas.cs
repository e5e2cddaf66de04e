using UnityEngine;
using UnityEngine.UI;

public class PixelateCanvas : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // The returned Canvas is not stored, so this call changes nothing.
        GetComponent<Canvas>();
    }

}
