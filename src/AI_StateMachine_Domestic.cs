/*
 * Specializes the animal state machine through the AI_NetworkBehaviour_Domestic reference that
 * Awake casts from the base behaviour. It plays an eat sound from an animation callback and
 * releases a carried animal on death. Damage can switch its state only while it is in the Landmark
 * state and neither carried nor captured. Pickup is allowed only for a tamed, named animal. On a
 * world shift, the host reports a tamed, unparented animal dead once it lies a chunk or more from
 * its locked pivot.
 */
using FMODUnity;
using UnityEngine;

public class AI_StateMachine_Domestic : AI_StateMachine_Animal
{
	[EventRef]
	[SerializeField]
	public string eventRef_distressed = string.Empty;
	[EventRef]
	[SerializeField]
	protected string eventRef_eatGrass = string.Empty;
	[HideInInspector]
	public AI_NetworkBehaviour_Domestic networkBehaviourDomestic;

	public override void Awake()
	{
		base.Awake();
		// The cast gives null when the behaviour is another type, which is why the later host-side
		// checks test networkBehaviourDomestic for null.
		networkBehaviourDomestic = networkBehaviour as AI_NetworkBehaviour_Domestic;
	}

	public virtual void Animation_Eat()
	{
		FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_eatGrass, base.transform.position);
	}

	protected override void OnDeath(EntityType damageType)
	{
		base.OnDeath(damageType);
        if(Raft_Network.IsHost && networkBehaviourDomestic != null && networkBehaviourDomestic.carryScript.IsBeingCarried)
		{
			// Fires the stop-carry event for the carrying player so a dead animal is no longer
			// held; only the host does this.
			networkBehaviourDomestic.carryScript.OnStopCarry.Invoke(networkBehaviourDomestic.carryScript.carryingPlayer, false);
		}
	}

	protected override void OnSwitchDamageTakenState()
	{
		if(networkBehaviourDomestic != null && networkBehaviourDomestic.DomesticState == DomesticStateType.Landmark
		  && !networkBehaviourDomestic.carryScript.IsBeingCarried && !networkBehaviourDomestic.captureScript.IsCaptured)
		{
			base.OnSwitchDamageTakenState();
		}
	}

	protected override void EnablePickup()
	{
		// An untamed animal, or one with an empty name tag, has its pickup collider turned off
		// rather than getting the base pickup behaviour.
		if (!networkBehaviourDomestic.IsTamed || string.IsNullOrEmpty(networkBehaviourDomestic.nameTag.GetText()))
		{
			networkBehaviour.pickupItemChanneling.SetPickupColliderState(false);
		}
		else
		{
			base.EnablePickup();
		}
	}

	protected override void OnWorldShift(Vector3 shift)
	{
		base.OnWorldShift(shift);
		if(Raft_Network.IsHost && transform.parent == null && networkBehaviourDomestic != null && networkBehaviourDomestic.IsTamed && networkBehaviourDomestic.lockedPivot != null
			 && networkBehaviourDomestic.lockedPivot.position.DistanceXZ(transform.position) >= ChunkManager.ChunkSize)
		{
			NetworkIDManager.SendIDBehaviourDead(networkBehaviourDomestic.ObjectIndex, typeof(AI_NetworkBehaviour), true);
		}
	}
}
