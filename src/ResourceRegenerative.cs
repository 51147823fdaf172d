/*
 * Tracks how far a resource has regrown. RegenResource raises regenCount until it reaches the
 * asset's originRegenTime; the resource then becomes ready and OnIsReady fires. Harvesting returns
 * the asset's item, zeroes the count and fires OnIsNotReady. SetRegenCount restores a stored
 * count, with the events optional. A missing resource asset forces the not-ready state, which
 * DisableResourcePermanently relies on.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// ResourceRegenerative is a component that is attached to bushes, animals, trees, or anything that is able to continuosly
/// produce a certain item.
/// </summary>
[RequireComponent(typeof(Collider))]
public class ResourceRegenerative : MonoBehaviour
{
    public SO_ResourceRegenerative resource;

    /// <summary>
    /// Sent when the resource is capable of harvesting again
    /// </summary>
    public System.Action OnIsReady;
    /// <summary>
    /// Sent when the resource is NOT able to be harvested
    /// </summary>
    public System.Action OnIsNotReady;

    /// <summary>
    /// Should this resource be automatically ready at awake?
    /// </summary>
    public bool IsReadyAtAwake = false;

    /// <summary>
    /// Compares the item in the local player's hand with the asset's collection item. localPlayer
    /// is only cached in Start, so this needs Start to have run.
    /// </summary>
    public bool IsHoldingRequiredCollectionItem
    {
        get
        {
            return this.localPlayer.PlayerItemManager.useItemController.GetCurrentItemInHand() == resource.collectionItem;
        }
    }

    /// <summary>
    /// Is the resource ready to be harvested?
    /// </summary>
    public bool IsReady
    {
        set
        {
            // Without a resource asset, the setter ignores the value and clears both readiness and
            // the count.
            if (HasResource)
            {
                _isReady = value;
            }
            else
            {
                _isReady = false; // There are some strange edge cases where a resource is null and should be ignored. :)
                regenCount = 0;
            }
        }

        get { return HasResource && _isReady; }
    }
    bool _isReady;

    /// <summary>
    /// Regrowth as a fraction from 0 to 1; for example, a count of 30 with originRegenTime 120
    /// gives 0.25.
    /// </summary>
    public float NormalizedRegenTime =>  Mathf.Clamp01(this.regenCount / this.resource.originRegenTime);


    private float regenCount;
    public bool HasResource => this.resource != null;

    private void RegenResource()
    {
        RegenResource(resource.originRegenTime);
    }

    private void AddRegen()
    {
        RegenResource(50f);
    }

    #region Events

    private void Start()
    {
        // Cache the localplayer
        this.localPlayer = ComponentManager<Network_Player>.Value;
    }

    private void Awake()
    {
        // Adds one full originRegenTime to the count, so the resource becomes ready and OnIsReady
        // fires during Awake.
        if (IsReadyAtAwake)
        {
            RegenResource();
        }
    }

    public void SendIsReady()
    {
        if (OnIsReady != null)
        {
            OnIsReady();
        }
    }

    public void SendIsNotReady()
    {
        if (OnIsNotReady != null)
        {
            OnIsNotReady();
        }
    }

    #endregion


    #region Methods

    public void RegenResource(float amount)
    {
        // A resource that is already ready ignores further regrowth. With originRegenTime 100, two
        // calls of 60 give 60 and then 120, and the second call makes it ready.
        if (IsReady)
        {
            return;
        }
        regenCount += amount;
        if (regenCount >= resource.originRegenTime)
        {
            // Handle on ready data
            IsReady = true;

            SendIsReady();
        }
    }

    public void DeRegenResource(float amount)
    {
        // Only a ready resource loses count, and it turns not ready once the count is at or below
        // originRegenTime. With originRegenTime 100, a count of 120 minus 10 stays ready, but
        // minus 30 does not.
        if (!IsReady)
        {
            return;
        }
        regenCount -= amount;

        if (regenCount <= resource.originRegenTime)
        {
            IsReady = false;
            SendIsNotReady();
        }
    }

    public float GetRegenCount()
    {
        return this.regenCount;
    }

    /// <summary>
    /// Force set a resource counter
    /// </summary>
    /// <param name="value">What this resource should be set to</param>
    /// <param name="sendReadyEvents">Should this trigger the Ready or NotReady events?</param>
    public void SetRegenCount(float value, bool sendReadyEvents = true)
    {
        // Readiness is recomputed from the new value. Passing false for sendReadyEvents changes
        // the state without firing either event.
        this.regenCount = value;

        // Handle state change
        if (regenCount >= resource.originRegenTime)
        {
            IsReady = true;
            if (sendReadyEvents)
            {
                SendIsReady();
            }
        }
        else
        {
            IsReady = false;
            if (sendReadyEvents)
            {
                SendIsNotReady();
            }
        }
    }

    /// <summary>
    /// Is this resource ready to be collected ?
    /// </summary>
    /// <returns>True if ready</returns>
    public bool CanHarvestResource()
    {
        return IsReady;
    }

    /// <summary>
    /// Collect the resource, and return the resource to where it can be added to player inventory
    /// </summary>
    /// <returns>The resource ready to be added to player inventory / player hand</returns>
    public Item_Base HarvestResource()
    {
        // Depletes first, so OnIsNotReady listeners already see a zero count and IsReady as false.
        DeplenishResource();
        SendIsNotReady();
        return resource.resource;
    }

    /// <summary>
    /// This doesn't send anything, but that might not matter because the object stored in networkProperties will already be representative of that item
    /// </summary>
    public void DeplenishResource()
    {
        IsReady = false;
        regenCount = 0;
    }

    public void DisableResourcePermanently()
    {
        // With no asset, IsReady always reads false, so collectors no longer treat this as
        // harvestable.
        resource = null;
    }
    #endregion

    private Network_Player localPlayer;
}
