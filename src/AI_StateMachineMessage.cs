/*
 * Forwards configured text messages to the parent AI_StateMachine when the AI_State on the same
 * object is entered or left. Awake subscribes to the machine's enter and exit events only when
 * both are found, and each event passes the entries whose event type matches to
 * OnStateMachineMessage.
 */
using UnityEngine;

public class AI_StateMachineMessage : MonoBehaviour
{
    [System.Serializable]
    public class StateMachineMessage
    {
        public AIStateEvent eventType;
        public string message;
    }

    [SerializeField]
    private StateMachineMessage[] messages;

    private AI_StateMachine stateMachine;

    private AI_State state;

    private bool initialized;

    private void Awake()
    {
        state = GetComponent<AI_State>();
        stateMachine = GetComponentInParent<AI_StateMachine>();

        if (state != null && stateMachine != null)
        {
            stateMachine.OnEnterState += OnEnterState;
            stateMachine.OnExitState += OnExitState;

            initialized = true;
        }
    }

    private void OnEnterState(AI_State newState)
    {
        if (newState == state)
        {
            SendMessages(AIStateEvent.EnterState);
        }
    }


    private void OnExitState(AI_State newState)
    {
        if (newState == state)
        {
            SendMessages(AIStateEvent.ExitState);
        }
    }


    private void SendMessages(AIStateEvent eventType)
    {
        if (stateMachine == null)
        {
            return;
        }

        if (messages.ContainsItems())
        {
            for (int i = 0; i < messages.Length; i++)
            {
                StateMachineMessage message = messages[i];

                // Null entries are skipped, and several entries with the same event type are all
                // sent, in array order.
                if (message != null && message.eventType == eventType)
                {
                    stateMachine.OnStateMachineMessage(message.eventType, message.message);
                }
            }
        }
    }
}
