/*
 * Runs a two-tank converter on a placed block: the processing tank is drained in fixed steps into
 * the output tank, and a player empties the output with a button to receive items. Nothing runs
 * until OnBlockPlaced has cached the network, filled the tank list, registered the network ID and
 * hooked the tank and button events. Only the host times processing; each step it runs locally is
 * sent as ExtractorProcessTanks so clients run the same step. Client harvest presses go to the
 * host, which checks the sender and the tank before harvesting. Subclasses change conditions,
 * amounts, sounds and save data through the virtual hooks.
 */
using FMODUnity;
using Steamworks;
using UnityEngine;

public class Placeable_Extractor : MonoBehaviour_ID_Network {

    /// <summary>
    /// Amount drained from the processing tank per step, and also the minimum the tank must hold
    /// before a step may run.
    /// </summary>
    [SerializeField]
    protected int processingTankDrainAtMerge = 10;
    /// <summary>
    /// Seconds the host waits between processing checks.
    /// </summary>
    [SerializeField]
    protected float processCooldown = 1.0f;
    [SerializeField]
    protected float processingTankAdditionAmount = 1;

    /// <summary>
    /// Only slots 0 and 1 are filled, in OnBlockPlaced; Deserialize skips null entries when
    /// matching tank IDs.
    /// </summary>
    protected Tank[] allTanks = new Tank[3];

    public Tank processingTank;
    public Tank outputTank;

    public BlockButton outputButton;

    public Item_Base itemTypeOnHarvest;

    [SerializeField] protected StudioEventEmitter emitter_processTank;

    [SerializeField] protected Collider outputCollider;
    [SerializeField] protected Renderer outputRenderer;

    [SerializeField] protected FillContainerComponent fillContainer_processedResourceTank;
    [SerializeField]
    protected FillContainerComponent fillContainer_processing;

    /// <summary>
    /// Host-only timer that accumulates toward processCooldown.
    /// </summary>
    protected float processProgress;
    protected bool hasBeenPlaced;
    protected Raft_Network network;

    protected override void OnDestroy() {

        base.OnDestroy();

        outputTank.OnTankAmountChange -= OutputChangedCall;
        processingTank.OnTankAmountChange -= ProcessingTankChangedCall;
        outputButton.OnButtonPressed -= ButtonHarvestOutput;

        NetworkIDManager.RemoveNetworkID(this);
    }

    protected virtual void Update() {
        if (hasBeenPlaced == false)
            return;

        // Every peer drives its sound from its own tank state, separately from the host timer.
        bool active = CanProcessTanks();
        HandleSounds(active);

        if (Raft_Network.IsHost) {
            // Example: with processCooldown 1.0 at about 60 frames per second, the timer passes
            // 1.0 after about 60 frames and resets to 0 whether or not a step ran, so steps happen
            // at most once per cooldown.
            processProgress += Time.deltaTime;
            if (processProgress >= processCooldown) {
                processProgress = 0;
                // As host check if we can process tanks
                if (active) {
                    SendProcessExtractorMessageNetworked();
                }
            }
        }
    }

    /// <summary>
    /// The host applies the step before sending it. Clients never start a step themselves; they
    /// wait for this message, which keeps tank amounts in step across peers.
    /// </summary>
    private void SendProcessExtractorMessageNetworked() {
        if (Raft_Network.IsHost) {
            // As host, process the tanks locally
            ProcessTanks();
            // And then send a process msg to all clients
            Message_NetworkBehaviour_ID_SteamID msg = new Message_NetworkBehaviour_ID_SteamID(Messages.ExtractorProcessTanks, network.NetworkIDManager, ObjectIndex, network.LocalSteamID);
            network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// Returns null here, so a plain extractor adds nothing to Message_Extractor_Create.
    /// </summary>
    public virtual RGD_Extractor GetSave() {
        return null;
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
        switch (msg.Type) {
            // Networked process message
            case Messages.ExtractorProcessTanks:
                // Only the host sends this message, so the host refuses it if it arrives.
                if (Raft_Network.IsHost) {
                    Debug.Log("shouldnt be able to get this as host");
                    return false;
                }
                ProcessTanks();
                return false;
            case Messages.ExtractorHarvestOutput:
                Message_NetworkBehaviour_ID_SteamID receiveMsg = (Message_NetworkBehaviour_ID_SteamID)msg;
                if (Raft_Network.IsHost) {
                    Network_Player harvestPlayer = network.GetPlayerFromID(receiveMsg.SteamID);
                    // The host refuses a harvest when the SteamID inside the message does not
                    // belong to the peer that sent it.
                    if (harvestPlayer != network.GetPlayerFromID(remoteID)) {
                        return false;
                    }
                    if (CanHarvestOutputtedFuel()) {
                        HarvestOutput(harvestPlayer);
                        return true;
                    } else {
                        return false;
                    }
                } else {
                    // Clients apply the harvest that the host reports, with no checks of their
                    // own.
                    HarvestOutput(network.GetPlayerFromID(receiveMsg.SteamID));
                    return false;
                }
            case Messages.Tank:
            case Messages.Tank_SetValue:
                Message_Tank msg_tank = (Message_Tank)msg;
                foreach (Tank tank in allTanks) {
                    // Tanks are matched by tankID. A Tank message returns the tank's own result at
                    // once; a Tank_SetValue message keeps looping and then falls through to
                    // base.Deserialize.
                    if (tank != null && tank.tankID == msg_tank.tankID) {
                        if (msg.Type == Messages.Tank) {
                            return tank.OnTankModifyMessage(msg_tank);
                        } else if (msg.Type == Messages.Tank_SetValue) {
                            tank.OnTankSetValueMessage(msg_tank);
                        }
                    }
                }
                break;
        }
        return base.Deserialize(msg, remoteID);
    }

    public void RestoreExtractor(RGD_Extractor rgdExtractor) {
        rgdExtractor.RestoreExtractor(this);
    }


    void ButtonHarvestOutput() {
        if (Raft_Network.IsHost) {
            // Player who pressed the button is clearly the host
            HarvestOutput(network.GetLocalPlayer());
        } else {
            // As a client, send packet to host and tell him to communicate the event to other clients
            Message_NetworkBehaviour_ID_SteamID msg = new Message_NetworkBehaviour_ID_SteamID(Messages.ExtractorHarvestOutput, network.NetworkIDManager, ObjectIndex, network.LocalSteamID);
            network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    private void ProcessingTankChangedCall() {
        if (fillContainer_processing != null) {
            fillContainer_processing.SetNormalizedValue(processingTank.NormalizedTankAmount);
        }
    }

    /// <summary>
    /// The output collider and renderer are shown only while the output tank counts as harvestable.
    /// </summary>
    protected virtual void OutputChangedCall() {
        if (outputTank.IsConsideredHarvestable()) {
            SetOutPutEnabled(true);
        } else {
            SetOutPutEnabled(false);
        }

        if (fillContainer_processedResourceTank != null) {
            fillContainer_processedResourceTank.SetNormalizedValue(outputTank.NormalizedTankAmount);
        }
    }


    protected virtual void OnBlockPlaced() {
        // The hasBeenPlaced guard makes repeated placement calls do nothing after the first.
        if (!hasBeenPlaced) {

            network = ComponentManager<Raft_Network>.Value;

            allTanks[0] = this.processingTank;
            allTanks[1] = this.outputTank;

            NetworkIDManager.AddNetworkID(this, typeof(Placeable_Extractor));

            this.hasBeenPlaced = true;
            outputTank.OnTankAmountChange += OutputChangedCall;
            processingTank.OnTankAmountChange += ProcessingTankChangedCall;
            outputButton.OnButtonPressed += ButtonHarvestOutput;

            SetOutPutEnabled(false);
        }
    }
    protected virtual bool CanProcessTanks() {
        // Example: with the default drain of 10, a tank holding 9.5 cannot process and one holding
        // 10 can.
        return processingTank.CurrentTankAmount >= processingTankDrainAtMerge;
    }

    /// <summary>
    /// With the defaults, each step takes 10 from the processing tank and adds 1 to the output
    /// tank.
    /// </summary>
    protected virtual void ProcessTanks() {
        processingTank.ModifyTank(null, -processingTankDrainAtMerge);
        outputTank.ModifyTank(null, processingTankAdditionAmount);
    }

    protected virtual void HandleSounds(bool isActive) {
        if (isActive) {
            emitter_processTank.PlaySafe();
        } else {
            emitter_processTank.StopSafe();
        }
    }

    protected virtual int HarvestAmount() {
        return 1;
    }

    protected bool CanHarvestOutputtedFuel() {
        return this.outputTank.IsConsideredHarvestable();
    }

    protected virtual void HandlePartialHarvest(Network_Player player) {
        // A partial harvest removes only the output tank's minimumHarvestAmount.
        outputTank.ModifyTankRPC(-outputTank.minimumHarvestAmount, player);
    }

    /// <summary>
    /// Runs on every peer. Each peer plays the grab animation, but only the peer that owns the
    /// harvesting player adds items, so the items are added once.
    /// </summary>
    void HarvestOutput(Network_Player player) {
        if (player != null) {
            player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem);
        }
        if (player != null && player.IsLocalPlayer) {
            player.Inventory.AddItem(itemTypeOnHarvest.UniqueName, HarvestAmount());
        }
        // FULL and NONE both empty the tank completely; only PARTIAL goes through the overridable
        // HandlePartialHarvest.
        switch (outputTank.harvestSetting) {
            case Tank.HarvestSetting.FULL:
                outputTank.ModifyTankRPC(-this.outputTank.CurrentTankAmount, player);
                break;
            case Tank.HarvestSetting.PARTIAL:
                HandlePartialHarvest(player);
                break;
            case Tank.HarvestSetting.NONE:
                outputTank.ModifyTankRPC(-this.outputTank.CurrentTankAmount, player);
                break;
        }

        if (fillContainer_processedResourceTank != null) {
            fillContainer_processedResourceTank.SetNormalizedValue(0f, true);
        }
    }

    /// <summary>
    /// outputCollider is used without a null check; outputRenderer is optional.
    /// </summary>
    void SetOutPutEnabled(bool value) {
        outputCollider.enabled = value;
        if (outputRenderer != null) {
            outputRenderer.enabled = value;
        }
    }

}
