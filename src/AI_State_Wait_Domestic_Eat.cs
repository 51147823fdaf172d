/*
 * Adds eating to the wait state: when the state is entered, the host has eatChance percent odds of
 * adding eatTime to both the wait length and its start time.
 */
using UnityEngine;


public class AI_State_Wait_Domestic_Eat : AI_State_Wait
{
    [SerializeField] private float eatTime;
    [Range(0f, 100f)]
    [SerializeField] private float eatChance;

    public override void EnterState()
    {
        base.EnterState();

        if (Raft_Network.IsHost)
        {
            if (UnityEngine.Random.Range(0f, 100f) < eatChance)
            {
                timeToWait += eatTime;
                startWaitTime += eatTime;
            }
        }
    }
}
