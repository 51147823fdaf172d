/*
 * A network message carries saved state for a set of beehives. The constructor snapshots each
 * non-null hive into an RGD_BeeHive, and RestoreBeeHives matches each record to a live hive by
 * ObjectIndex and applies it, logging records whose hive is missing.
 */
using System.Collections.Generic;

[System.Serializable]
public class Message_BeeHive_Create : Message_NetworkBehaviour
{
    public RGD_BeeHive[] rgd_BeeHives;

    public Message_BeeHive_Create(Messages type, MonoBehaviour_Network behaviour, BeeHive[] beeHives) : base(type, behaviour)
	{
        // A null input leaves rgd_BeeHives null, which RestoreBeeHives treats as nothing to
        // restore.
        if(beeHives != null)
        {
            List<RGD_BeeHive> rgdBeeHives = new List<RGD_BeeHive>();
            for (int i = 0; i < beeHives.Length; i++)
            {
                BeeHive beeHive = beeHives[i];
                if(beeHive != null)
                {
                    rgdBeeHives.Add(new RGD_BeeHive(beeHive));
                }
            }
            this.rgd_BeeHives = rgdBeeHives.ToArray();
        }
    }

    public void RestoreBeeHives(BeeHive[] beeHives)
    {
        // Returns early when either array is null or when ContainsItems reports false for it.
        if (beeHives == null || !beeHives.ContainsItems() || rgd_BeeHives == null || !rgd_BeeHives.ContainsItems())
        {
            return;
        }

        foreach (RGD_BeeHive rgd_beeHive in rgd_BeeHives)
        {
            if(rgd_beeHive != null)
            {
                BeeHive beeHive = GetBeeHiveFromObjectIndex(beeHives, rgd_beeHive.BeeHiveObjectIndex);
                if(beeHive != null)
                {
                    rgd_beeHive.RestoreBeeHive(beeHive);
                }
                else
                {
                    UnityEngine.Debug.Log("attempted to restore null beehive");
                }
            }
        }
    }

    /// <summary>
    /// A linear search that returns the first hive whose ObjectIndex matches, or null if none does.
    /// </summary>
    private BeeHive GetBeeHiveFromObjectIndex(BeeHive[] beeHives, uint objectIndex)
    {
        for (int i = 0; i < beeHives.Length; i++)
        {
            if (beeHives[i].ObjectIndex == objectIndex)
            {
                return beeHives[i];
            }
        }
        return null;
    }
}
