/*
 * Runs the boss's repeated leap attack, driven only by the host. On entry, normal movement and
 * rotation are zeroed and a coroutine runs numberOfJumps leaps. For each leap it turns the model
 * toward a landing point and fires the jump trigger. It waits for the animation event that ends
 * the charge, then moves the body along a Bezier arc to the point. On landing the host sends the
 * point to the other peers. Every peer then shakes the camera, damages and knocks back its own
 * player if close enough, and asks the boss machine for an acid pool. When the leaps run out or no
 * target is found, control passes to nextState.
 */
using FMODUnity;
using System;
using System.Collections;
using UnityEngine;

public class AI_State_BunnyJump : AI_State
{
    /// <summary>
    /// Chooses how GetNewTargetPosition picks a landing point: toward the nearest valid player with
    /// movement prediction, in a random horizontal direction, or straight ahead of the model.
    /// </summary>
    public enum JumpType
    {
        Random,
        TowardPlayer,
        StraightLine
    }
    [SerializeField] private float predictionDistance = 3.5f;
    [SerializeField] private JumpType jumpType;
    [SerializeField] private AI_StateMachine_HyenaBoss bossSM;
    [SerializeField] private AI_State nextState = null;

    [SerializeField] private AnimatorController animatorController = null;
    [SerializeField] private int numberOfJumps = 3;
    [SerializeField] private float jumpHeight = 1f;
    [SerializeField] private float jumpTime = 1f;
    [SerializeField] private float stunDelay = 1f;
    [SerializeField] private float rotationSpeed = 1f;
    [SerializeField] private float rotateLerpSpeed = 1f;
    [SerializeField] private float damageRange = 1f;
    [SerializeField] private float damage = 1f;
    [SerializeField] private float knockbackForce = 1f;

    [SerializeField] private float shakeRange = 25f;
    /// <summary>
    /// Random and straight-line leaps draw their length from this interval. Its maxValue also caps
    /// player-directed leaps and scales the height of the arc.
    /// </summary>
    [SerializeField] private Interval_Float jumpDistance;
    /// <summary>
    /// Animation event names matched in OnAnimationEvent. The attack event also ends the charge
    /// wait in JumpAttack.
    /// </summary>
    [SerializeField] private string attackStartAnimationParameter;
    [SerializeField] private string attackAnimationParameter;
    [SerializeField] private string attackEndAnimationParameter;

    [SerializeField] private ParticleSystem landParticles;

    [SerializeField] private SO_CameraShaker cameraShakeData = null;

    [SerializeField][EventRef] private string eventRef_jumpStart;
    [EventRef] [SerializeField] private string eventRef_jump;
    [EventRef] [SerializeField] private string eventRef_jumpEnd;
    [SerializeField][EventRef] private string eventRef_jumpDamagePlayer;
    #region Debug
    /// <summary>
    /// Visible in the inspector. currentJumpCount counts down the leaps left, and chargingJump is
    /// set before the jump trigger and cleared by the attack animation event.
    /// </summary>
    [SerializeField] private int currentJumpCount = 0;
    [SerializeField] private bool chargingJump = false;
    #endregion

    private Raft_Network _network;
    /// <summary>
    /// Fetched from ComponentManager on first use and cached.
    /// </summary>
    private Raft_Network Network
    {
        get
        {
            if (_network == null)
            {
                _network = ComponentManager<Raft_Network>.Value;
            }
            return _network;
        }
    }

    private Network_Host networkHost;
    /// <summary>
    /// Its ObjectIndex addresses the landing RPC to this boss on the other peers.
    /// </summary>
    private AI_NetworkBehaviour messageReciever = null;

    private Coroutine coroutine;

    private ScreenEffectManager screenEffectManager = null;

    protected override void Start()
    {
        base.Start();

        this.messageReciever = this.stateMachine.GetComponent<AI_NetworkBehaviour>();
        if (animatorController != null)
        {
            this.animatorController.OnAnimationEvent += OnAnimationEvent;
        }
        screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
    }

    private void OnAnimationEvent(string animationEventName)
    {
        // Events are ignored while the state is inactive, so no sounds play and chargingJump is
        // not changed outside this state.
        if (this.active)
        {
            if (animationEventName == attackAnimationParameter)
            {
                RuntimeManager.PlayOneShotSafe(eventRef_jump, stateMachine.transform.position);
                // Clearing this ends the charge loop in JumpAttack. If the event never arrives,
                // the coroutine keeps turning and never leaps.
                chargingJump = false;
            }
            else if (animationEventName == attackStartAnimationParameter)
            {
                RuntimeManager.PlayOneShotSafe(eventRef_jumpStart, stateMachine.transform.position);
            }
            else if (animationEventName == attackEndAnimationParameter)
            {
                RuntimeManager.PlayOneShotSafe(eventRef_jumpEnd, stateMachine.transform.position);
            }
        }
    }

    public override void EnterState()
    {
        base.EnterState();
        // Movement and rotation are zeroed so that only the coroutine moves and turns the body.
        this.stateMachine.movement.SetMovementType(MovementType.None);
        this.stateMachine.movement.SetMovementSpeed(0f, true);
        this.stateMachine.movement.SetRotationSpeed(0f, true);
        
        // Clients do not run the coroutine; they receive the landing through FakeDeserialize.
        if (Raft_Network.IsHost)
        {
            coroutine = StartCoroutine(JumpAttack());
        }

    }

    public override void ExitState()
    {
        base.ExitState();
        // Stopping the coroutine partway through a leap leaves the body wherever the arc had
        // reached.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    /// <summary>
    /// Called on every peer at each landing: the host calls it directly and the others call it from
    /// FakeDeserialize. Each peer can damage only its own player. Damage is scaled by the game mode
    /// multiplier; for example, damage 10 with multiplier 1.5 deals 15.
    /// </summary>
    private void DamageLocalPlayerInRange(Vector3 centerPoint)
    {
        if (landParticles != null)
        {
            landParticles.Play();
        }
        if (screenEffectManager != null && cameraShakeData != null)
        {
            screenEffectManager.ShakeCamera(cameraShakeData, centerPoint, shakeRange);
        }

        Network_Player localPlayer = ComponentManager<Network_Player>.Value;
        if (localPlayer != null)
        {
            if (Helper.LocalPlayerIsWithinDistance(centerPoint, damageRange)) //is within Damage Range
            {
                if (networkHost == null)
                {
                    networkHost = ComponentManager<Network_Host>.Value;
                }
                float calculatedDamage = damage * GameModeValueManager.GetCurrentGameModeValue().utopiaBossVariables.damageMultiplier;
                networkHost.DamageEntity(localPlayer.Stats, null, calculatedDamage, localPlayer.transform.position, Vector3.up, EntityType.Enemy);
                // The knockback is horizontal, pointing from the boss toward the player and scaled
                // to knockbackForce.
                localPlayer.PersonController.AddExternalVelocity((localPlayer.transform.position - stateMachine.transform.position).XZOnly().normalized * knockbackForce, 2f);
                RuntimeManager.PlayOneShotAttachedSafe(eventRef_jumpDamagePlayer, localPlayer.gameObject);
            }
        }
    }

    private IEnumerator JumpAttack()
    {
        Vector3 targetPosition = stateMachine.transform.position;

        // Checked once before any leap, so that with no target the state exits without turning or
        // jumping.
        if (!GetNewTargetPosition(ref targetPosition))
        {
            stateMachine.ChangeState(nextState);
            yield break;
        }

        currentJumpCount = numberOfJumps;

        while (currentJumpCount > 0)
        {
            float angle = float.MaxValue;
            // The model turns until its horizontal facing is within 15 degrees of the direction to
            // the target. The target is refreshed every frame, so a moving player is followed
            // while the boss aims.
            while (angle > 15f)
            {
                if (!GetNewTargetPosition(ref targetPosition))
                {
                    stateMachine.ChangeState(nextState);
                    yield break;
                }
                stateMachine.movement.ChangeRotationSpeedTowards(rotationSpeed, rotateLerpSpeed);
                stateMachine.movement.Look( stateMachine.movement.model, targetPosition, stateMachine.movement.RotationSpeed, true);
                Vector3 dirTowards = targetPosition - stateMachine.transform.position;
                angle = Mathf.Abs(Vector3.Angle(dirTowards.XZOnly(), stateMachine.movement.model.forward.XZOnly()));
                yield return null;
            }
            chargingJump = true;
            animatorController.SetTrigger("Attack_BossJump");
            // While charging, the target keeps updating and the model turns at three times the
            // rotation speed, so the leap uses the latest point.
            while(chargingJump)
            {
                if (!GetNewTargetPosition(ref targetPosition)) //Update position as to make the jump more precise as we determine the distance at the end
                {
                    stateMachine.ChangeState(nextState);
                    yield break;
                }
                stateMachine.movement.ChangeRotationSpeedTowards(rotationSpeed, rotateLerpSpeed);
                stateMachine.movement.Look(stateMachine.movement.model, targetPosition, stateMachine.movement.RotationSpeed * 3, true);
                yield return null;
            }

            Vector3 startPosition = stateMachine.transform.position;
            float startTime = Time.time;
            float normalizedTime = 0;

            //make jump higher depending on distance as to not make really short jumps "flat" and boring
            float distance = Vector3.Distance(startPosition, targetPosition);
            // Arc height grows with leap length relative to the longest allowed leap. For example,
            // with maxValue 10 and jumpHeight 2, a 5-unit leap peaks at height 1.
            float currentJumpHeight = (distance / jumpDistance.maxValue) * jumpHeight;

            while (normalizedTime < 1f)
            {
                // Clamp01 makes the final frame land exactly on targetPosition before the loop
                // ends. With jumpTime 1 the leap takes one second.
                normalizedTime = Mathf.Clamp01((Time.time - startTime) / jumpTime);
                stateMachine.transform.position = Helper.GetBezierCurveValue(startPosition, targetPosition, currentJumpHeight, normalizedTime);
                yield return null;
            }

            currentJumpCount -= 1;

            // The landing point is sent to the other peers so that each one applies the damage to
            // its own player and spawns its own acid pool.
            Network.RPC(new Message_NetworkBehaviour_ID_Vector3(Messages.HyenaBoss_LandJump, Network.NetworkIDManager, this.messageReciever.ObjectIndex, targetPosition), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            DamageLocalPlayerInRange(targetPosition);
            if (bossSM != null)
            {
                bossSM.CreateAcidPool(targetPosition, 4f);
            }

            // After the stun delay, rotation speed is reset to zero so that the next aim ramps up
            // again through ChangeRotationSpeedTowards.
            yield return new WaitForSeconds(stunDelay);
            stateMachine.movement.SetRotationSpeed(0f, true);
        }

        stateMachine.ChangeState(nextState);
    }

    /// <summary>
    /// Writes a landing point into targetPosition and returns true. It returns false and leaves
    /// targetPosition unchanged when the closest player within 25 units is not a valid target or
    /// the jump type is unknown. Every branch snaps the raw point to the navmesh through Helper.
    /// </summary>
    private bool GetNewTargetPosition(ref Vector3 targetPosition)
    {
        if (jumpType == JumpType.TowardPlayer)
        {
            Network_Player player = Helper.ClosestPlayerToPoint(stateMachine.transform.position, 25f, false, false);
            if (bossSM.IsValidTarget(player))
            {
                Vector3 targetPos = player.MovementDeltaTracker.GetApproximateTrackedTransformPositionWithDeltaMovement(predictionDistance, false);
                // The predicted point is flattened to the boss's height, and the offset is capped
                // at maxValue. For example, a player 20 units away with a maxValue of 12 gives a
                // point 12 units away along the same line.
                targetPos.y = stateMachine.transform.position.y;
                Vector3 distance = Vector3.ClampMagnitude(targetPos - stateMachine.transform.position, jumpDistance.maxValue);
                Vector3 target = stateMachine.transform.position + distance;
                targetPosition = Helper.GetClosestPointOnNavMeshInDirectionTo(stateMachine.transform.position, target, 0f, 1f, 2f);
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (jumpType == JumpType.Random)
        {
            // Picks a random horizontal unit direction and multiplies it by a random distance from
            // jumpDistance.
            Vector3 target = stateMachine.transform.position + UnityEngine.Random.insideUnitSphere.XZOnly().normalized * jumpDistance.GetRandomValue();
            targetPosition = Helper.GetClosestPointOnNavMeshInDirectionTo(stateMachine.transform.position, target, 0f, 1f, 2f);
            return true;
        }
        else if (jumpType == JumpType.StraightLine)
        {
            Vector3 target = stateMachine.transform.position + stateMachine.movement.model.forward.XZOnly().normalized * jumpDistance.GetRandomValue();
            targetPosition = Helper.GetClosestPointOnNavMeshInDirectionTo(stateMachine.transform.position, target, 0f, 1f, 2f);
            return true;
        }
        else
        {
            return false;
        }
    }

    #region Network
    /// <summary>
    /// Handles the landing message on receiving peers by applying the same landing effects at the
    /// sent point. It returns false whether or not the message type matches.
    /// </summary>
    public bool FakeDeserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        Messages type = msg.Type;
        if (type != Messages.HyenaBoss_LandJump)
        {
            return false;
        }
        else
        {
            Message_NetworkBehaviour_ID_Vector3 message = msg as Message_NetworkBehaviour_ID_Vector3;
            DamageLocalPlayerInRange(message.Vector);
            if (bossSM != null)
            {
                bossSM.CreateAcidPool(message.Vector, 4f);
            }
            return false;
        }
    }
    #endregion
}
