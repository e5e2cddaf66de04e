/*
 * Opens the configured link through Application.OpenURL when a button calls OnClick.
 */
using UnityEngine;

public class LinkController : MonoBehaviour
{
    [SerializeField] private string Link;

    public void OnClick()
    {
        Application.OpenURL(Link);
    }
}
