/*
 * Stone bird state for pulling a stone from the ground. While active it accumulates time, and once
 * grabStoneTime has passed it starts a single coroutine. That coroutine sets the HasStone
 * animation flag, plays the finish sound and particles, and waits liftOffDelay. Then, on the host,
 * it shows the held stone model and switches to nextState. Meanwhile a pull sound and particle
 * burst repeat every pullStoneSoundInterval. Entering and exiting toggle the flying and grabbing
 * animation flags on the host, and exiting stops a running coroutine.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AI_State_StoneBird_GrabStone : AI_State
{
    [SerializeField] private float grabStoneTime = 1f;
    [SerializeField] private float liftOffDelay = 1f;
    [SerializeField] private AI_State nextState;
    [SerializeField, EventRef] private string eventref_pullStoneFinish = string.Empty;
    [SerializeField, EventRef] private string eventref_pullStone = string.Empty;
    [SerializeField] private float pullStoneSoundInterval = 1f;

    /// <summary>
    /// Not reset on entry, so time left from an earlier visit carries into the next one. It is set
    /// back to 0 only when the coroutine starts.
    /// </summary>
    public float grabStoneTimer;
    private float pullStoneSoundTimer;

    private AI_StateMachine_StoneBird stateMachineStoneBird;
    private Coroutine lifeStoneRutine;

    protected override void Awake()
    {
        base.Awake();

        stateMachineStoneBird = stateMachine as AI_StateMachine_StoneBird;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        grabStoneTimer += Time.deltaTime;
        // The null check allows only one grab coroutine per visit; EnterState clears the handle so
        // a new visit can start another.
        if(grabStoneTimer >= grabStoneTime && lifeStoneRutine == null)
        {
            grabStoneTimer = 0;
            lifeStoneRutine = StartCoroutine(GrabStone(liftOffDelay));
        }

        pullStoneSoundTimer += Time.deltaTime;
        if (pullStoneSoundTimer >= pullStoneSoundInterval)
        {
            pullStoneSoundTimer = 0f;
            RuntimeManager.PlayOneShot(eventref_pullStone, stateMachine.transform.position);
            ParticleManager.PlaySystem("Vulture_PullStone", base.transform.position, true);
        }
    }

    public override void EnterState()
    {
        base.EnterState();

        pullStoneSoundTimer = 0f;
        lifeStoneRutine = null;

        if (Raft_Network.IsHost)
        {
            stateMachineStoneBird.animController.SetBool("Flying", false);
            stateMachineStoneBird.animController.SetBool("GrabbingStone", true);
        }
    }

    public override void ExitState()
    {
        base.ExitState();

        if (Raft_Network.IsHost)
        {
            stateMachineStoneBird.animController.SetBool("Flying", true);
            stateMachineStoneBird.animController.SetBool("GrabbingStone", false);

            // Stopping here means a state change during the lift-off delay cancels the switch to
            // nextState, and the held stone model is not shown.
            if (lifeStoneRutine != null)
                StopCoroutine(lifeStoneRutine);
        }
    }

    private IEnumerator GrabStone(float timeDelay)
    {
        //Show Stone
        stateMachineStoneBird.animController.SetBool("HasStone", true);
        RuntimeManager.PlayOneShot(eventref_pullStoneFinish, stateMachine.transform.position);
        ParticleManager.PlaySystem("Vulture_PullStone", transform.position, true);
        // With grabStoneTime 1 and liftOffDelay 1, the bird leaves about 2 s after entering.
        yield return new WaitForSeconds(timeDelay);

        if (Raft_Network.IsHost)
        {
            stateMachineStoneBird.dropStoneState.SetStoneModelState(true);
            stateMachine.ChangeState(nextState);
        }
    }

    public override RGD_AI_State SaveState()
    {
        return new RGD_Stonebird_GrabStone(this);
    }
}
