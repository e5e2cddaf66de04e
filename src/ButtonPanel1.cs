/*
 * An empty component: Start and Update have no body.
 */
using UnityEngine;

public class ButtonPanel1 : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
