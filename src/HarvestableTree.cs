/*
 * Lets the player harvest a resource object one yield entry at a time, taken from its PickupItem's
 * yield list. Each harvest takes the newest entry, adds it and any random drops to the inventory,
 * and then removes it. The harvest that empties the list plays particles and a break sound and can
 * hide the object. A parent Landmark reset refills the yield.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(PickupItem))]
public class HarvestableTree : MonoBehaviour
{
    public delegate void OnTreeHarvest();
    public event OnTreeHarvest OnTreeHarvestEvent;

    [SerializeField]
    private string particleSystemName = string.Empty;
    [SerializeField]
    private bool hideOnDepleted;
    [SerializeField]
    private Transform[] particleSpawnPositions;

    /// <summary>
    /// The object is depleted once the yield list holds no entries.
    /// </summary>
    public bool Depleted => pickupItem.yieldHandler.Yield.Count <= 0;
    public PickupItem_Networked PickupNetwork => pickupItem.networkID;
    public PickupItem PickupItem => pickupItem;

    private PickupItem pickupItem;

    private void CopyYieldFromPickup()
    {
        if (GetComponent<PickupItem>() == null)
        {
            Debug.Log("Can't find PickupItem script");
            return;
        }
    }

    private void Awake()
    {
        pickupItem = GetComponent<PickupItem>();
        Landmark landmark = GetComponentInParent<Landmark>();
        // Only objects under a Landmark get their yield restored on reset.
        if (landmark != null) landmark.OnLandmarkReset += OnLandmarkReset;
    }

    private void OnLandmarkReset()
    {
        if(pickupItem == null || pickupItem.yieldHandler == null)
        {
            Debug.Log("Yield handler is null on ", gameObject);
            return;
        }
        pickupItem.yieldHandler.ResetYield();
    }

    public bool Harvest(PlayerInventory playerInventory)
    {
        // Checked before Last() below, which would throw on an empty list.
        if (Depleted)
            return false;

        if (!pickupItem.canBePickedUp)
        {
            return false;
        }

        // Takes the last entry in the list, which is the newest one added.
        Cost item = pickupItem.yieldHandler.Yield.Last(); //get newesttly added item from the yield list

        if (item == null || item.item == null)
        {
            return false;
        }


        // With a null inventory the entry is still consumed and the event still fires, but no
        // items are given.
        if (playerInventory != null) 
        {
            playerInventory.AddItem(item.item.UniqueName, item.amount);            

            if (pickupItem.dropper != null)
            {
                Item_Base[] randomItems = pickupItem.dropper.GetRandomItems();

                for (int i = 0; i < randomItems.Length; i++)
                {
                    if (randomItems[i] != null)
                    {
                        // Each random drop adds a single unit.
                        playerInventory.AddItem(randomItems[i].UniqueName, 1);
                    }
                }
            }            
        }       
        

        pickupItem.yieldHandler.Yield.Remove(item);

        // Only the harvest that empties the yield reaches this block, so the effects play once per
        // depletion.
        if (Depleted) //play particles after resource depletion
        {
            if (!string.IsNullOrEmpty(particleSystemName))
            {
                // Spawn points that are null are skipped, which leaves the other effects in place.
                for (int i = 0; i < particleSpawnPositions.Length; i++)
                {
                    Transform t = particleSpawnPositions[i];
                    if (t == null)
                        continue;

                    ParticleManager.PlaySystem(particleSystemName, t.position, t.rotation, true);
                }
            }
            ComponentManager<SoundManager>.Value.PlayBlockBreak(transform.position, false);

            if (hideOnDepleted) 
                gameObject.SetActive(false);
        }

        // Raised after every successful harvest, whether or not the yield is now empty.
        if (OnTreeHarvestEvent != null) OnTreeHarvestEvent();
        return true;
    }
}
