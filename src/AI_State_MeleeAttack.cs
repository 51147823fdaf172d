/*
 * Runs a melee attack for an AI state machine. On the host, UpdateState picks the nearest player
 * again each frame. It may chase that player within a leash, turns toward them, and calls
 * StartAttack when they are in range, within the angle and off cooldown. The hit itself lands when
 * the animator's attack event reaches OnAnimationEvent; Attack then checks range and angle again,
 * deals damage and calls the hit or miss hook. The doingAttackAnimation and doingAnimation flags,
 * shared across these methods, hold off retargeting and state changes mid-swing. Other instances
 * skip the decisions, blending the Speed animator value and playing attack effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class AI_State_MeleeAttack : AI_State
{
	/// <summary>
	/// Scales attackDamage by the game mode's damageMultiplier once Start has found difficulty
	/// values: 10 with a multiplier of 1.5 deals 15. Before that, or when none were found, the raw
	/// value is used.
	/// </summary>
	public float AttackDamage
	{
		get
		{
			if (this.gamemodeVariables == null)
			{
				return this.attackDamage;
			}
			return this.attackDamage * this.gamemodeVariables.damageMultiplier;
		}
	}

	protected override void Start()
	{
		base.Start();
		this.canAttack = true;
		// Cached once. With no attack parameter, StartAttack lands the hit at once instead of
		// waiting for an animation event. With no end parameter, doingAnimation clears as soon as
		// Attack runs.
		this.hasAttackAnimationParameter = !string.IsNullOrEmpty(this.attackAnimationParameter);
		this.hasEndAttackAnimationParameter = !string.IsNullOrEmpty(this.endAttackAnimationParameter);
		if (this.animatorController != null)
		{
			this.animatorController.OnAnimationEvent += this.OnAnimationEvent;
		}
		this.soundManager = ComponentManager<SoundManager>.Value;
		AI_NetworkBehaviour componentInParent = base.GetComponentInParent<AI_NetworkBehaviour>();
		if (componentInParent != null)
		{
			this.gamemodeVariables = GameModeValueManager.GetDifficultyEntityVariableFromAINetworkBehaviourType(componentInParent.behaviourType);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		if (this.networkHost == null)
		{
			this.networkHost = ComponentManager<Network_Host>.Value;
		}
		// Host-only reset for each entry: startChasePosition anchors the chaseDistance leash, and
		// movement and rotation speeds are eased toward this state's values.
		if (Raft_Network.IsHost)
		{
			this.hasAttacked = false;
			this.doingAnimation = (this.doingAttackAnimation = false);
			this.startChasePosition = this.stateMachine.transform.position;
			this.currentRotationSpeed = 0f;
			this.stateMachine.movement.LerpMovementSpeedTowards(this.chaseMovementSpeed, 1f, this.stateMachine.movement.MovementSpeed);
			this.stateMachine.movement.LerpRotationSpeedTowards(this.rotationSpeed, 1f, this.stateMachine.movement.RotationSpeed);
		}
		if (this.chaseWhileAttacking && this.stateMachine.movement.agent != null)
		{
			this.stateMachine.movement.SetMovementType(MovementType.NavmeshAgent);
		}
		else
		{
			this.stateMachine.movement.SetMovementType(MovementType.None);
		}
		// A false canAttack with no pending ResetAttackCooldown call would never be set back, so
		// it is restored here; a pending call is left to finish the cooldown.
		if (Raft_Network.IsHost && !this.canAttack && !base.IsInvoking("ResetAttackCooldown"))
		{
			this.canAttack = true;
		}
	}

	public override void ExitState()
	{
		base.ExitState();
		if (Raft_Network.IsHost)
		{
			this.doingAttackAnimation = (this.doingAnimation = false);
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (Raft_Network.IsHost)
		{
			// The nearest player is picked again every frame; with none, SwitchTargetPlayer leaves
			// for noTargetState.
			Network_Player network_Player = Helper.ClosestPlayerToPoint(this.stateMachine.transform.position, false);
			if (network_Player == null)
			{
				this.SwitchTargetPlayer(null);
				return;
			}
			this.SwitchTargetPlayer(network_Player);
			if (this.targetPlayer != null)
			{
				float num = Vector3.Distance(base.transform.position, this.targetPlayer.FeetPosition);
				// flag means the AI is chasing this frame: chasing is enabled and the target is
				// beyond startAttackRange. The range, attack and rotation logic below is skipped
				// while it holds.
				bool flag = this.chaseWhileAttacking && num > this.startAttackRange;
				if (flag)
				{
					// Leash: once the AI is chaseDistance (5 by default) from where it entered
					// this state, the swing is aborted and it moves to outOfRangeState.
					if (Vector3.Distance(this.stateMachine.transform.position, this.startChasePosition) >= this.chaseDistance)
					{
						this.AbortAttack();
						if (this.stateMachine.movement.agent != null)
						{
							this.stateMachine.movement.agent.StopSafe();
						}
						this.stateMachine.ChangeState(this.outOfRangeState);
						return;
					}
					if (this.animatorController != null && this.animatorController.animator != null)
					{
						// Speed eases toward 2 at 4 per second, so a change from 0 takes half a
						// second.
						this.animatorController.SetFloat("Speed", Mathf.MoveTowards(this.animatorController.animator.GetFloat("Speed"), 2f, Time.deltaTime * 4f));
					}
					this.HandleChaseAttackMovement(this.targetPlayer.FeetPosition, this.chaseAttackMovementType);
				}
				else
				{
					if (this.animatorController != null && this.animatorController.animator != null)
					{
						this.animatorController.SetFloat("Speed", Mathf.MoveTowards(this.animatorController.animator.GetFloat("Speed"), 0f, Time.deltaTime * 4f));
					}
					if (this.stateMachine.movement.agent != null)
					{
						this.stateMachine.movement.agent.StopSafe();
					}
				}
				// When not chasing and outOfRangeState is set, being out of start range with no
				// swing running means leaving. Mid-swing, only a target beyond abortAttackRange
				// cancels, and only when no end event is configured to finish the swing.
				if (this.outOfRangeState != null && !flag)
				{
					if (num > this.startAttackRange && !this.doingAttackAnimation && !this.doingAnimation)
					{
						this.stateMachine.ChangeState(this.outOfRangeState);
						return;
					}
					if (num > this.abortAttackRange && this.doingAttackAnimation && !this.hasEndAttackAnimationParameter)
					{
						this.AbortAttack();
						this.stateMachine.ChangeState(this.outOfRangeState);
						return;
					}
				}
				if (this.noVisionState != null && !Helper.HasVisionToPlayer(this.targetPlayer, base.transform.position, false, this.ignoreObstructionDuringAttack, QueryTriggerInteraction.Ignore))
				{
					this.stateMachine.ChangeState(this.noVisionState);
					return;
				}
				// A new swing needs the last one fully finished and the cooldown over. After the
				// first attack of this entry, attackDoneAlternateState, if set, takes over
				// instead.
				if (!flag && !this.doingAnimation && !this.doingAttackAnimation && this.canAttack)
				{
					if (this.hasAttacked && this.attackDoneAlternateState != null)
					{
						this.stateMachine.ChangeState(this.attackDoneAlternateState);
						return;
					}
					if (this.WithinAttackAngle(this.targetPlayer))
					{
						this.StartAttack(this.targetPlayer);
					}
				}
				if (this.rotateTowardsTarget && !flag)
				{
					float targetRotationSpeed = this.GetTargetRotationSpeed();
					float num2 = 0f;
					if (this.lerpRotateSpeed)
					{
						// Eases the turn rate in: at rotationLerpSpeed 1 and 60 fps, each frame
						// closes about 1/60 of the gap. The rate is zeroed on entry, at swing
						// start and at the end event, so turning restarts slowly.
						this.currentRotationSpeed = Mathf.Lerp(this.currentRotationSpeed, targetRotationSpeed, Time.deltaTime * this.rotationLerpSpeed);
						num2 = this.currentRotationSpeed;
					}
					else
					{
						num2 = targetRotationSpeed;
					}
					if (targetRotationSpeed != 0f)
					{
						Transform model = this.stateMachine.movement.model;
						Vector3 position = this.stateMachine.transform.position;
						Vector3 feetPosition = this.targetPlayer.FeetPosition;
						feetPosition.y = position.y;
						Vector3 direction = feetPosition - position;
						// Rigidbody_LookObstruction turns the whole state machine transform; the
						// other listed types turn only the model through LookDirection.
						switch (this.chaseAttackMovementType)
						{
						case MovementType.Translate:
						case MovementType.NavmeshAgent:
						case MovementType.CharacterController:
						case MovementType.None:
						case MovementType.GoldenRule:
						case MovementType.Translate_Simple:
						case MovementType.Rigidbody:
							this.stateMachine.movement.LookDirection(this.stateMachine.movement.model, direction, num2, this.ignoreZRotation);
							break;
						case MovementType.Rigidbody_LookObstruction:
							this.stateMachine.transform.rotation = Quaternion.Lerp(this.stateMachine.transform.rotation, Quaternion.LookRotation(direction, Vector3.up), Time.deltaTime * num2);
							break;
						}
					}
				}
			}
		}
		else if (this.chaseWhileAttacking)
		{
			// Non-host instances make no decisions and only mirror the Speed blend from their own
			// nearest player, easing at 6 per second instead of 4.
			Network_Player network_Player2 = Helper.ClosestPlayerToPoint(this.stateMachine.transform.position, false);
			if (network_Player2 != null)
			{
				if (Vector3.Distance(base.transform.position, network_Player2.FeetPosition) > this.startAttackRange)
				{
					if (this.animatorController != null && this.animatorController.animator != null)
					{
						this.animatorController.SetFloat("Speed", Mathf.MoveTowards(this.animatorController.animator.GetFloat("Speed"), 2f, Time.deltaTime * 6f));
					}
				}
				else if (this.animatorController != null && this.animatorController.animator != null)
				{
					this.animatorController.SetFloat("Speed", Mathf.MoveTowards(this.animatorController.animator.GetFloat("Speed"), 0f, Time.deltaTime * 6f));
				}
			}
		}
	}

	/// <summary>
	/// Ignored unless this state is active. On the host, the attack event deals the hit and the end
	/// event frees doingAnimation for the next swing. Elsewhere only the attack event counts, and
	/// Attack then plays effects and stops before the host logic.
	/// </summary>
	protected virtual void OnAnimationEvent(string animationEventName)
	{
		if (!this.active)
		{
			return;
		}
		if (Raft_Network.IsHost)
		{
			if (animationEventName == this.attackAnimationParameter)
			{
				this.Attack(this.targetPlayer);
				return;
			}
			if (animationEventName == this.endAttackAnimationParameter)
			{
				this.doingAnimation = false;
				this.currentRotationSpeed = 0f;
				return;
			}
		}
		else if (animationEventName == this.attackAnimationParameter)
		{
			this.Attack(this.targetPlayer);
		}
	}

	protected virtual void StartAttack(Network_Player player)
	{
		if (player == null)
		{
			return;
		}
		if (this.animatorController != null && this.animatorController.animator != null)
		{
			this.animatorController.animator.ResetTrigger("Abort");
		}
		if (Raft_Network.IsHost)
		{
			this.canAttack = false;
			// The cooldown starts at swing start, not at the hit: with attackCooldown 1 and
			// offsets -0.2 and 0.3, the next swing may begin 0.8 to 1.3 seconds later.
			base.Invoke("ResetAttackCooldown", this.GetNewAttackCooldown());
			// Without an attack parameter, the hit is applied in this same frame by calling
			// OnAnimationEvent directly, and the swing flags are never set.
			if (!this.hasAttackAnimationParameter)
			{
				if (this.animatorController != null)
				{
					this.animatorController.SetTrigger(this.attackAnimationParameter);
				}
				this.OnAnimationEvent(this.attackAnimationParameter);
				return;
			}
			// These flags hold off retargeting, leaving and new swings until the attack event
			// clears them, and then the end event if one is configured.
			this.doingAttackAnimation = true;
			this.doingAnimation = true;
			this.currentRotationSpeed = 0f;
			if (this.animatorController != null)
			{
				this.animatorController.SetTrigger(this.attackAnimationParameter);
			}
		}
	}

	/// <summary>
	/// Effects play on every instance. On the host, range and angle are checked again at the hit
	/// moment, so a target that moved away during the swing is missed.
	/// </summary>
	protected virtual void Attack(Network_Player player)
	{
		if (this.attackParticles != null)
		{
			this.attackParticles.Play();
		}
		FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_attack, base.transform.position);
		if (player == null)
		{
			return;
		}
		if (Raft_Network.IsHost)
		{
			bool flag = false;
			if (Vector3.Distance(this.stateMachine.transform.position, player.FeetPosition) <= this.effectiveAttackRange && this.WithinAttackAngle(player))
			{
				// Hit sound is rate-limited: with a cooldown of 2, hits at 10, 11 and 12.5 seconds
				// play it at 10 and 12.5 only.
				if (Time.time - this.successfullAttackTimeStamp > this.successfullAttackSoundCooldown && this.eventRef_successfullAttack != string.Empty)
				{
					this.soundManager.PlayOneShotNetworked(this.eventRef_successfullAttack, this.stateMachine.transform.position);
					this.successfullAttackTimeStamp = Time.time;
				}
				this.networkHost.DamageEntity(player.Stats, null, this.AttackDamage, player.transform.position, Vector3.up, EntityType.Enemy, null);
				flag = true;
				// Kill analytics are sent only when the player is dead after this damage and the
				// AI has a network behaviour parent.
				if (player.Stats.IsDead)
				{
					AI_NetworkBehaviour componentInParent = base.GetComponentInParent<AI_NetworkBehaviour>();
					if (componentInParent != null)
					{
						AnalyticsHelper.CustomEventString(AnalyticsEvent.ANIMAL_KILLPLAYER, new Dictionary<string, object>
						{
							{
								"AnimalType",
								componentInParent.behaviourType
							}
						});
					}
				}
			}
			// hasAttacked lets UpdateState hand over to attackDoneAlternateState. doingAnimation
			// stays true when an end event exists, so the AI waits for the animation to finish.
			this.hasAttacked = true;
			this.doingAttackAnimation = false;
			if (!this.hasEndAttackAnimationParameter)
			{
				this.doingAnimation = false;
			}
			if (flag)
			{
				this.SuccessFullAttackCall(player);
				return;
			}
			this.MissedAttackCall();
		}
	}

	protected virtual void MissedAttackCall()
	{
		if (this.attackMissedState != null)
		{
			this.stateMachine.ChangeState(this.attackMissedState);
		}
	}

	protected virtual void SuccessFullAttackCall(Network_Player player)
	{
	}

	private void ResetAttackCooldown()
	{
		this.canAttack = true;
	}

	/// <summary>
	/// During the swing up to the hit, rotationSpeedWhenAttacking applies. In the recovery window
	/// after the hit but before the end event, rotation stops when rotateWhileAnimating is off.
	/// </summary>
	protected float GetTargetRotationSpeed()
	{
		float num = this.doingAttackAnimation ? this.rotationSpeedWhenAttacking : this.rotationSpeed;
		if (!this.rotateWhileAnimating && this.doingAnimation && !this.doingAttackAnimation)
		{
			num = 0f;
		}
		return num;
	}

	/// <summary>
	/// With no player, a running swing is aborted and the state leaves for noTargetState. Otherwise
	/// the target changes only between swings, so a swing stays on the player it started on.
	/// </summary>
	private void SwitchTargetPlayer(Network_Player player)
	{
		if (player == null)
		{
			if (this.doingAttackAnimation)
			{
				this.AbortAttack();
			}
			this.stateMachine.ChangeState(this.noTargetState);
			return;
		}
		if (this.targetPlayer != player && !this.doingAttackAnimation)
		{
			this.targetPlayer = player;
		}
	}

	private bool WithinAttackAngle(Network_Player player)
	{
		// attackAngle 0 turns the check off; otherwise the angle from the model to the player must
		// be strictly below it.
		return this.attackAngle == 0f || Helper.GetAngleBetweenObjects(this.stateMachine.movement.model, player.transform, true) < this.attackAngle;
	}

	private float GetNewAttackCooldown()
	{
		return this.attackCooldown + UnityEngine.Random.Range(this.minAttackCooldownOffset, this.maxAttackCooldownOffset);
	}

	/// <summary>
	/// Types without a case here, such as CharacterController or None, produce no chase movement.
	/// </summary>
	private void HandleChaseAttackMovement(Vector3 targetPoint, MovementType chaseAttackMovement)
	{
		switch (chaseAttackMovement)
		{
		case MovementType.Translate:
			this.stateMachine.movement.MoveLookObstruction_Translate(this.stateMachine.transform, targetPoint, this.stateMachine.movement.MovementSpeed, this.stateMachine.movement.RotationSpeed);
			return;
		case MovementType.NavmeshAgent:
			this.stateMachine.movement.MoveLook_Navmesh(this.targetPlayer.FeetPosition, this.stateMachine.movement.MovementSpeed);
			return;
		case MovementType.Rigidbody_LookObstruction:
			this.stateMachine.movement.MoveLookObstruction_RigidBodyMove(this.stateMachine.transform, targetPoint, this.stateMachine.movement.MovementSpeed, this.stateMachine.movement.RotationSpeed, this.stateMachine.rigid);
			return;
		case MovementType.GoldenRule:
			this.stateMachine.movement.GoldenRuleMovement(targetPoint, this.stateMachine.rigid, this.stateMachine.movement.MovementSpeed);
			return;
		case MovementType.Translate_Simple:
			this.stateMachine.movement.MoveLook_Translate(this.stateMachine.transform, targetPoint, this.stateMachine.movement.MovementSpeed, this.stateMachine.movement.RotationSpeed);
			return;
		}
	}

	/// <summary>
	/// StartAttack resets this Abort trigger, so one left unconsumed cannot cancel the next swing.
	/// </summary>
	protected virtual void AbortAttack()
	{
		if (this.animatorController != null)
		{
			this.animatorController.SetTrigger("Abort");
		}
		this.doingAttackAnimation = false;
		this.doingAnimation = false;
	}

	[SerializeField]
	protected AI_State noTargetState;

	[SerializeField]
	protected AI_State outOfRangeState;

	[SerializeField]
	protected AI_State noVisionState;

	[SerializeField]
	protected AI_State attackDoneAlternateState;

	[SerializeField]
	protected AI_State attackMissedState;

	[SerializeField]
	private float attackCooldown = 1f;

	[Tooltip("Determines how close to target we need to be start attack animation")]
	[SerializeField]
	protected float startAttackRange = 1.5f;

	/// <summary>
	/// Measured at the hit moment from the state machine position. 1.7 against a start range of 1.5
	/// lets a target who steps back slightly still be hit.
	/// </summary>
	[SerializeField]
	[Tooltip("Determines how far into the attack it will reach")]
	protected float effectiveAttackRange = 1.7f;

	[Tooltip("If target is more than this distance away during attack animation, switch to outOfRangeState")]
	[SerializeField]
	[FormerlySerializedAs("finishAttackRange")]
	protected float abortAttackRange = 1.5f;

	[SerializeField]
	private float minAttackCooldownOffset;

	[SerializeField]
	private float maxAttackCooldownOffset;

	[SerializeField]
	protected float attackDamage = 10f;

	[SerializeField]
	[Tooltip("Maximum angle between forward and target that counts as hit")]
	protected float attackAngle = 10f;

	[SerializeField]
	protected bool chaseWhileAttacking;

	[SerializeField]
	protected float chaseMovementSpeed = 1f;

	[SerializeField]
	protected float chaseDistance = 5f;

	[SerializeField]
	private MovementType chaseAttackMovementType = MovementType.NavmeshAgent;

	[SerializeField]
	protected bool rotateTowardsTarget = true;

	[SerializeField]
	private bool rotateWhileAnimating = true;

	[SerializeField]
	private bool lerpRotateSpeed;

	[SerializeField]
	private float rotationSpeed = 5f;

	[SerializeField]
	protected float rotationSpeedWhenAttacking = 5f;

	[SerializeField]
	private float rotationLerpSpeed = 1f;

	[SerializeField]
	private bool ignoreZRotation;

	[SerializeField]
	protected string attackAnimationParameter = string.Empty;

	[SerializeField]
	protected string endAttackAnimationParameter = string.Empty;

	[SerializeField]
	protected AnimatorController animatorController;

	[SerializeField]
	private ParticleSystem attackParticles;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_attack;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_successfullAttack = string.Empty;

	[SerializeField]
	private float successfullAttackSoundCooldown;

	[SerializeField]
	private bool ignoreObstructionDuringAttack;

	private float successfullAttackTimeStamp;

	private bool canAttack = true;

	/// <summary>
	/// doingAttackAnimation runs from swing start to the hit. doingAnimation runs from swing start
	/// to the end event, or to the hit when there is no end event.
	/// </summary>
	protected bool doingAttackAnimation;

	protected bool doingAnimation;

	protected bool hasAttackAnimationParameter;

	protected bool hasEndAttackAnimationParameter;

	private bool hasAttacked;

	private Vector3 startChasePosition;

	protected Network_Host networkHost;

	protected Network_Player targetPlayer;

	private float currentRotationSpeed;

	private EntityVariables gamemodeVariables;

	private SoundManager soundManager;
}
