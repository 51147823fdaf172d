/*
 * Drives an AI charge at a player. When the state changes, HandleEnemyTargetting picks a point
 * past the player's position, at a random extra distance. It then sphere-casts along that path and
 * pulls the point back to the first obstruction hit. EnterState hooks the damage box and sets the
 * movement type, and on the host it ramps up speed and turn rate. Each host UpdateState moves
 * toward the point, counts charge time, and switches to the stun state if the point is reached
 * with an obstruction recorded, or to the interrupted state if it is reached without one or if
 * KeepCharging fails. ExitState undoes the setup.
 */
using System;
using UnityEngine;

public class AI_State_Charge : AI_State
{
	/// <summary>
	/// Result of the sphere cast made when the target is assigned. A non-null collider means the
	/// charge path ends at an obstruction, and UpdateState then picks the stun state over the
	/// interrupted one. Auto-retargeting does not refresh this value.
	/// </summary>
	protected RaycastHit latestHitRay;

	[Space(10f)]
	[SerializeField]
	private AI_State chargeInterruptedState;

	[SerializeField]
	private AI_State chargeStunState;

	[SerializeField]
	private float minChargeDistance = 20f;

	[SerializeField]
	private float maxChargeDistance = 35f;

	[SerializeField]
	private float maxChargeDuration = 6f;

	[SerializeField]
	private float rayRadius = 0.4f;

	[SerializeField]
	private float rayForwardOffsetDistance = 0f;

	[Space(10f)]
	[SerializeField]
	private bool isAutoUpdatingChargeTargetting = false;

	[SerializeField]
	private float autoUpdateChargeTargettingDistance = 10f;

	[SerializeField]
	private bool keepChargingWhileCloseToTarget = false;

	[SerializeField]
	private float distanceToKeepCharging = 5f;

	[Space(10f)]
	[SerializeField]
	private DamageBox chargeDamageBox;

	[Space(10f)]
	[SerializeField]
	private bool isFearlessInState = true;

	[SerializeField]
	private float stateChargeSpeed = 20f;

	[SerializeField]
	private float stateChargeModelTurnRate = 10f;

	[SerializeField]
	private float chargeLerpTime = 2.5f;

	[SerializeField]
	private bool exitStateOnDamageBoxHit = false;

	[SerializeField]
	private bool knocksPlayersBackOnDamageBoxHit = true;

	[SerializeField]
	private float knockbackSpeedInheritanceMultipler = 3f;

	[SerializeField]
	private float distanceToReachPoint = 8f;

	[SerializeField]
	private float distanceToChargePointMinimum = 2f;

	[SerializeField]
	private MovementType chargeMovementType = MovementType.NavmeshAgent;
	
	[Space(10f)]
	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_charge;

	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_hitPlayer;

	[Space(10f)]
	[SerializeField]
	private float navMeshCheckDistance = 0.5f;

	[SerializeField]
	private float minimumInterupptChargePlayerToTargetDistance = 2f;

	/// <summary>
	/// Point the charge heads for. It is set when the target is assigned and may later be snapped
	/// onto the player by auto-retargeting.
	/// </summary>
	private Vector3 chargeTargetPoint = Vector3.zero;
	private AI_Movement movement;
	/// <summary>
	/// Seconds spent charging. UpdateState adds to it, IsChargeTimeLimitPassed compares it to
	/// maxChargeDuration, and ExitState clears it.
	/// </summary>
	private float chargeChannel = 0f;

	private Network_Host network_Host;
	private Network_Player enemyTarget;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		network_Host = ComponentManager<Network_Host>.Value;
		movement = stateMachine.movement;
	}

    private void OnDrawGizmos()
    {
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(chargeTargetPoint, 2f);
    }

    public override void OnStateChange<T>(params T[] parameters)
	{
		base.OnStateChange<T>(parameters);
		// The first parameter must be the target player. It is cast through object because T is
		// generic, and it may be null, which HandleEnemyTargetting turns into an interrupted
		// charge.
		Network_Player player = (Network_Player)(object)parameters[0];

		HandleEnemyTargetting(player);
	}

	protected virtual void HitPlayerLocally(Network_Player player)
	{	
		if (player != null)
		{	
			if (player.IsLocalPlayer)
			{
				// Only the local player's controller gets the knockback, at the model's forward
				// times the multiplier (3 gives a push of length 3). The hit sound below plays for
				// any player.
				player.PersonController.SetExternalVelocity(movement.model.forward * knockbackSpeedInheritanceMultipler, 0);
			}
			

			FMODUnity.RuntimeManager.PlayOneShotAttachedSafe(eventRef_hitPlayer, player.gameObject);

			// Only the host switches states, and only while this state is still active, so a late
			// damage callback cannot pull the machine out of a different state.
			if (Raft_Network.IsHost && active && exitStateOnDamageBoxHit)
			{
				stateMachine.ChangeState(chargeStunState);
			}
		}
	}

    public override void EnterState()
    {
		base.EnterState();

		if (chargeDamageBox != null)
		{
			// Paired with the unsubscribe in ExitState. Each enter must be matched by an exit, or
			// HitPlayerLocally would run more than once per hit.
			chargeDamageBox.OnDamage += HitPlayerLocally;
			chargeDamageBox.SetDamageBoxActive(true);
		}
			
		stateMachine.movement.SetMovementType(chargeMovementType);
        FMODUnity.RuntimeManager.PlayOneShotAttachedSafe(eventRef_charge, stateMachine.gameObject);

        // Speed and rotation are only driven on the host, where UpdateState actually moves the AI.
        if (Raft_Network.IsHost)
        {
			movement.LerpMovementSpeedTowards(stateChargeSpeed, chargeLerpTime, movement.MovementSpeed);
			movement.SetRotationSpeed(stateChargeModelTurnRate);
		}

			
	}

	public override void ExitState()
	{
		base.ExitState();
		chargeChannel = 0f;

		if (movement != null)
		{
			movement.SetMovementType(MovementType.None);
			// Ramps speed down to zero over one second instead of stopping at once.
			movement.LerpMovementSpeedTowards(0f, 1f, movement.MovementSpeed);
		}
		
		if (chargeDamageBox != null)
		{
			chargeDamageBox.OnDamage -= HitPlayerLocally;
			chargeDamageBox.SetDamageBoxActive(false);
		}
	}

	public override void UpdateState()
	{
		// Clients do nothing here; all steering and state changes happen on the host.
		if (!Raft_Network.IsHost) return;

		if (enemyTarget == null) //No target, can happen if the player disconnects
		{
			stateMachine.ChangeState(chargeInterruptedState);
			return;
		}

		base.UpdateState();

		//Follow target and update the charge point
		if (isAutoUpdatingChargeTargetting && enemyTarget != null)
        {
			Vector3 targetVector = GetPlayerTargettingVector();
			if (Vector3.Distance(stateMachine.transform.position, targetVector) <= autoUpdateChargeTargettingDistance)
            {
				chargeTargetPoint = targetVector;
			}				
		}

		//Movement
		switch(chargeMovementType)
        {
			case MovementType.NavmeshAgent:
				movement.MoveLook_Navmesh(chargeTargetPoint, movement.MovementSpeed);
				break;
			case MovementType.Rigidbody:
				movement.MoveLook_Rigid(stateMachine.transform, chargeTargetPoint, movement.MovementSpeed, movement.RotationSpeed, stateMachine.rigid);
				break;
			// Translate mode issues no movement from this state.
			case MovementType.Translate:
				break;
		}

		//Charge progression
		chargeChannel += Time.deltaTime;

		//End of charge
		if (IsWithinTargetPointRange())
        {
			if (ChargeCompleted(latestHitRay))
			{
				if(latestHitRay.collider != null)
                {
					stateMachine.ChangeState(chargeStunState);
					return;
				}
				else
                {
					stateMachine.ChangeState(chargeInterruptedState);
				}
			}
				
				
		}
        else if ((!KeepCharging())) //If its not within target, we check if we should be cancelling the charge
        {
			stateMachine.ChangeState(chargeInterruptedState);
		}
	}

	protected virtual void HandleEnemyTargetting(Network_Player player)
    {
		if (player != null)
        {
			enemyTarget = player;
			// Example: AI at the origin, player at (10,0,0), min 20 and max 35. The point lands
			// between (30,0,0) and (45,0,0), overshooting the player along the same line.
			chargeTargetPoint = GetExtraDistanceInDirectionTo(stateMachine.transform.position, GetPlayerTargettingVector(), minChargeDistance, maxChargeDistance);

			// The cast length is measured from the model's position, while the cast starts from
			// the state machine's transform, shifted forward along the direction by
			// rayForwardOffsetDistance.
			float len = Vector3.Distance(chargeTargetPoint, stateMachine.movement.model.position);
			Vector3 dir = (chargeTargetPoint - stateMachine.transform.position).normalized;

			// The cast includes trigger colliders on the obstruction mask. If nothing is hit,
			// latestHitRay.collider stays null.
			Physics.SphereCast(stateMachine.transform.position + dir * rayForwardOffsetDistance, rayRadius, dir, out latestHitRay, len, (int)LayerMasks.MASK_Obstruction, QueryTriggerInteraction.Collide);

			if (latestHitRay.collider != null)
			{
				// The charge is shortened to end where the path first meets an obstruction.
				chargeTargetPoint = latestHitRay.point;
			}
		}
        else
        {
			Debug.Log("Player should be assigned when entering this state, but was unable to do so :(");
			stateMachine.ChangeState(chargeInterruptedState);
			return;
		}
	}

	protected virtual Vector3 GetPlayerTargettingVector()
    {
		return enemyTarget.transform.position;
	}

	protected virtual bool ChargeCompleted(RaycastHit hitTowards)
    {	
		return true;
	}

	public Vector3 GetExtraDistanceInDirectionTo(Vector3 from, Vector3 to, float minRange, float maxRange)
    {
		Vector3 heading = to - from;
		// The heading is normalized, so only its direction matters. If to equals from, the heading
		// is zero and the result is just to.
		return to + heading.normalized * UnityEngine.Random.Range(minRange, maxRange);
	}

	private bool IsTooCloseToChargePoint()
    {
		if(Vector3.Distance(stateMachine.transform.position, chargeTargetPoint) <= distanceToChargePointMinimum)
        {
            return true;
        }
        return false;
    }

	private bool IsChargeTimeLimitPassed()
    {
		if (chargeChannel >= maxChargeDuration)
        {
			return true;
        }
		return false;
    }

	private bool KeepCharging()
    {
		// Chase mode keeps charging only while the player is alive and their feet are closer than
		// distanceToKeepCharging. In every other case this mode returns false.
		if (keepChargingWhileCloseToTarget) //prioritize player's location
        {
			if(!enemyTarget.PlayerScript.IsDead && Vector3.Distance(stateMachine.transform.position, enemyTarget.FeetPosition) < distanceToKeepCharging) //Chases player
            {
				return true;
            }
        }
        else //prioritize target destination
        {
			// Destination mode stops once maxChargeDuration has been reached or the AI is within
			// distanceToChargePointMinimum of the point.
			if(IsChargeTimeLimitPassed() || IsTooCloseToChargePoint()) 
            {
				return false;
            }
			return true;
			
		}

		return false;
    }

	private bool IsEnemyTargetCloseToChargePoint()
    {
		if(Vector3.Distance(enemyTarget.transform.position, chargeTargetPoint) < minimumInterupptChargePlayerToTargetDistance)
        {
			return true;
        }

		return false;
    }

	private bool IsWithinTargetPointRange()
    {
		// The comparison is inclusive: exactly distanceToReachPoint away counts as arrived.
		if (Vector3.Distance(stateMachine.transform.position, chargeTargetPoint) <= distanceToReachPoint)
		{
			return true;
		}

		return false;
	}
}
