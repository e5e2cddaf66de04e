using UnityEngine;

public class ResolutionResizer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        float desiredRes = 0.75f;
        // Last listed mode scaled to 75%: 1920x1080 becomes 1440x810.
        var res = Screen.resolutions[^1];

        int width = (int)(res.width * desiredRes);
        int height = (int)(res.height * desiredRes);
        Screen.SetResolution(width, height, true);
    }
}
