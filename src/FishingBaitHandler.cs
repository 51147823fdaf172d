/*
 * Keeps the bait the player has picked and maps it, through baitConnections, to a loot dropper and
 * a float look. Without bait, the loot comes from the metal rod dropper or the default dropper.
 * With bait, it comes from the connection whose UniqueIndex matches, or from the default dropper
 * if none matches. The float shows the bait's mesh only while the parent player's inventory still
 * holds that bait, and ConsumeBait removes one of it by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishingBaitHandler : MonoBehaviour
{
    [SerializeField]
    private Network_Player playerNetwork;
    [SerializeField]
    private RandomDropper defaultDropper;
    [SerializeField]
    private RandomDropper metalRodDropper;
    [SerializeField]
    private Mesh defaultBobberMesh;
    [SerializeField]
    private Material defaultBobberMaterial;

    public List<BaitConnection> baitConnections;

    private Item_Base currentBait;

    public Item_Base CurrentBait { get { return currentBait; } }

    public void Start()
    {
        playerNetwork = this.GetComponentInParent<Network_Player>();
    }

    public void EquipBait(Item_Base baseItem)
    {
        currentBait = baseItem;
    }

    public void ConsumeBait()
    {
        if (currentBait != null)
        {
            playerNetwork.Inventory.RemoveItem(currentBait.name, 1);
        }
    }

    public void SetBaitModelFromCurrentBait(MeshRenderer renderer, MeshFilter filter)
    {
        Material materialToUse = defaultBobberMaterial;
        Mesh meshToUse = defaultBobberMesh;

        if (currentBait != null)
        {
            foreach (var connection in baitConnections)
            {
                // The inventory check keeps the float from showing a bait the player has run out
                // of; without it the default mesh would never come back.
                if (connection.bait.UniqueIndex == currentBait.UniqueIndex && HasBaitOfCurrentType())
                {
                    meshToUse = connection.bobberMesh;
                    materialToUse = connection.bobberMaterial;
                    break;
                }
            }
        }

        // Assigning the shared material and mesh uses the assets directly instead of creating a
        // per-renderer copy.
        renderer.sharedMaterial = materialToUse;
        filter.sharedMesh = meshToUse;
    }

    public Item_Base GetRandomItemFromCurrentBaitPool(bool advancedRod = false)
    {
        if (currentBait == null)
        {
            if (advancedRod == true)
            {
                return metalRodDropper.GetRandomItem();
            }

            return defaultDropper.GetRandomItem();
        }

        foreach (var connection in baitConnections)
        {
            if (connection.bait.UniqueIndex == currentBait.UniqueIndex)
            {
                return connection.dropper.GetRandomItem();
            }
        }

        // A bait with no matching connection falls back to the default dropper; advancedRod only
        // matters when no bait is set.
        return defaultDropper.GetRandomItem();
    }

    public bool HasBaitOfCurrentType()
    {
        if(playerNetwork.Inventory.GetItemCount(currentBait) > 0)
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// Pairs one bait item with its loot dropper and float visuals; the constructor leaves bobberMesh
/// and bobberMaterial null.
/// </summary>
[System.Serializable]
public class BaitConnection
{
    public Item_Base bait;
    public RandomDropper dropper;
    public Mesh bobberMesh;
    public Material bobberMaterial;

    public BaitConnection(Item_Base bait, RandomDropper dropper)
    {
        this.bait = bait;
        this.dropper = dropper;
    }
}
