using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Keeps track of a birdsnest's eggs' activities' state
/// </summary>
[Serializable]
public class RGD_Birdsnest : RGD_Block
{
    public bool[] activeEggs;

    /// <summary>
    /// Constructor for Birdsnest RGD. Collects all relevant data from the passed Birdsnest
    /// </summary>
    /// <param name="type">The type of this RGD</param>
    /// <param name="block">The Block this RGD is attached to</param>
    /// <param name="birdsNest">The Birdsnest for this RGD</param>
    public RGD_Birdsnest(RGDType type, Block block, BirdsNest birdsNest) : base(type, block)
    {
        this.activeEggs = new bool[birdsNest.eggs.Length];
        for (int i = 0; i < activeEggs.Length; i++)
        {
            this.activeEggs[i] = birdsNest.eggs[i].activeInHierarchy;
        }
    }

    /// <summary>
    /// Restores a Birdsnest based on the RGD's data
    /// </summary>
    /// <param name="birdsNest">The Birdsnest the data will be restored to</param>
    public void RestoreBirdsNest(BirdsNest birdsNest)
    {
        if (this.activeEggs != null)
        {
            for (int i = 0; i < birdsNest.eggs.Length; i++)
            {
                if (i < activeEggs.Length)
                {
                    birdsNest.eggs[i].SetActive(activeEggs[i]);
                }
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Eggs", activeEggs);
    }

    public RGD_Birdsnest(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "Eggs":
                    this.activeEggs = (bool[])current.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.activeEggs = null;
    }
}
