using TalnoDex.Scripts.NonPlayer;
using UnityEngine;
using ScriptableObjectArchitecture;

/// <summary>
/// Defines the behavior of while wandering with a underground attack. This behaviour is only changed when an external trigger occurs.
/// </summary>
public class NPC_WanderingUndergroundRangeAttackState : NPC_WanderingState
{
    /// <summary>
    /// Set by an ATTACK notification and never cleared, so afterwards every scent counts as
    /// attackable.
    /// </summary>
    private bool isAttackTriggered;

    private float randomUndergroundDistance;

    /// <summary>
    /// The Range call always overwrites the value set in the branch above; with equal bounds both
    /// give the minimum.
    /// </summary>
    public NPC_WanderingUndergroundRangeAttackState(GameObject gObject, NPC_AI parent, bool isInit = false) : base(gObject, parent, isInit)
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

    /// <summary>
    /// Triggers for the assigned notification with the supplied parameters.
    /// </summary>
    /// <param name="ID">Notification ID.</param>
    /// <param name="Params">Notification Parameters.</param>
    public override void Notify(int ID, object Params)
    {
        // Remember to delegate to the base since it has some default implementations.
        base.Notify(ID, Params);

        // This switch is not necessary, but does allow you to easily override specific notifications, especially when you have a lot.
        switch ((NPC_AI.StateNotifications)ID)
        {
            case NPC_AI.StateNotifications.ATTACK:
                isAttackTriggered = true;
                break;

            default:
                break;
        }
    }

    public override AIState GetState()
    {
        return AIState.WanderingUndergroundRangeAttackState;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Out of focus range the NPC is underground; this runs after the base update, which may
        // already have switched state.
        _controller.SetUndergroundState(!HasPlayerFocus());
    }

    public virtual bool HasPlayerFocus()
    {
        float distance = Vector3.Distance(parent.entity.playerTarget.Value.transform.position, gObject.transform.position);
        // Focus range is the contact detection radius scaled by the random factor, e.g. radius 4
        // and factor 2.5 give 10 units.
        return distance <= (_controller._CharacterPlayerContactDetection.GetRadius() * randomUndergroundDistance);
    }

    protected override bool IsAttackPossible(Vector3 pos)
    {
        if (isAttackTriggered)
        {
            return true;
        }

        // This uses the normal wandering behaviour. So it prefers the player with shooting noice.
        Vector3 target = pos;
        Vector3 self = gObject.transform.position;
        float distance = Vector3.Distance(target, self);
        // Without an external trigger, only scents inside the wandering attack range start an
        // attack.
        return distance < _controller._WanderingAttackRange;
    }
}
