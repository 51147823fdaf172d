/*
 * Block_ElectricPurifier is the pipe block that builds its creation data from its purifier.
 * Electric_Purifier turns battery charge into water in a tank. Each frame after placement, it
 * checks for enough charge and room in the tank. Only the host advances pumpTimer, and each time
 * the timer fires the pump subtracts charge and adds water through networked calls. Every client
 * switches the pump animation and running sound from the same check, and tank changes redraw the
 * gauge.
 */
using Steamworks;
using UnityEngine;

public class Block_ElectricPurifier : Block_Pipe
{
    public Electric_Purifier purifier;

    public override RGD_Block GetBlockCreationData()
    {
        return new RGD_Block_ElectricPurifier(purifier);
    }
}

public class Electric_Purifier : MonoBehaviour_ID_Network, IBlockPlaced
{
    public Tank tank;
    public Battery battery;
    public ObjectScaler waterGaugeFill;
    [SerializeField]
    private int batteryDrainPerPump = 1;
    [SerializeField]
    private int tankFillPerPump = 1;
    public TimerEventer pumpTimer;

    [SerializeField]
    private Animator pumpAnimator;
    [SerializeField]
    private StudioEventEmitterSustain emitter_Running;
    private bool isPlaced = false;
    private bool isOn = false;
    protected override void OnDestroy()
    {
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(this, typeof(Electric_Purifier));
    }
    public void Update()
    {
        if (isPlaced)
        {
            // Running needs a charge-giving battery with at least one pump's worth of uses and a
            // tank that is not full; because only the host ticks the timer, each pump happens once
            // and is replicated.
            if (battery.CanGiveElectricity && battery.BatteryUses >= batteryDrainPerPump && !tank.IsFull && tank.CurrentTankAmount <= tank.maxCapacity)
            {
                if (Raft_Network.IsHost)
                {
                    pumpTimer.DoUpdate(Time.deltaTime, true);
                }

                SetMachineState(true);
            }
            else
            {
                SetMachineState(false);
            }
        }
    }

    /// <summary>
    /// Registration and event hooks wait for placement, so an unplaced purifier's Update does
    /// nothing; the timer hook is host-only, to match the host-only ticking.
    /// </summary>
    void IBlockPlaced.OnBlockPlacedInterface()
    {
        isPlaced = true;
        NetworkIDManager.AddNetworkID(this, typeof(Electric_Purifier));
        tank.OnTankAmountChange += OnTankAmountChanged;
        if (Raft_Network.IsHost)
        {
            pumpTimer.OnTimerReached += OnSuccessfullPump;
        }
    }

    private void OnSuccessfullPump()
    {
        if (battery != null)
        {
            battery.AddBatteryUsesNetworked(-batteryDrainPerPump);
        }

        if (tank != null)
        {
            tank.ModifyTankRPC(tankFillPerPump);
        }
    }

    private void OnTankAmountChanged()
    {
        UpdateWaterMeterFill();
    }

    private void UpdateWaterMeterFill()
    {
        waterGaugeFill.SetNormalizedValue(tank.NormalizedTankAmount);
    }


    /// <summary>
    /// Acts only when the state actually changes, so the animator and emitter are not retriggered
    /// every frame.
    /// </summary>
    private void SetMachineState(bool value)
    {
        if (isOn != value)
        {
            isOn = value;
            if (pumpAnimator != null)
            {
                pumpAnimator.SetBool("On", isOn);
            }

            if (isOn)
            {
                emitter_Running?.Play();
            }
            else
            {
                emitter_Running?.Stop();
            }
        }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Block_ElectricPurifier(this);
    }

    /// <summary>
    /// Battery messages are forwarded only when they really are Message_Battery, otherwise they
    /// fall through to base. Tank_SetValue is applied and then also passed to base, because it uses
    /// break rather than return.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Battery_Insert:
            case Messages.Battery_Take:
            case Messages.Battery_Update:
            {
                Message_Battery batteryMessage = msg as Message_Battery;
                if (batteryMessage != null)
                {
                    return battery.OnBatteryMessage(msg);
                }
                break;
            }
            case Messages.Tank:
                return tank.OnTankModifyMessage(msg as Message_Tank);
            case Messages.Tank_SetValue:
                tank.OnTankSetValueMessage(msg as Message_Tank);
                break;
        }

        return base.Deserialize(msg, remoteID);
    }
}
