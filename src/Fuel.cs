/*
 * Holds a count of fuel units that burn down one at a time, and shows one model for each unit
 * left. UpdateFuel is called repeatedly and switches particles and sound on every peer. Only the
 * host advances burnTimer and consumes units, and it raises OnFuelRemovedEvent for each unit so a
 * listener can pass the loss on. A negative count is never consumed.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Fuel : MonoBehaviour
{
    public Item_Base fuelItem;
    /// <summary>
    /// Seconds of burning per unit; burnTimer runs from 0 up to this value.
    /// </summary>
    float burnTimePerFuel = 50;

    public int MaxFuel => maxFuel;
    [SerializeField] private int maxFuel = 1;
    [SerializeField] private List<GameObject> fuelModels;
    [SerializeField] private ParticleSystem particleSystem;
    [SerializeField] private ParticleController particleController;
    [SerializeField] private StudioEventEmitter eventEmitter;

    private int fuelCount;
    private bool burningFuel;
    private float burnTimer;

    public delegate void OnFuelRemoved();
    public event OnFuelRemoved OnFuelRemovedEvent;


    private void Awake()
    {
        // A negative maxFuel is copied into the count, and GetFuelCount then reports that count as
        // int.MaxValue.
        if (maxFuel < 0)
            fuelCount = maxFuel;

        RefreshFuelModels();
    }

    public void UpdateFuel()
    {
        if (particleSystem != null)
        {
            if (burningFuel)
                particleSystem.PlaySafe();
            else
                particleSystem.StopSafe();
        }
        else if (particleController != null)
        {
            if (burningFuel)
                particleController.PlayParticles();
            else
                particleController.StopParticles();
        }

        if (eventEmitter != null)
        {
            if (burningFuel)
                eventEmitter.PlaySafe();
            else
                eventEmitter.StopSafe();
        }

        if (Raft_Network.IsHost)
        {
            if (fuelCount <= 0)
                return;

            if (burningFuel)
            {
                burnTimer += Time.deltaTime;

                // At most one unit is consumed per call, even if burnTimer has moved past several
                // burn periods.
                if (burnTimer >= burnTimePerFuel)
                {
                    // The overshoot is kept: 49.98 plus a 0.05 frame gives 50.03, which leaves
                    // 0.03 and one unit fewer.
                    burnTimer -= burnTimePerFuel;
                    fuelCount--;

                    if (fuelCount <= 0)
                    {
                        burnTimer = 0;
                        StopBurning();
                    }
                    RefreshFuelModels();
                    OnFuelRemovedEvent?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Trims the model list so it never has more entries than maxFuel.
    /// </summary>
    void OnValidate()
    {
        if (fuelModels != null && fuelModels.Count > 0)
            while (fuelModels.Count > maxFuel)
                fuelModels.RemoveAt(fuelModels.Count - 1);
    }

    /// <summary> Doesn't refresh models until timer updates it. </summary>
    public void SetFuelCount(int count)
    {
        fuelCount = count;
    }

    /// <summary>
    /// Sets the timer and turns whole burn periods into spent units: 120 with 4 units leaves a
    /// timer of 20 and 2 units. Burning is not stopped here, even if the count reaches zero.
    /// </summary>
    public void ForceSetTimer(float value)
    {
        burnTimer = value;
        while (burnTimer >= burnTimePerFuel)
        {
            burnTimer -= burnTimePerFuel;
            fuelCount--;
        }
        RefreshFuelModels();
    }

    /// <summary>
    /// Only adds to the timer; the next host UpdateFuel does the consuming.
    /// </summary>
    public void IncrementTimer(float amount)
    {
        burnTimer += amount;
    }

    public float GetTimer() => burnTimer;

    /// <summary> 0 is fresh, 1 is done </summary>
    public float GetBurningNormal() => burnTimer / burnTimePerFuel;

    public int GetFuelCount()
    {
        if (fuelCount < 0)
            return int.MaxValue;

        return fuelCount;
    }

    public float GetBurnSecondsLeft()
    {
        // Full units after the current one, plus what is left of the current one: 3 units with a
        // timer of 20 gives 50*2 + 30 = 130.
        return burnTimePerFuel * (fuelCount - 1) + (burnTimePerFuel - burnTimer);
    }


    public void AddFuel(int amount)
    {
        // Clamped to 0..maxFuel: with maxFuel 3, adding 5 to 2 gives 3, and removing 1 from 1
        // gives 0, which resets the timer and stops burning.
        fuelCount = Mathf.Clamp(fuelCount + amount, 0, maxFuel);

        if (fuelCount <= 0)
        {
            burnTimer = 0;
            StopBurning();
        }

        RefreshFuelModels();
    }

    public bool HasMaxFuel()
    {
        if (MaxFuel < 0)
            return true;

        if (fuelCount < 0)
            return true;

        return fuelCount == maxFuel;
    }

    public bool IsBurning()
    {
        return burningFuel;
    }

    public void StartBurning()
    {
        // Only an exact zero blocks starting, so a negative count can still burn.
        if (burningFuel || fuelCount == 0)
            return;

        burningFuel = true;
    }

    public void StopBurning()
    {
        burningFuel = false;
    }


    private void RefreshFuelModels()
    {
        if (fuelModels == null || fuelModels.Count == 0)
            return;

        for (int i = 0; i < fuelModels.Count; i++)
        {
            // Model i is shown only while i < fuelCount; 2 units with four models shows indices 0
            // and 1.
            if (i < fuelCount)
                fuelModels[i].SetActive(true);
            else
                fuelModels[i].SetActive(false);
        }
    }
}
