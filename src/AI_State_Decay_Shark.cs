#nullable disable
using UnityEngine;

public class AI_State_Decay_Shark : AI_State_Decay
{
    public float decayRespawnTime = 80f;
    AI_StateMachine_Shark stateMachineShark;
    private Rigidbody rigid;

    protected override void Start()
    {
        stateMachineShark = (AI_StateMachine_Shark)stateMachine;
        rigid = stateMachineShark.GetComponent<Rigidbody>();      
    }

    public override void EnterState()
    {
        base.EnterState();
        if (stateMachineShark == null) stateMachineShark = (AI_StateMachine_Shark)stateMachine;

        stateMachineShark.networkBehaviour.pickupItemChanneling.SetPickupColliderState(true);
    }

    protected override bool CheckToSpawnOnDecay()
    {
        Network_Host_Entities nhe = ComponentManager<Network_Host_Entities>.Value;
        int sharkCount = nhe.SharkCount;

        if (sharkCount == 1)
        {
            nhe.StartCoroutine(nhe.CreateShark(decayRespawnTime, Vector3.zero, AI_NetworkBehaviourType.Shark));
        }

        if (SpawnAdditionalShark(sharkCount))
        {
            nhe.StartCoroutine(nhe.CreateShark(decayRespawnTime, Vector3.zero, AI_NetworkBehaviourType.Shark));
        }

        return base.CheckToSpawnOnDecay();
    }

    protected override void FinalDecay()
    {
        CheckToSpawnOnDecay();

        base.FinalDecay();
    }

    /// <summary>
    /// If only one shark exists on hardcore mode it was the last shark to spawn. Spawn a new one in 5 in 10 cases.
    /// </summary>
    bool SpawnAdditionalShark(int sharkCount)
    {
        if (GameModeValueManager.GetCurrentGameModeValue().gameMode == GameMode.Hardcore)
        {
            //A shark has a chance of spawning when destroyed if the only shark left is on Hardcore mode
            int lastSharkSpawnChance = 5; //%50
            if (UnityEngine.Random.Range(0, 10) <= lastSharkSpawnChance - sharkCount)
            {
                return true;
            }            
        }
        return false;
    }
}
