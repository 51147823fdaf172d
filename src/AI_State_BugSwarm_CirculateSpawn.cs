/*
 * Air circling state for the bug swarm that adds nothing to the inherited behaviour.
 */
using UnityEngine;

public class AI_State_BugSwarm_CirculateSpawn : AI_State_CirculateSpawn_Air
{

}
