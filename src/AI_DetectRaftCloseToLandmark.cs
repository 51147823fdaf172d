using System.Collections.Generic;
using UnityEngine;

public class AI_DetectRaftCloseToLandmark : MonoBehaviour
{
    [SerializeField] AI_StateMachine stateMachine;

    [SerializeField] TimerEventer checkTimer;
    [SerializeField] AI_State nextState;
    [SerializeField] List<AI_State> statesToCheckIn;

    private void Update()
    {
        if (!Raft_Network.IsHost)
            return;

        if (stateMachine == null || nextState == null)
            return;

        if (statesToCheckIn.Contains(stateMachine.currentState))
        {
            if (checkTimer.DoUpdate(Time.deltaTime, true))
            {
                // check whether the host's current raft is inside the island (thus close to the island) then switch to the next state
                if (ChunkManager.RaftIsInsideChunkPoint)
                {
                    stateMachine.ChangeState(nextState);
                }
            }
        }
    }
}
