using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// A RGD for BeeHives, keeps track of current honeylevel and its objectIndex
/// </summary>
[Serializable]
public class RGD_BeeHive : SerializableBehaviour
{
    public int CurrentHoneyLevelIndex
    {
        get { return c; }
        set { c = value; }
    }
    public int c;
    public uint BeeHiveObjectIndex
    {
        get { return b; }
        set { b = value; }
    }
    public uint b;

    /// <summary>
    /// Constructor for BeeHive RGD. Collects all relevant data from the passed BeeHive
    /// </summary>
    /// <param name="beeHive">The BeeHive for this RGD</param>
    public RGD_BeeHive(BeeHive beeHive)
    {
        this.CurrentHoneyLevelIndex = beeHive.currentHoneyLevelIndex;
        this.BeeHiveObjectIndex = beeHive.ObjectIndex;
    }

    /// <summary>
    /// Restores a BeeHive based on the RGD's data
    /// </summary>
    /// <param name="beeHive">The BeeHive the data will be restored to</param>
    public void RestoreBeeHive(BeeHive beeHive)
    {
        if (beeHive == null)
        {
            return;
        }
        beeHive.currentHoneyLevelIndex = this.CurrentHoneyLevelIndex;
        beeHive.UpdateHoneyLevel(this.CurrentHoneyLevelIndex);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("CurrentProduction", CurrentHoneyLevelIndex);
        info.AddValue("ObjectIndex", BeeHiveObjectIndex);
    }

    public RGD_BeeHive(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "CurrentProduction":
                    this.CurrentHoneyLevelIndex = (int)current.Value;
                    break;
                case "ObjectIndex":
                    this.BeeHiveObjectIndex = (uint)current.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.CurrentHoneyLevelIndex = 0;
    }
}
