using TalnoDex.Scripts.NonPlayer;
using UnityEngine;
using ScriptableObjectArchitecture;

/// <summary>
/// Defines the behavior of while wandering. This behaviour is only changed when the state is changed to the next valid state.
/// </summary>
public class NPC_WanderingUndergroundState : NPC_WanderingState
{
    private float randomUndergroundDistance;

    /// <summary>
    /// The random factor is fixed per instance, since it is rolled only here.
    /// </summary>
    public NPC_WanderingUndergroundState(GameObject gObject, NPC_AI parent, bool isInit = false) : base(gObject, parent, isInit)
    {
        // We only rand the distance only if the values are not the same
        if (Mathf.Approximately(parent.entity._UndergroundDistanceMin, parent.entity._UndergroundDistanceMax))
        {
            // In this case we just use the minimum value
            this.randomUndergroundDistance = parent.entity._UndergroundDistanceMin;
        }

        // We only rand the distance when the NPC is created as we want to have the same distance until it's destroyed or UndergroundDistanceMinMax is changed.
        randomUndergroundDistance = UnityEngine.Random.Range(parent.entity._UndergroundDistanceMin, parent.entity._UndergroundDistanceMax);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Underground whenever the player is outside the focus range, checked every frame after
        // wandering logic.
        _controller.SetUndergroundState(!HasPlayerFocus());
    }

    public virtual bool HasPlayerFocus()
    {
        float distance = Vector3.Distance(parent.entity.playerTarget.Value.transform.position, gObject.transform.position);
        // Radius times factor, e.g. 3 and 2 give 6; at exactly that distance the NPC stays above
        // ground.
        return distance <= (_controller._CharacterPlayerContactDetection.GetRadius() * randomUndergroundDistance);
    }

    public override AIState GetState()
    {
        return AIState.WanderingUndergroundState;
    }
}
