/*
 * Turns trigger-box enter and exit callbacks into quest interactions on the host. Awake subscribes
 * one handler to both boxes, and OnDestroy removes it under the same host check. The handler sends
 * a network interaction for the collider's Network_Player without full input data.
 */
using UnityEngine;

public class QuestEventColliderTrigger : QuestEventBase
{
    public TriggerBoxAction triggerBoxEnterAction;
    public TriggerBoxAction triggerBoxExitAction;

    [SerializeField]
    private bool onlyTriggerOnce = true;
    private bool hasBeenTriggered;

    private void Awake()
    {
        if (Raft_Network.IsHost)
        {
            if (triggerBoxEnterAction != null)
            {
                triggerBoxEnterAction.OnTriggerAction += this.SendQuestEventTriggerViaCollider;
            }
            if (triggerBoxExitAction != null)
            {
                triggerBoxExitAction.OnTriggerAction += this.SendQuestEventTriggerViaCollider;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Raft_Network.IsHost)
        {
            if (triggerBoxEnterAction != null)
            {
                triggerBoxEnterAction.OnTriggerAction -= this.SendQuestEventTriggerViaCollider;
            }
            if (triggerBoxExitAction != null)
            {
                triggerBoxExitAction.OnTriggerAction -= this.SendQuestEventTriggerViaCollider;
            }
        }
    }

    private void SendQuestEventTriggerViaCollider(Collider colli)
    {
        // With onlyTriggerOnce on, the first enter or exit on either box closes the gate for both
        // boxes.
        if (onlyTriggerOnce && hasBeenTriggered)
            return;
        hasBeenTriggered = true;
        Network_Player component = colli.GetComponent<Network_Player>();
        this.SendOnInteractNetwork(component,false);
    }

    /// <summary>
    /// The player is ignored; availability depends only on the event's own state.
    /// </summary>
    public override bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false)
    {
        return this.CanStillBeInteractedWith;
    }
}
