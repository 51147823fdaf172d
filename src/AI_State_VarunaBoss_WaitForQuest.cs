/*
 * Prepares the boss before its quest begins. On Start it faces the boss along its spawner's
 * forward. When the state swaps, the host resets waypoint circulation to floor 1 and every peer
 * sets the intro see-player cooldown before the base swap runs.
 */
using UnityEngine;

public class AI_State_VarunaBoss_WaitForQuest : AI_State_WaitForQuest
{
    public float introSeePlayerCooldown = 8f;
    private AI_StateMachine_Boss_Varuna bossSM;

    protected override void Start()
    {
        base.Start();
        bossSM = stateMachine as AI_StateMachine_Boss_Varuna;
		if (bossSM.networkBehaviour.ConnectedToSpawner)
        {
			stateMachine.transform.rotation = Quaternion.LookRotation(bossSM.networkBehaviour.connectedSpawner.transform.forward);
		}
	}

    protected override void SwapState()
    {
        if (Raft_Network.IsHost)
        {
			// Confirmed and current circulation IDs are both set to floor 1 so no upward floor
			// change is pending.
			bossSM.waypointCirculation.confirmedCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_1; //Initial quest is on floor 1 as a default
			bossSM.waypointCirculation.UpdateCirculationID(ObjectOfInterestType.Varuna_Boss_Floor_1);
		}

		bossSM.seePlayer_component.SetCooldownTimeStamp(introSeePlayerCooldown);
		base.SwapState();
	}
}
