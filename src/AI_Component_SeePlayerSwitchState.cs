using System.Collections.Generic;
using UnityEngine;

public class AI_Component_SeePlayerSwitchState : AI_Component
{
    [SerializeField] AI_State detectPlayerState;
    [SerializeField] float detectPlayerRadius = 5f;
    [SerializeField] float detectInterval = 0.5f;

    [SerializeField] bool useRaycast;
    public QueryTriggerInteraction raycastQuery = QueryTriggerInteraction.Ignore;
    [SerializeField] LayerMask obstructionMask;
    // The configured mask, or the global obstruction mask where none is set.
    int VisionMask => obstructionMask.value != 0 ? obstructionMask.value : (int)LayerMasks.MASK_Obstruction;

    [SerializeField] float detectionRayCastRadius;

    /// <summary>
    /// If multiple players are near-by, 'closestPlayer' determines who to 'listen' 
    /// to, to retrieve the player reference. else use the first player within a 
    /// detection radius.
    /// </summary>
    [SerializeField] bool closesPlayer;

    /// <summary>
    /// If true, pass an instance of the first nearby player (closestPlayer) as a parameter to the next switched state.
    /// </summary>
    public bool retrievePlayerReferenceToSwitchedState;

    /// <summary>
    /// If true, pass an instance of the first nearby player as a parameter to the next switched state only if it satisfies the behaviour's water types targets
    /// </summary>
    public bool requiresPlayerToBeValidWaterTarget;

    protected AI_NetworkBehaviour behaviour;

    private float detectTimer;

    private bool isThisTamed;

    private Network_Player calculationPlayer;

    public void Start()
    {
        behaviour = GetComponentInParent<AI_NetworkBehaviour>();

        if (behaviour != null)
        {
            EntityVariables ev = GameModeValueManager.GetDifficultyEntityVariableFromAINetworkBehaviourType(behaviour.behaviourType);

            if (ev != null)
                isThisTamed = ev.isTame;
        }
    }


    protected override void OnUpdateComponent()
    {
        // only host should evaluate best player options
        if (!Raft_Network.IsHost)
            return;

        if (isThisTamed)
            return;

        base.OnUpdateComponent();

        if (detectPlayerState != null)
        {
            if(detectInterval > 0)
                detectTimer += Time.deltaTime;

            if(detectInterval <= 0 || detectTimer >= detectInterval)
            {
                detectTimer = 0f;

                if (retrievePlayerReferenceToSwitchedState)
                {
                    Network_Player player = GetNearbyPlayer(closesPlayer);

                    // evaluate if we want to use the player as reference based on the conditions
                    if (requiresPlayerToBeValidWaterTarget && !Helper.IsValidWaterTarget(player))
                        return;

                    if (player != null)
                    {
                        OnSeePlayerSwitchState(player);
                        return;
                    }
                }
                else
                {
                    if (PlayerIsNearby(out calculationPlayer))
                    {
                        // evaluate whether only player to be targeted is a server player prospect
                        if (calculationPlayer != null && requiresPlayerToBeValidWaterTarget && !Helper.IsValidWaterTarget(calculationPlayer))
                            return;

                        OnSeePlayerSwitchState(null);
                    }
                }
            }
        }
    }

    protected virtual void OnSeePlayerSwitchState(Network_Player playerReference)
    {
        if (playerReference != null)
            SwitchState<Network_Player>(detectPlayerState, playerReference);
        else
            SwitchState(detectPlayerState);
    }

    private bool PlayerIsNearby(out Network_Player outPlayer)
    {
        List<Network_Player> playersWithinRange = Helper.PlayersWithinRange(transform.position, detectPlayerRadius, false, false);

        if (playersWithinRange.ContainsItems())
        {
            for(int i = 0; i < playersWithinRange.Count; i++)
            {
                Network_Player plyr = playersWithinRange[i];

                if (plyr == null)
                    continue;

                // also check for players that are dead
                if (plyr.PlayerScript.IsDead)
                    continue;

                // if state machine movement type is using navmesh agent, check for potential player destinations if they are valid
                if(connectedState.stateMachine.movement.MovementType == MovementType.NavmeshAgent)
                {
                    // evaluate that the path created by the agent is accessible (e.g. not on islands that are not directly connected to the current state machine's island or part of the terrain)
                    if(!connectedState.stateMachine.movement.IsValidNavmeshPath(plyr))
                    {
                        continue;
                    }
                }

                if (useRaycast)
                {
                    bool hasVision = (detectionRayCastRadius == 0) ? Helper.HasClearVisionAndWithinRange(transform.position, plyr.transform.position, VisionMask, detectPlayerRadius) : Helper.HasClearVision(transform.position, plyr.transform.position, detectionRayCastRadius, VisionMask, QueryTriggerInteraction.Ignore);

                    if (!hasVision)
                        continue;

                    outPlayer = plyr;
                    return hasVision;
                }

                outPlayer = plyr;
                return true;
            }
        }

        outPlayer = null;
        return false;
    }

    private Network_Player GetNearbyPlayer(bool closest)
    {
        List<Network_Player> playersWithinRange = Helper.PlayersWithinRange(transform.position, detectPlayerRadius, false, false);

        Network_Player test = null;

        if (playersWithinRange.ContainsItems())
        {
            float min = float.MaxValue;
            Vector3 pos = connectedState.stateMachine.transform.position;

            for(int i = 0; i < playersWithinRange.Count; i++)
            {
                Network_Player plyr = playersWithinRange[i];

                if (plyr == null)
                    continue;

                // also check for players that are dead
                if (plyr.PlayerScript.IsDead)
                    continue;

                // if state machine movement type is using navmesh agent, check for potential player destinations if they are valid
                if (connectedState.stateMachine.movement.MovementType == MovementType.NavmeshAgent)
                {
                    // evaluate that the path created by the agent is accessible (e.g. not on islands that are not directly connected to the current state machine's island or part of the terrain)
                    if (!connectedState.stateMachine.movement.IsValidNavmeshPath(plyr))
                    {
                        continue;
                    }
                }

                bool hasVision = false;

                if (useRaycast)
                {
                    // raycast to the pivot to see if the shark's pivot is within the clear FOV of the player
                    if (Helper.HasClearVision(transform.position, plyr.transform.position, VisionMask, raycastQuery))
                        hasVision = true;
                }
                else
                {
                    hasVision = true;
                }

                if (hasVision)
                {
                    if (closest)
                    {
                        float dist = Vector3.Distance(pos, plyr.transform.position);

                        if (dist < min)
                        {
                            min = dist;
                            test = plyr;
                        }
                    }
                    else // first player check
                    {
                        return plyr;
                    }
                }
            }
        }

        return test;
    }
}
