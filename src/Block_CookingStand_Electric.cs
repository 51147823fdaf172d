/*
 * Cooking stand variant that runs on a battery instead of fuel. Its energy hooks let the base
 * Update switch the battery on and off, and the host removes battery uses for each minute the
 * battery has been running. It also fades a renderer's emission value toward on or off to match
 * the battery, fading out three times as fast as it fades in.
 */
using UnityEngine;
using Steamworks;

public class Block_CookingStand_Electric : Block_CookingStand
{
    public Battery battery;

    [SerializeField]
    private MeshRenderer rend;

    [SerializeField]
    private float emissionLerpSpeed = 1;

    /// <summary>
    /// Uses removed for every 60 seconds of running time; the removal happens on the host through
    /// the battery's networked call.
    /// </summary>
    public int batteryUsesPerMin = 1;

    private MaterialPropertyBlock materialPropertyBlock;
    private float timer;

    protected override void Start()
    {
        base.Start();

        if(materialPropertyBlock == null)
        {
            materialPropertyBlock = new MaterialPropertyBlock();
        }

        if (rend != null)
        {
            rend.GetPropertyBlock(materialPropertyBlock);
            // Emission starts at 0, so the stand begins dark.
            materialPropertyBlock.SetFloat("_EmissionSwitch", 0);
            rend.SetPropertyBlock(materialPropertyBlock);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Raft_Network.IsHost && IsUsingEnergySource())
        {
            // The timer only advances while the battery is running and keeps its value while it is
            // off. It resets to 0 instead of keeping the excess: for example, 59.99 + 0.02 gives
            // 60.01, which resets to 0 and drops the 0.01.
            timer += Time.deltaTime;

            if (timer >= 60)
            {
                timer = 0;

                battery.RemoveBatteryUsesNetworked(batteryUsesPerMin);
            }
        }

        if(materialPropertyBlock != null)
        {
            if (rend != null)
            {
                // The target is 1 while the battery is on and 0 otherwise. MoveTowards steps by
                // deltaTime times speed, so with a speed of 1, going from 0 to 1 takes one second
                // and going back takes a third of a second.
                float value = battery != null && battery.On ? 1 : 0;

                rend.GetPropertyBlock(materialPropertyBlock);

                float currentValue = materialPropertyBlock.GetFloat("_EmissionSwitch");
                if (currentValue != value)
                {
                    float speed = value == 0 ? emissionLerpSpeed * 3 : emissionLerpSpeed;
                    materialPropertyBlock.SetFloat("_EmissionSwitch", Mathf.MoveTowards(currentValue, value, Time.deltaTime * speed));
                    rend.SetPropertyBlock(materialPropertyBlock);
                }
            }
        }
    }

    protected override bool CanStartEnergySource()
    {
        if (battery != null && !battery.On && battery.BatteryUses > 0)
        {
            return true;
        }

        return false;
    }

    protected override bool IsUsingEnergySource()
    {
        if (battery != null && battery.On)
        {
            return true;
        }
        return false;
    }

    protected override void StartEnergySource()
    {
        if (battery != null)
        {
            battery.On = true;
        }
    }

    protected override void StopEnergySource()
    {
        if (battery != null)
        {
            battery.On = false;
        }
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Cookingstand_Smelter_Electric(RGDType.Block_CookingStand, this);
    }

    public override RGD_Block GetBlockCreationData()
    {
        return new RGD_Cookingstand_Smelter_Electric(RGDType.Block_CookingStand, this);
    }
}
