/*
 * Starts, pauses and kills DOTween animations held by ITweensManager components on configured
 * GameObjects. A play call first kills the tweens of the "before" objects, then applies an
 * optional AnimationDurationSetter on this object, then rebuilds and plays every manager's tween
 * on animationToPlay. The random-delay entry defers the plain play through InvokeDelayed.
 * isEnabled gates only the play paths; pause, kill and completion checks ignore it. On destroy
 * both kill lists are killed, so their tweens do not outlive this component.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class DotweenAnimationManager : MonoBehaviour
{
    /// <summary>
    /// When false, the three play methods return at once, but PauseAnimation, KillAnimations and
    /// IsCompleted still act.
    /// </summary>
    [SerializeField] private bool isEnabled = true;
    [SerializeField] private GameObject animationToPlay;
    [SerializeField] private GameObject[] animationsToBeKilledBefore;
    [SerializeField] private GameObject[] animationsToBeKilled;
    [SerializeField] private float minDelay;
    [SerializeField] private float maxDelay;

    public void PlayAnimationWithRandomDelay()
    {
        if (!isEnabled) return;

        // Float Random.Range can return either bound, so with minDelay 0.5 and maxDelay 2 the play
        // starts 0.5 to 2 seconds later. isEnabled is checked again when PlayAnimation runs.
        this.InvokeDelayed(PlayAnimation, Random.Range(minDelay, maxDelay));
    }

    public void PlayAnimation()
    {
        if (!isEnabled) return;

        if (animationToPlay == null) return;
        KillAnimationsBeforeAnimation();
        
        var animationDurationSetter = GetComponent<AnimationDurationSetter>();
        animationDurationSetter?.Set();
        
        ITweensManager[] tweenBases = animationToPlay.GetComponents<ITweensManager>();
        // Every tween is created before any is played, so all managers' tweens exist before
        // playback begins in this call.
        for (var i = 0; i < tweenBases.Length; i++)
        {
            tweenBases[i].CreateTween();
        }
        
        for (var i = 0; i < tweenBases.Length; i++)
        {
            if (tweenBases[i].Tween != null)
            {
                tweenBases[i].Tween.Play();   
            }
        }
    }

    public void PlayAnimation(float duration)
    {
        if (!isEnabled) return;
        
        if (animationToPlay == null) return;
        KillAnimationsBeforeAnimation();
        
        var animationDurationSetter = GetComponent<AnimationDurationSetter>();
        animationDurationSetter?.Set();

        ITweensManager[] tweenBases = animationToPlay.GetComponents<ITweensManager>();

        // The duration is set before CreateTween because the new tween is built from it.
        for (var i = 0; i < tweenBases.Length; i++)
        {
            tweenBases[i].SetDuration(duration);
            tweenBases[i].CreateTween();
        }
        
        for (var i = 0; i < tweenBases.Length; i++)
        {
            // This overload plays every tween a manager returns, where the parameterless one plays
            // only its main Tween.
            foreach (var tween in tweenBases[i].GetTweens())
            {
                if (tween != null)
                {
                    tween.Play();   
                }
            }
           
        }
    }
    
    public void PauseAnimation()
    {
        if (animationToPlay == null) return;

        foreach (var tweenBase in animationToPlay.GetComponents<ITweensManager>())
        {
            tweenBase.Tween.Pause();
        }
    }

    public void KillAnimations()
    {
        KillAnimations(animationsToBeKilled);
    }

    public bool IsCompleted()
    {
        var tweenBases = animationToPlay.GetComponents<ITweensManager>();
        
        // Managers without a tween count as finished, so an object with no managers reports true.
        for (var i = 0; i < tweenBases.Length; i++)
        {
            if (tweenBases[i].Tween != null && !tweenBases[i].Tween.IsComplete())
            {
                return false;
            }
        }

        return true;
    }
    
    private void KillAnimations(GameObject[] animationsToBeKilled)
    {
        if (animationsToBeKilled is null || animationsToBeKilled.Length == 0) return;
        
        foreach (var animationToBeKilled in animationsToBeKilled)
        {
            if (animationToBeKilled == null) continue;

            var tweenBases = animationToBeKilled.GetComponents<ITweensManager>();
            
            if (tweenBases == null) continue;
            
            for (int i = 0; i < tweenBases.Length; i++)
            {
                if (tweenBases[i].Tween != null)
                {
                    // Passing false kills without completing, so targets stay at their current
                    // values instead of jumping to the end state.
                    tweenBases[i].Tween.Kill(false);    
                }
            }
        }
    }
    
    private void KillAnimationsBeforeAnimation()
    {
        KillAnimations(animationsToBeKilledBefore);
    }
    
    public void SetEnableState(bool state)
    {
        isEnabled = state;
    }

    public void OnDestroy()
    {
        KillAnimations(animationsToBeKilled);
        KillAnimations(animationsToBeKilledBefore);
    }
}
