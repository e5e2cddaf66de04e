/*
 * Attack state variant where swimming enemies may always attack, while others attack only when an
 * upward ray above the target hits nothing on the flying mask or hits an object with a
 * FlyingZoneCollider. Stunning is never allowed, and player focus follows the swimming flag.
 */
using UnityEngine;

public class NPC_AttackFlyState : NPC_AttackState
{
	public NPC_AttackFlyState(GameObject gObject, NPC_AI parent) : base(gObject, parent)
	{
	}

	protected override bool IsAttackPossible(Vector3 pos)
	{
		if (this._controller._IsSwimmingEnemy)
		{
			return true;
		}
		RaycastHit raycastHit;
		// The ray starts one unit above pos and has no length limit.
		bool attackPossible = !Physics.Raycast(new Vector3(pos.x, pos.y + 1f, pos.z), Vector3.up, out raycastHit, float.PositiveInfinity, (int)this.parent.entity._FlyingMask);
		if (!attackPossible && raycastHit.collider != null && raycastHit.collider.gameObject.GetComponent<FlyingZoneCollider>() != null)
		{
			attackPossible = true;
		}
		return attackPossible;
	}

	protected override bool IsStunPossible()
	{
		return false;
	}

	public override bool HasPlayerFocus()
	{
		return !!this._controller._IsSwimmingEnemy;
	}

	public override AIState GetState()
	{
		return AIState.AttackFly;
	}
}
