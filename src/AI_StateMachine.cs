/*
 * Drives one AI's behaviour by holding a single active AI_State, ticking it each frame and
 * swapping states through ChangeState. ChangeState runs the old state's exit, then the new state's
 * enter, and raises the exit and enter callbacks around them. Only the host starts the machine,
 * after a half-second delay and only when no save is loading. Ticking waits until all landmarks
 * are loaded. On a world shift it moves a root-level object back by the shift, briefly disables
 * the navmesh agent, and passes the shift to every child state, including inactive ones.
 */
using UnityEngine;
using FMODUnity;
using UnityEngine.Networking;
using UnityEngine.AI;
using System;

public class AI_StateMachine : MonoBehaviour
{
    [SerializeField] protected AI_State startState;

    /// <summary>
    /// Set only by ChangeState. Null means no state runs, so UpdateStateMachine does nothing.
    /// </summary>
    public AI_State currentState;
    /// <summary>
    /// Holds whatever was current before the last ChangeState, which can be null;
    /// ChangeToPreviousState skips the switch in that case.
    /// </summary>
    public AI_State previousState;
    [HideInInspector]
    public AI_Movement movement;
    public Rigidbody rigid;

    public Action<AI_State> OnExitState;
    public Action<AI_State> OnEnterState;

    public virtual void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        movement = GetComponentInChildren<AI_Movement>();

        WorldShiftManager.OnWorldShift += OnWorldShift;
    }

    public virtual void Start()
    {
        if (!Raft_Network.IsHost)
            return;

        // LateStart applies startState only if nothing has set currentState by the time it runs,
        // so a state restored during those 0.5 s is kept.
        Invoke(nameof(LateStart), 0.5f);
    }

    public virtual void OnDestroy()
    {
        WorldShiftManager.OnWorldShift -= OnWorldShift;
    }

    private void LateStart()
    {
        if (!SaveAndLoad.IsGameLoading)
        {
            if (currentState == null)
                ChangeState(startState);
        }
        else
            Debug.Log("Aborting statemachine start change because game was loading");
    }

    public void Update()
    {
        UpdateStateMachine();
    }

    protected virtual void UpdateStateMachine()
    {
        if (currentState != null)
        {
            if (!Raft_Network.IsAllLandmarksLoaded)
                return;

            currentState.UpdateState();
        }
    }

    protected virtual void OnWorldShift(Vector3 shift)
    {
        // The agent is turned off while the transform is moved and turned back on by LateShift 0.1
        // s later.
        NavMeshAgent agent = movement.agent;
        if(agent != null && agent.enabled)
        {
            agent.enabled = false;
            Invoke(nameof(LateShift), 0.1f);
        }

        // Only root objects are moved here; a parented object follows its parent. E.g. a shift of
        // (100,0,0) moves a root at (150,0,0) to (50,0,0).
        if (transform.parent == null)
            transform.position -= shift;

        // The true argument includes inactive states, so states that are not running still get
        // their stored positions shifted.
        AI_State[] allStates = GetComponentsInChildren<AI_State>(true);
        for (int i = 0; i < allStates.Length; i++)
            allStates[i].OnWorldShift(shift);
    }

    private void LateShift()
    {
        if (movement != null)
        {
            NavMeshAgent agent = movement.agent;
            if (agent != null)
                agent.enabled = true;
        }
    }

    public void ChangeToPreviousState()
    {
        if (!Raft_Network.IsHost)
            return;

        if (previousState != null)
            ChangeState(previousState);
    }

    /// <summary>
    /// Exit and the exit callback see the old state before currentState changes. If the same state
    /// is passed in, previous then equals current. Passing null exits the current state and leaves
    /// the machine idle.
    /// </summary>
    public void ChangeState(AI_State newState)
    {
        if (currentState != null)
        {
            currentState.ExitState();
            OnExitState?.Invoke(currentState);
        }

        previousState = currentState;
        currentState = newState;

        if (currentState != null)
        {
            currentState.EnterState();

            OnEnterState?.Invoke(newState);
        }
    }

    /// <summary>
    /// The parameters reach the new state after its EnterState, so EnterState cannot see them, and
    /// OnStateChange can overwrite what EnterState set. If newState is null the parameters are
    /// dropped.
    /// </summary>
    public void ChangeState<T>(AI_State newState, params T[] parameters)
    {
        ChangeState(newState);

        if (currentState != null)
            currentState.OnStateChange(parameters);
    }

    /// <summary>
    /// Picks the first active child state whose stateIndex matches; inactive children are not
    /// searched. An index with no match leaves the current state unchanged.
    /// </summary>
    public void ChangeState(uint stateIndex)
    {
        AI_State[] allStates = GetComponentsInChildren<AI_State>();
        if (allStates == null)
            return;

        for (int i = 0; i < allStates.Length; i++)
        {
            if(allStates[i].stateIndex == stateIndex)
            {
                ChangeState(allStates[i]);
                return;
            }
        }
    }

    public virtual void OnStateMachineMessage(AIStateEvent eventType, string message) { }

    public virtual RGD_StateMachine GetStateMachineData()
    {
        return new RGD_StateMachine(this);
    }

    public virtual void OnStateMachineRestored() { }
}
