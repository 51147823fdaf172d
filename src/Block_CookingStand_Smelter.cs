/*
 * Cooking stand whose start, stop and running checks use a battery's On flag, while the decision
 * to start still comes from the base class's fuel check; the battery must be assigned.
 */
using UnityEngine;
using Steamworks;

public class Block_CookingStand_Smelter : Block_CookingStand
{
    public Battery battery;
    private float timer;
    private bool isUsingEnergy;
    [SerializeField]
    private int batteryUsesPerMin = 1;

    protected override void Update()
    {
        base.Update();
    }

    //Electric ones dynamically turning on and off
    protected override void StartEnergySource()
    {
        battery.On = true;
    }

    protected override void StopEnergySource()
    {
        battery.On = false;
    }

    protected override bool IsUsingEnergySource()
    {
        return battery.On;
    }
}
