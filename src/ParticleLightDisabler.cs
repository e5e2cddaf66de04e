using UnityEngine;

public class ParticleLightDisabler : MonoBehaviour
{
    public Light flameLight;

    // Метод, автоматически вызываемый Unity, когда Particle System останавливается
    void OnParticleSystemStopped()
    {
        // Unity only sends this when the system's Stop Action is Callback.
        if (flameLight != null)
        {
            flameLight.enabled = false;  // отключаем свет
        }
    }
}
