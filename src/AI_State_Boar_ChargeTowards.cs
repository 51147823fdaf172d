/*
 * Drives a boar's charge at its enemy target. On entry the host picks a random charge distance and
 * finds a navmesh point in the direction of the target's feet. Each host update then moves the
 * boar toward that point, by translation or by the navmesh agent, and counts the elapsed time. The
 * state hands off to the slide state near the point and to the done state on timeout or arrival,
 * unless KeepCharging holds. A horn damage box, subscribed only while the state is active, reports
 * hits and triggers impale messaging. Exit releases any carried player and restores movement and
 * fearlessness.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.AI;

public class AI_State_Boar_ChargeTowards : AI_State
{
    [Space(10)]
    [SerializeField] private AI_State chargeInterruptedState;
    [SerializeField] private AI_State chargeDoneState;

    [SerializeField] private AI_State_Boar_Slide boarSlideState;

    [Space(10)]
    [SerializeField] private float minChargeDistance = 20;
    [SerializeField] private float maxChargeDistance = 35;
    [SerializeField] private float maxChargeDuration = 6;
    /// <summary>
    /// Used twice: as the search distance around the target's feet and as the farthest the boar may
    /// be from that point for it to be accepted.
    /// </summary>
    [SerializeField] private float autoUpdateChargeTargettingDistance = 10;
    [SerializeField] private bool isAutoUpdatingChargeTargetting = false;
    /// <summary>
    /// Only consulted when keepChargingWhileCloseToTarget is on; the boar must be strictly closer
    /// than this to the target's feet.
    /// </summary>
    [SerializeField] private float distanceToKeepCharging = 5;
    [SerializeField] private bool keepChargingWhileCloseToTarget = false;

    [Space(10)]
    [SerializeField] private bool isFearlessInState = true;
    [SerializeField] private float stateChargeSpeed = 20;
    [SerializeField] private float stateChargeModelTurnRate = 10;
    [SerializeField] private float stateNavAgentAngularSpeed = 120;
    [SerializeField] private float stateNavAgentAcceleration = 50;
    [SerializeField] private float distanceToPointStartSliding = 8;
    [SerializeField] private float distanceToChargePointMinimum = 2;

    [SerializeField] private MovementType chargeMovementType = MovementType.NavmeshAgent;

    [Space(10)]
    [SerializeField] private DamageBox hornDamageBox;
    [SerializeField] private bool exitStateOnDamageBoxHit;
    [Space(10)]
    [SerializeField] private float navMeshCheckDistance = 0.5f;
    /// <summary>
    /// If the target stands strictly closer than this to the charge point, the slide hand-off is
    /// skipped and the boar keeps charging through.
    /// </summary>
    [SerializeField] private float minimumInterupptChargePlayerToTargetDistance = 2;

    private NavMeshAgent agent;
    private AI_StateMachine_Boar boarSM;
    private AI_NetworkBehaviour_Boar boarNet;
    private AI_Movement movement;
    /// <summary>
    /// Set only on the host, in EnterState and by auto retargeting; it is copied into the slide
    /// state when sliding begins.
    /// </summary>
    private Vector3 chargeTargetPoint = Vector3.zero;
    /// <summary>
    /// Seconds spent charging since entry, compared against maxChargeDuration; zeroed on exit so
    /// each charge starts fresh.
    /// </summary>
    private float chargeChannel;
    private Network_Host network_Host;

    /// <summary>
    /// The casts assume the owning machine is an AI_StateMachine_Boar whose network behaviour is an
    /// AI_NetworkBehaviour_Boar; otherwise the next dereference throws.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.boarSM = this.stateMachine as AI_StateMachine_Boar;
        this.boarNet = this.boarSM.networkBehaviour as AI_NetworkBehaviour_Boar;
        this.movement = this.boarSM.movement;
        this.agent = this.movement.agent;
    }

    protected override void Start()
    {
        base.Start();

        network_Host = ComponentManager<Network_Host>.Value;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(chargeTargetPoint, 2f);
    }

    public override void EnterState()
    {
        base.EnterState();

        // Subscribed here and removed in ExitState, so hits are handled only while this state is
        // active.
        this.hornDamageBox.OnDamage += this.HitPlayerLocally;
        this.hornDamageBox.SetDamageBoxActive(true, false);

        if (isFearlessInState)
        {
            this.boarSM.SetIsCurrentlyFearless(true, 1);
        }

        movement.SetMovementType(chargeMovementType);

        // Only the host sets speeds and picks the charge point; on clients chargeTargetPoint keeps
        // its previous value and only the sound below plays.
        if (Raft_Network.IsHost)
        {
            movement.SetMovementSpeed(stateChargeSpeed);

            movement.SetRotationSpeed(stateChargeModelTurnRate);

            agent.angularSpeed = stateNavAgentAngularSpeed;
            agent.acceleration = stateNavAgentAcceleration;

            // Without a target the state switches away at once, and the early return also skips
            // the charge sound.
            if (this.boarSM.enemyTarget == null)
            {
                this.boarSM.ChangeState(chargeInterruptedState);
                return;
            }

            // For example, with the range 20 to 35 a roll of 27.3 lets the search reach up to 27.3
            // units toward the target's feet.
            float maxDistance = UnityEngine.Random.Range(minChargeDistance, maxChargeDistance);
            chargeTargetPoint = Helper.GetClosestPointOnNavMeshInDirectionTo(this.boarSM.transform.position, boarSM.enemyTarget.FeetPosition, maxDistance, navMeshCheckDistance, 2, NavCheckType.AFTER);
            // The AFTER check mode is tried first, and BEFORE is used only when the agent cannot
            // path to the first result.
            if (!movement.IsValidNavmeshPath(chargeTargetPoint))
            {
                chargeTargetPoint = Helper.GetClosestPointOnNavMeshInDirectionTo(this.boarSM.transform.position, boarSM.enemyTarget.FeetPosition, maxDistance, navMeshCheckDistance, 2, NavCheckType.BEFORE);

            }
        }

        FMODUnity.RuntimeManager.PlayOneShotAttached(boarSM.eventRef_Charge, this.stateMachine.gameObject);
    }

    public override void ExitState()
    {
        base.ExitState();
        this.hornDamageBox.OnDamage -= this.HitPlayerLocally;

        this.chargeChannel = 0;

        // Undoes the charge speed and movement type set on entry by stopping movement and
        // restoring the default speed.
        if(movement != null)
        {
            movement.SetMovementType(MovementType.None);
            movement.SetMovementSpeed(movement.defaultMovementSpeed);
        }

        if (this.hornDamageBox != null)
        {
            this.hornDamageBox.SetDamageBoxActive(false, false);
        }

        if (this.boarSM != null && isFearlessInState)
        {
            this.boarSM.SetIsCurrentlyFearless(false, 0);
        }

        // Acts only on the host; clients learn of the release through the depale message it
        // broadcasts.
        UnHookPlayer();
    }

    public override void UpdateState()
    {
        // Movement, retargeting and every transition in this state are host-driven; clients do
        // nothing per frame.
        if (!Raft_Network.IsHost)
        {
            return;
        }

        // Losing the target sends the boar to its default state before base.UpdateState runs.
        if (this.boarSM.enemyTarget == null)
        {
            this.boarSM.ChangeState(this.boarSM.defaultState);
            return;
        }

        base.UpdateState();

        if(isAutoUpdatingChargeTargetting && this.boarSM.enemyTarget != null)
        {
            // For example, with a distance of 10, if the navmesh point near the target's feet is 8
            // units from the boar it becomes the new charge point; at 12 units the old point is
            // kept.
            var newNavmeshPoint = Helper.GetClosestPointOnNavMesh(boarSM.enemyTarget.FeetPosition, this.autoUpdateChargeTargettingDistance);
            if (Vector3.Distance(this.boarSM.transform.position, newNavmeshPoint) <= this.autoUpdateChargeTargettingDistance)
            {
                chargeTargetPoint = newNavmeshPoint;
            }
        }


        // Movement types other than Translate and NavmeshAgent move nothing here, but the timer
        // below still advances.
        switch (this.chargeMovementType)
        {
            case MovementType.Translate:
                this.movement.MoveLookObstruction_Translate(this.boarSM.transform, chargeTargetPoint, this.movement.MovementSpeed, this.movement.RotationSpeed);

                break;
            case MovementType.NavmeshAgent:
                this.movement.MoveLook_Navmesh(this.chargeTargetPoint, this.movement.MovementSpeed);

                break;



        }



        this.chargeChannel += Time.deltaTime;

        // Sliding takes precedence over timeout. For example, with a slide range of 8 and a
        // threshold of 2, a boar 7 units from the point slides if the target is 5 units from it,
        // but keeps charging if the target is 1 unit from it.
        if (!IsEnemyTargetCloseToChargePoint() && IsBoarWithinSlideRange())
        {
            // The slide point is handed over before the state change so the slide state has it
            // when it takes over.
            this.boarSlideState.targetSlidePoint = chargeTargetPoint; 
            this.stateMachine.ChangeState(this.boarSlideState);
            return;
        }

        // chargeChannel is not reset when KeepCharging succeeds, so after a timeout this check
        // repeats every frame and the charge lasts only while KeepCharging stays true.
        if (IsChargeTimeLimitPassed() || IsTooCloseToChargePoint())
        {
            if (!KeepCharging())
            {
                this.stateMachine.ChangeState(this.chargeDoneState);
                return;
            }
        }


    }

    private bool IsTooCloseToChargePoint()
    {
        if(Vector3.Distance(this.boarSM.transform.position, chargeTargetPoint) <= this.distanceToChargePointMinimum)
        {
            return true;
        }

        return false;
    }

    private bool IsChargeTimeLimitPassed()
    {
        if (this.chargeChannel >= this.maxChargeDuration)
        {
            return true;
        }

        return false;
    }

    private bool KeepCharging()
    {
        // All four must hold: the option is on, the target is alive, the target's feet are within
        // distanceToKeepCharging, and a valid navmesh path to the target exists.
        if (keepChargingWhileCloseToTarget && !boarSM.enemyTarget.PlayerScript.IsDead && Vector3.Distance(this.boarSM.transform.position, boarSM.enemyTarget.FeetPosition) < this.distanceToKeepCharging && movement.IsValidNavmeshPath(this.boarSM.enemyTarget))
        {
            return true;
        }

        return false;
    }

    private bool IsEnemyTargetCloseToChargePoint()
    {
        // Uses the target's transform position rather than its feet position, with a strict
        // comparison.
        if(Vector3.Distance(this.boarSM.enemyTarget.transform.position, chargeTargetPoint) < this.minimumInterupptChargePlayerToTargetDistance)
        {
            return true;
        }

        return false;
    }

    private bool IsBoarWithinSlideRange()
    {
        if(Vector3.Distance(this.boarSM.transform.position, chargeTargetPoint) <= this.distanceToPointStartSliding)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs on whichever peer's damage box reports the hit. The sound plays for any hit, but impale
    /// messaging happens only on the hit player's own machine and only if the boar can carry
    /// players.
    /// </summary>
    private void HitPlayerLocally(Network_Player player)
    {
        FMODUnity.RuntimeManager.PlayOneShotSafe(boarSM.eventRef_ChargeHit, this.stateMachine.transform.position);
        if (this.boarSM.attachPlayer != null)
        {
            if (player.IsLocalPlayer)
            {
                Message_NetworkBehaviour_ID_SteamID message_ImpaledPlayer = new Message_NetworkBehaviour_ID_SteamID(Messages.Boar_Impale_Player, this.boarNet.Network.NetworkIDManager, this.boarNet.ObjectIndex, player.steamID);

                // The host starts carrying immediately and tells the other peers; a client instead
                // asks the host by sending the message to the host ID.
                if (Raft_Network.IsHost)
                {
                    this.boarSM.attachPlayer.StartCarryingPlayer(player);

                    this.boarNet.Network.RPC(message_ImpaledPlayer, Target.Other, 
                        EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    this.boarNet.Network.SendP2P(this.boarNet.Network.HostID, message_ImpaledPlayer, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }

        // Only the host ends the charge on a hit, keeping state changes host-authoritative.
        if (Raft_Network.IsHost)
        {
            if (this.exitStateOnDamageBoxHit)
            {
                this.stateMachine.ChangeState(this.chargeDoneState);
            }
        }

    }

    private void UnHookPlayer()
    {
        if (!Raft_Network.IsHost)
        {
            return;
        }

        if (this.boarSM.attachPlayer != null)
        {
            Network_Player impaledPlayer = this.boarSM.attachPlayer.carriedPlayer;
            if (impaledPlayer != null)
            {
                // The message is built from the carried player's steamID before StopCarryingPlayer
                // runs, since the carry is cleared after that call.
                Message_NetworkBehaviour_ID_SteamID message_DepailedPlayer =
                        new Message_NetworkBehaviour_ID_SteamID(Messages.Boar_Depale_Player, this.boarNet.Network.NetworkIDManager, this.boarNet.ObjectIndex, impaledPlayer.steamID);

                this.boarSM.attachPlayer.StopCarryingPlayer();

                this.boarNet.Network.RPC(message_DepailedPlayer, Target.Other,
                    EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }

    }
}
