/*
 * Destroys its own GameObject once deathtimer seconds of TimeScaleController.DeltaTime have added
 * up.
 */
using UnityEngine;

public class destroyMe : MonoBehaviour
{
    public float deathtimer = 10f;
    private float timer;

    void Start()
    {
        
    }

    void Update()
    {
        timer += TimeScaleController.DeltaTime;
        if (timer >= deathtimer)
        {
            Destroy(gameObject);
        }
    }
}
