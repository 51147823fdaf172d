/*
 * Steps an index from 0 up to maxIndex on each accepted press, wraps back to 0 when looping is
 * allowed, applies an optional cooldown, and lets subclasses react through OnInteract. Presses
 * arrive as InteractableButtonPress messages. Deserialize attempts a press only if the incoming
 * message reports success, writes the real result back into the message and plays button feedback
 * to match. The index is saved with the block and comes back through RestoreIndex, which calls
 * OnInteract with restoring set to true.
 */
using UnityEngine;

public class Placeable_Interactable : MonoBehaviour_ID_Network, IBlockPlaced {

    [SerializeField] int maxIndex = 1;
    [SerializeField] bool loopIndex = true;

    [SerializeField] protected Block_Interactable blockInteractable;
    [SerializeField] protected InteractableButton_Networked button;
    [SerializeField] protected int currentIndex;

    public int CurrentIndex => currentIndex;

    [SerializeField] private float cooldown;
    private float cooldownTimer;

    /// <summary>
    /// cooldownTimer counts down in Update and can end slightly below zero, which still counts as
    /// off cooldown.
    /// </summary>
    public bool IsOnCooldown => cooldownTimer > 0;

    protected virtual void Start() {
        if (button == null) {
            button = GetComponentInChildren<InteractableButton_Networked>(true);
        }
        if (blockInteractable == null) {
            blockInteractable = GetComponentInChildren<Block_Interactable>(true);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(this, typeof(Placeable_Interactable));
    }

    void Update() {
        if (cooldownTimer > 0) {
            cooldownTimer -= Time.deltaTime;
        }
    }

    void IBlockPlaced.OnBlockPlacedInterface() {
        BlockPlaced();
    }

    protected virtual void OnInteract(bool restoring) { }

    protected virtual void BlockPlaced() {
        NetworkIDManager.AddNetworkID(this, typeof(Placeable_Interactable));
    }

    public bool ButtonPress() {
        // With looping off, a press at maxIndex is refused before the cooldown is checked.
        if (currentIndex == maxIndex && loopIndex == false) {
            return false;
        }
        if (IsOnCooldown) {
            return false;
        }

        // Example: with maxIndex 1 and looping on, presses go 0 to 1 and back to 0; with looping
        // off, the index stops at 1.
        this.currentIndex += 1;

        if (this.currentIndex > maxIndex) {
            this.currentIndex = 0;
        }

        if (cooldown > 0) {
            cooldownTimer = cooldown;
        }

        OnInteract(false);

        return true;
    }

    public override RGD Serialize_Save() {
        return new RGD_Block_Interactable(RGDType.Block_Interactable, blockInteractable, CurrentIndex);
    }

    /// <summary>
    /// Sets the index without any range check and without starting the cooldown.
    /// </summary>
    public void RestoreIndex(int index) {
        this.currentIndex = index;
        OnInteract(true);
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID) {
        switch (msg.Type) {
            case Messages.InteractableButtonPress:
                Message_InteractableButtonPress msg_button = (Message_InteractableButtonPress)msg;
                // A message that already reports failure is not retried, but its feedback is still
                // played.
                if (msg_button.success) {
                    msg_button.success = ButtonPress();
                }
                button.PlayButtonFeedback(msg_button.success);
                return true;
        }
        return base.Deserialize(msg, remoteID);
    }
}
