/*
 * Holds the state of one crop slot: whether it is occupied, which plant it has, and whether it is
 * watered. Watering updates a "_Wet" value on the renderer's property block, which keeps the
 * shared material unchanged. It also raises OnWaterChange so that owners can react.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class PlantationSlot
{
    public Action<bool> OnWaterChange;

    [HideInInspector]
    public bool busy;
    [HideInInspector]
    public Plant plant;
    [HideInInspector]
    public bool hasWater;

    public Transform transform;
    public Renderer renderer;
    private MaterialPropertyBlock materialProp;
    /// <summary>
    /// A plant grows only when the slot is busy, holds a plant and is watered.
    /// </summary>
    public bool CanGrow => busy && plant != null && hasWater;

    public void AddWater(bool playEffects = true)
    {
        hasWater = true;
        if (renderer != null)
        {
            // The block is created the first time it is needed and reused after that.
            if (materialProp == null)
            {
                materialProp = new MaterialPropertyBlock();
            }

            // Reads the current block first, so other properties already set on the renderer are
            // kept.
            renderer.GetPropertyBlock(materialProp);
            materialProp.SetFloat("_Wet", 1);
            renderer.SetPropertyBlock(materialProp);
        }

        // Loads that restore state can pass false, which sets the wet look without particles.
        if (playEffects) ParticleManager.PlaySystem("WaterPlant", transform.position, Quaternion.LookRotation(transform.up), true);
        // Fires even when the slot was already watered, and listeners get the new value.
        OnWaterChange?.Invoke(hasWater);
    }

    public void RemoveWater()
    {
        hasWater = false;
        if (renderer != null)
        {
            if (materialProp == null)
            {
                materialProp = new MaterialPropertyBlock();
            }

            renderer.GetPropertyBlock(materialProp);
            materialProp.SetFloat("_Wet", 0);
            renderer.SetPropertyBlock(materialProp);
        }
        OnWaterChange?.Invoke(hasWater);
    }
}
