/*
 * Routes an AI_StateMachine's enter and exit events to the AI_Component objects under this
 * GameObject. When configured, it also forwards damage reports from a Network_Entity to children
 * implementing the damage-taken interface. Awake gathers the components once, including inactive
 * ones, so components added afterwards receive nothing.
 */
using UnityEngine;
using static Network_Entity;

public class AI_ComponentManager : MonoBehaviour
{
    [SerializeField] bool listenToDamageTaken;

    [SerializeField] private Network_Entity networkEntity;

    AI_Component[] components_all;
    [SerializeField] INTERFACE_AI_Component_DamageTakenEvent[] components_damageTakenEvent;

    AI_StateMachine stateMachine;

    private void Awake()
    {
        stateMachine = GetComponent<AI_StateMachine>();
        // Subscribed in Awake, which requires an AI_StateMachine on the same GameObject.
        stateMachine.OnEnterState += OnEnterStateEvent;
        stateMachine.OnExitState += OnExitStateEvent;

        InitializeComponents();
    }

    private void OnEnterStateEvent(AI_State state)
    {
        if (state != null)
        {
            for (int i = 0; i < components_all.Length; i++)
            {
                AI_Component comp = components_all[i];

                // A component is notified only for its own connected state, compared by reference.
                if (comp.connectedState == state)
                {
                    comp.OnEnterState();
                }
            }
        }
    }


    private void OnExitStateEvent(AI_State state)
    {
        if (state != null)
        {
            for (int i = 0; i < components_all.Length; i++)
            {
                AI_Component comp = components_all[i];

                if (comp.connectedState == state)
                {
                    comp.OnExitState();
                }
            }
        }
    }

    void OnDamageTakenEvent(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageInflictorEntityType)
    {
        // This handler is subscribed only after the array has been filled with at least one item.
        for (int i = 0; i < components_damageTakenEvent.Length; i++)
        {
            components_damageTakenEvent[i].OnDamageTakenEvent(damage, hitPoint, hitNormal, damageInflictorEntityType);
        }
    }

    void InitializeComponents()
    {
        components_all = GetComponentsInChildren<AI_Component>(true);

        if (listenToDamageTaken && networkEntity != null)
        {
            // The lookup overwrites any inspector-assigned array, and it runs only when listening
            // is enabled and networkEntity is set.
            components_damageTakenEvent = GetComponentsInChildren<INTERFACE_AI_Component_DamageTakenEvent>(true);

            if (components_damageTakenEvent.ContainsItems())
            {
                // Subscribing only when there are receivers avoids forwarding damage to nobody.
                networkEntity.OnDamageTakenEvent += OnDamageTakenEvent;
            }
        }
    }
}
