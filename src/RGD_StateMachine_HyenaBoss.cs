/*
 * Snapshots a boss state machine's live acid pools into serializable records and rebuilds them
 * when a save is loaded. The constructor walks the boss's spawned pool list and keeps a record
 * only for pools that still exist. Restore lets the base class restore shared state first, then
 * asks the boss to create a new pool for each record and copies the saved shrink timers onto it.
 * Each record class writes its fields by name in GetObjectData and reads them back by name in its
 * serialization constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.Serialization;
using Steamworks;

[System.Serializable]
public class RGD_StateMachine_HyenaBoss : RGD_StateMachine
{
    /// <summary>
    /// Holds null rather than an empty array when no pools survive; Restore treats null and empty
    /// the same way.
    /// </summary>
    private RGD_AcidPool[] rgdAcidPools;

    public RGD_StateMachine_HyenaBoss(AI_StateMachine_HyenaBoss stateMachineBoss) : base(stateMachineBoss)
    {
        List<RGD_AcidPool> tmpRGDPools = new List<RGD_AcidPool>();
        for (int i = 0; i < stateMachineBoss.spawnedPools.Count; i++)
        {
            AcidPool pool = stateMachineBoss.spawnedPools[i];

            // Unity objects that have been destroyed compare equal to null, so pools already gone
            // are not saved.
            if (pool != null)
            {
                tmpRGDPools.Add(new RGD_AcidPool(pool));
            }
        }

        // Example: three spawned pools with one destroyed give an array of two records, while zero
        // live pools store null.
        if (tmpRGDPools.Count > 0)
        {
            this.rgdAcidPools = tmpRGDPools.ToArray();
        }
        else
        {
            this.rgdAcidPools = null;
        }
    }

    public override void Restore(AI_StateMachine stateMachine)
    {
        base.Restore(stateMachine);

        // A boss saved with no pools skips the cast and the loop entirely.
        if (rgdAcidPools != null && rgdAcidPools.Length > 0)
        {
            AI_StateMachine_HyenaBoss stateMachineBoss = stateMachine as AI_StateMachine_HyenaBoss;

            for (int i = 0; i < rgdAcidPools.Length; i++)
            {
                RGD_AcidPool rgdAcidPool = rgdAcidPools[i];

                if (rgdAcidPool != null)
                {
                    // Pools are recreated from position and start scale only, so the timers must
                    // be copied afterwards to override the values a new pool starts with.
                    AcidPool pool = stateMachineBoss.CreateAcidPool(rgdAcidPool.position, rgdAcidPool.startScale);

                    // Update timers
                    pool.damageAreaShrink.waitTimer = rgdAcidPool.waitTimer;
                    pool.damageAreaShrink.shrinkTimer = rgdAcidPool.shrinkTimer;
                }
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // The key must match the case label in the serialization constructor, or the pools are
        // dropped on load.
        info.AddValue("RGDAcidPools", rgdAcidPools);
    }

    public RGD_StateMachine_HyenaBoss(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Entries are matched by name, so their order does not matter and unknown names fall
        // through to the default case.
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "RGDAcidPools":
                    rgdAcidPools = (RGD_AcidPool[])entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // With no saved entry, the boss is restored without any pools.
        this.rgdAcidPools = null;
    }
}

[System.Serializable]
public class RGD_AcidPool : SerializableBehaviour
{
    public SerializableVector3 position;
    public float startScale;
    public float waitTimer;
    public float shrinkTimer;

    public RGD_AcidPool(AcidPool pool)
    {
        // World-space position of the pool's transform.
        this.position = new SerializableVector3(pool.transform.position);
        // Only the x component of the start scale is kept, because CreateAcidPool takes a single
        // float scale.
        this.startScale = pool.damageAreaShrink.startScale.x;
        this.waitTimer = pool.damageAreaShrink.waitTimer;
        this.shrinkTimer = pool.damageAreaShrink.shrinkTimer;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("Position", position);
        info.AddValue("StartScale", startScale);
        info.AddValue("WaitTimer", waitTimer);
        info.AddValue("ShrinkTimer", shrinkTimer);
    }

    public RGD_AcidPool(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "Position":
                    this.position = (SerializableVector3)entry.Value;
                    break;
                case "StartScale":
                    this.startScale = Helper.ObjToValue<float>(entry.Value);
                    break;
                case "WaitTimer":
                    this.waitTimer = Helper.ObjToValue<float>(entry.Value);
                    break;
                case "ShrinkTimer":
                    this.shrinkTimer = Helper.ObjToValue<float>(entry.Value);
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // The position field is not reset here; only the three scalars are.
        this.startScale = default(float);
        this.waitTimer = default(float);
        this.shrinkTimer = default(float);
    }
}
