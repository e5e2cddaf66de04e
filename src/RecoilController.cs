/*
 * Sets a DOTween rotation's end value from the crosshair shoot value and a caller's factor, then
 * raises the recoil event.
 */
using DG.Tweening;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class RecoilController : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onRecoil;
    [SerializeField]
    private DOTweenAnimation _animation;
    [SerializeField]
    private IntVariable CrosshairShootValue;

    private Vector3 cachedRotation;
    private float cachedTime;

    public void Awake()
    {
        // Keeps the authored end value so that repeated recoils scale from it and do not compound.
        cachedRotation = _animation.endValueV3;
        cachedTime = _animation.duration;
    }

    public void Recoil(float val)
    {
        // The pitch grows by 10% per shoot-value unit: a base of 2 with a value of 3 gives 2.6,
        // which is then negated and multiplied by val.
        float tempX = cachedRotation.x + cachedRotation.x * 0.1f * CrosshairShootValue;
        _animation.endValueV3 = new Vector3(-tempX * val, 0, 0);
        onRecoil?.Invoke();
    }
}
