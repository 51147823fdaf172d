/*
 * Charge attack in three phases. A wind-up coroutine tracks and faces the target, then a host-only
 * dash moves toward a fixed point, and an end coroutine deals damage if the target is close and
 * then switches state. The charge flag hands control from the wind-up to UpdateState, and arriving
 * at the point hands it on to EndCharge.
 */
using System.Collections;
using UnityEngine;

public class AI_State_Charger_Charge : AI_State
{
	[SerializeField]
	private AI_State nextState;

	[SerializeField]
	private AI_Movement movement;

	[SerializeField]
	private float chargeLoadTime = 4f;

	[SerializeField]
	private float chargeRotateSpeed = 5f;

	[SerializeField]
	private float chargeSpeed = 5f;

	[SerializeField]
	private float chargeDamage = 1f;

	[SerializeField]
	private float maxChargeDistance = 3f;

	private bool charge;

	private AI_StateMachine_Charger charger;

	private Vector3 chargePosition;

	protected override void Awake()
	{
		base.Awake();
		charger = stateMachine as AI_StateMachine_Charger;
	}

	public override void EnterState()
	{
		base.EnterState();
		StartCoroutine(LoadCharge());
	}

	/// <summary>
	/// Only the host moves the body; other peers still run the wind-up but never dash. Turning uses
	/// five times the movement's rotation speed.
	/// </summary>
	public override void UpdateState()
	{
		base.UpdateState();
		if (Raft_Network.IsHost && charge)
		{
			movement.MoveLookObstruction_Translate(stateMachine.transform, chargePosition, chargeSpeed, movement.RotationSpeed * 5f);
			// Clearing the flag before starting EndCharge makes sure the end coroutine starts only
			// once per charge.
			if (Helper.WithinDistance(stateMachine.transform.position, chargePosition, 0.5f))
			{
				charge = false;
				StartCoroutine(EndCharge());
			}
		}
	}

	/// <summary>
	/// The damage check measures the distance to the target's live position, not to the charge
	/// point. For example, a target that stepped 3 units aside takes no damage.
	/// </summary>
	private IEnumerator EndCharge()
	{
		if (Vector3.Distance(stateMachine.transform.position, charger.target.transform.position) < 2f)
		{
			charger.networkHost.DamageEntity(charger.target.Stats, null, chargeDamage, charger.target.transform.position, charger.target.transform.position - stateMachine.transform.position, EntityType.Enemy);
		}
		yield return new WaitForSeconds(1f);
		stateMachine.ChangeState(nextState);
	}

	/// <summary>
	/// Re-aims every frame for chargeLoadTime seconds, so the charge point follows the target until
	/// the wind-up ends and is then frozen.
	/// </summary>
	private IEnumerator LoadCharge()
	{
		float loadTimer = 0f;
		while (loadTimer < chargeLoadTime)
		{
			loadTimer += Time.deltaTime;
			// Aiming 0.5 units above the target's origin.
			chargePosition = charger.target.transform.position + Vector3.up * 0.5f;
			movement.Look(stateMachine.transform, chargePosition, chargeRotateSpeed, ignoreZRotation: false);
			yield return null;
		}
		// Clamps the dash length. For example, with the target 5 units away and maxChargeDistance
		// at 3, the point becomes 3 units along the same direction.
		if (Vector3.Distance(stateMachine.transform.position, chargePosition) > maxChargeDistance)
		{
			Vector3 normalized = (chargePosition - stateMachine.transform.position).normalized;
			chargePosition = stateMachine.transform.position + normalized * maxChargeDistance;
		}
		charge = true;
	}
}
