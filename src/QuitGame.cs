/*
 * Exposes quitting to UI events. Application.Quit does nothing inside the Editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitGame : MonoBehaviour
{
    public void Quit()
    {
        Application.Quit();
    }
}
