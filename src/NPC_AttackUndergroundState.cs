/*
 * Attack variant that brings the NPC to the surface when the player comes close and sends it
 * underground otherwise. Closeness is a random multiple of the contact radius between
 * _UndergroundDistanceMin and _UndergroundDistanceMax, drawn again at every switch, so the trigger
 * distance varies from one switch to the next. The underground flag is pushed to the controller
 * after every base update.
 */
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

public class NPC_AttackUndergroundState : NPC_AttackState
{
    float randomUndergroundDistance;
    bool onGround;

    public NPC_AttackUndergroundState(GameObject gObject, NPC_AI parent) : base(gObject, parent)
    {
        RandomizeUndergroundDist();
    }

    public override void OnUpdate()
    {
        // The base chase logic runs first, and the surfacing check then uses this tick's position.
        base.OnUpdate();

        if (HasPlayerFocus())
        {
            if (!onGround)
            {
                RandomizeUndergroundDist();
                onGround = true;
            }
        }
        else if (onGround)
        {
            RandomizeUndergroundDist();
            onGround = false;
        }

        // Sent every tick, not only when the flag changes.
        _controller.SetUndergroundState(!onGround);
    }

    public override AIState GetState()
    {
        return AIState.AttackUnderground;
    }

    public override bool HasPlayerFocus()
    {
        // E.g. a radius of 2 with a drawn factor of 3 brings the NPC up within 6 units.
        return Vector3.Distance(parent.entity.playerTarget.Value.transform.position, gObject.transform.position) <= _controller._CharacterPlayerContactDetection.GetRadius() * randomUndergroundDistance;
    }

    void RandomizeUndergroundDist()
    {
        if (Mathf.Approximately(parent.entity._UndergroundDistanceMin, parent.entity._UndergroundDistanceMax))
            randomUndergroundDistance = parent.entity._UndergroundDistanceMin;

        randomUndergroundDistance = Random.Range(parent.entity._UndergroundDistanceMin, parent.entity._UndergroundDistanceMax);
    }
}
