/*
 * Runs a melee attack as a timed leap onto the player. On the host, StartAttack starts JumpAttack,
 * which waits while chargingJump is set; Attack clears that flag and turns on the damage box for
 * jumpTime. The coroutine then snaps a landing point to the nav mesh and aborts if that point is
 * too high. Otherwise it moves along a curve for jumpTime, waits stunDelay, clears the animation
 * flags and may hand over to the too-close state. The landing animation event plays particles,
 * camera shake and sound.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;

public class AI_State_MeleeAttack_Jump : AI_State_MeleeAttack
{
    [SerializeField, Tooltip("Switches to this state if distance to target is less then minJumpDistance")]
    private AI_State toCloseToJumpState;

    [SerializeField] private float minJumpDistance = 1.0f;

    /// <summary>
    /// When positive, the landing point moves this much further along the line from the start,
    /// snapped to the nav mesh.
    /// </summary>
    [SerializeField] private float extraJumpDistance = 0.0f;

    [SerializeField] private float jumpHeight = 1.0f;

    [SerializeField] private float jumpTime = 1.0f;

    /// <summary>
    /// How far the landing point may rise above the start; a higher point aborts the jump.
    /// </summary>
    [SerializeField] private float maxYDiff = 1.5f;

    [SerializeField] private float stunDelay = 0.5f;

    [SerializeField] private DamageBox damageBox;

    [SerializeField] private ParticleSystem landParticles;

    [SerializeField] private SO_CameraShaker cameraShakeData;

    [SerializeField] private float shakeRange = 10.0f;

    /// <summary>
    /// When set, the landing point uses the player's tracked movement projected by
    /// predictedJumpLenght instead of the current feet position.
    /// </summary>
    [SerializeField] private bool isPredictive = false;

    [SerializeField] private float predictedJumpLenght = 5.0f;
    [EventRef]
    [SerializeField] private string eventRef_landJump;
    /// <summary>
    /// True from StartAttack until Attack; JumpAttack waits on it, so the leap begins only after
    /// the wind-up.
    /// </summary>
    private bool chargingJump = false;
    private ScreenEffectManager screenEffectManager;

    protected override void Start()
    {
        base.Start();
        screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
        // Damage is rounded up, so 2.1 becomes 3.
        damageBox.SetDamageAmount(Mathf.CeilToInt(AttackDamage));
    }

    protected override void OnAnimationEvent(string animationEventName)
    {
        base.OnAnimationEvent(animationEventName);

        // Landing effects play only while this state is active.
        if (active)
        {
            if (animationEventName == endAttackAnimationParameter)
            {
                if (landParticles != null)
                {
                    landParticles.Play();
                }
                if (screenEffectManager != null)
                {
                    if (cameraShakeData != null)
                    {
                        screenEffectManager.ShakeCamera(cameraShakeData, transform.position, shakeRange);
                    }
                }
                RuntimeManager.PlayOneShotAttachedSafe(eventRef_landJump, gameObject);
            }
        }
    }

    public override void EnterState()
    {
        base.EnterState();

        //Disable hitbox as we enter the state, in some cases the hitbox getting activated while not attacking
        damageBox.SetDamageBoxActive(false);

        // If the closest player within startAttackRange is already nearer than minJumpDistance,
        // the host hands over to the too-close state at once.
        if (Raft_Network.IsHost && HasToCloseToJumpState())
        {
            Network_Player closestPlayer = Helper.ClosestPlayerToPoint(stateMachine.transform.position, startAttackRange);
            if (closestPlayer != null)
            {
                HandleTargetCloseCheck(closestPlayer);
            }
        }
    }

    public override void ExitState()
    {
        base.ExitState();
        damageBox.SetDamageBoxActive(false);
        // Stopping coroutines ends any jump in progress, so the curve stops driving the position.
        StopAllCoroutines();
        chargingJump = false;
    }

    protected override void StartAttack(Network_Player player)
    {
        base.StartAttack(player);
        damageBox.SetDamageBoxActive(false);

        if (Raft_Network.IsHost)
        {
            chargingJump = true;
            StartCoroutine(JumpAttack(player));
        }
    }

    protected override void Attack(Network_Player player)
    {
        //We might only have gotten close to the target because we walked past it, so the player may no longer be in relation to the trajectory of the jumo
        if (Raft_Network.IsHost)
        {
            // The host cancels the attack when the player can't be seen from here and falls back
            // to the out-of-range state.
            if (!Helper.HasVisionToPlayer(player, transform.position))
            {
                AbortAttack();
                stateMachine.ChangeState(outOfRangeState);
                return;
            }
        }

        chargingJump = false;
        damageBox.SetDamageBoxActive(true, true);
        // Cancelling the pending disable first gives a repeated Attack a full jumpTime window
        // instead of ending with the earlier timer.
        CancelInvoke(nameof(DisableDamageBox));
        Invoke(nameof(DisableDamageBox), jumpTime);
    }

    protected override void AbortAttack()
    {
        base.AbortAttack();
        StopAllCoroutines();
        chargingJump = false;
        rotateTowardsTarget = true;
    }

    private void DisableDamageBox()
    {
        damageBox.SetDamageBoxActive(false);
    }

    private IEnumerator JumpAttack(Network_Player player)
    {
        if (player == null)
        {
            yield break;
        }

        while (chargingJump)
        {
            yield return null;
        }

        Vector3 startPosition = stateMachine.transform.position;
        Vector3 targetPosition = Vector3.zero;
        if (!isPredictive)
        {
            // Snapped to the nav mesh point near the player's feet, searching within 2 units, or 3
            // units when predicting.
            targetPosition = Helper.GetClosestPointOnNavMesh(player.FeetPosition, 2f);
        }
        else
        {
            targetPosition = Helper.GetClosestPointOnNavMesh(player.MovementDeltaTracker.GetApproximateTrackedTransformPositionWithDeltaMovement(predictedJumpLenght), 3f);
        }

        if (extraJumpDistance > 0)
        {
            targetPosition = Helper.GetClosestPointOnNavMeshInDirectionTo(startPosition, targetPosition, extraJumpDistance, 0.2f, 3f);
        }

        // The jump aborts when the snapped point is more than 2 units above or below the player's
        // feet, or rises above the start by more than maxYDiff. With maxYDiff at 1.5, a point 2
        // units higher is rejected, but a drop is never rejected by the height check.
        float targetY = Mathf.Abs(targetPosition.y - player.FeetPosition.y);
        float yDiff = targetPosition.y - stateMachine.transform.position.y;
        if (targetY > 2 || yDiff > 0 && yDiff > maxYDiff)
        {
            AbortAttack();
            stateMachine.ChangeState(outOfRangeState);
            yield break;
        }

        float startTime = Time.time;
        float normalizedTime = 0;

        // Example: with startAttackRange 6 and jumpHeight 1, a 3 unit jump arcs 0.5 high, and a
        // jump of the full range reaches jumpHeight.
        float jumpDistance = Vector3.Distance(startPosition, targetPosition);
        //Scale with how far it jumps, so that it doesnt look weird when it iump shorter distances
        float currentJumpHeight = jumpDistance / startAttackRange * jumpHeight;
        rotateTowardsTarget = false;
        while (normalizedTime < 1)
        {
            // Based on elapsed time, so the jump lasts jumpTime at any frame rate, and the clamp
            // ends it exactly at 1.
            normalizedTime = Mathf.Clamp01((Time.time - startTime) / jumpTime);

            stateMachine.transform.position = Helper.GetBezierCurveValue(startPosition, targetPosition, currentJumpHeight, normalizedTime);
            Transform jumpModel = stateMachine.movement.model;
            // A flattened direction keeps the model upright while it turns toward the landing
            // point.
            Vector3 direction = targetPosition.XZOnly() - startPosition.XZOnly();
            jumpModel.rotation = Quaternion.Lerp(jumpModel.rotation, Quaternion.LookRotation(direction, Vector3.up), Time.deltaTime * rotationSpeedWhenAttacking);
            yield return null;
        }

        //Landed, pause for a while before going back to chasing or resting in outOfRange
        yield return new WaitForSeconds(stunDelay);

        // doingAnimation is cleared only when no end-attack animation parameter is set;
        // doingAttackAnimation is always cleared.
        if (!hasEndAttackAnimationParameter)
        {
            doingAnimation = false;
        }
        doingAttackAnimation = false;

        rotateTowardsTarget = true;
        HandleTargetCloseCheck(player);
    }

    /// <summary>
    /// Switches to toCloseToJumpState and returns true when that state is set and the player's feet
    /// are nearer than minJumpDistance; with a value of 1, a player 0.8 units away triggers the
    /// switch.
    /// </summary>
    private bool HandleTargetCloseCheck(Network_Player player)
    {
        if (player == null)
        {
            return false;
        }
        if (HasToCloseToJumpState() && Vector3.Distance(stateMachine.transform.position, player.FeetPosition) < minJumpDistance)
        {
            stateMachine.ChangeState(toCloseToJumpState);
            return true;
        }
        return false;
    }

    private bool HasToCloseToJumpState()
    {
        return toCloseToJumpState != null;
    }
}
