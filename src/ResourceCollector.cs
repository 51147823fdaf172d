/*
 * Held tool that channels on a regrowing resource and then harvests it. On the local player, each
 * Update aims at the cursor and keeps the channel running only while it points at a ready,
 * correctly tagged resource and the player holds the matching item; otherwise progress resets.
 * When the base class raises OnChannelFinished, OnHarvest adds the resource's item to the
 * inventory and takes one durability from the hot slot. Remote copies skip all of this.
 */
using UnityEngine;

/// <summary>
/// For channeling items such as the Bucket and the sheering tool
/// </summary>
public class ResourceCollector : UseableItem
{
    [SerializeField]
    private float toolUseRange = 3f;

    /// <summary>
    /// Only check for this layer.
    /// </summary>
    public LayerMask toolInteractableLayer;

    /// <summary>
    /// A tag that a specifc tool can interact with, this reduces unecessary Transform checks if a layer is shared between
    /// multiple tools.
    /// </summary>
    public string toolInteractTag;

    /// <summary>
    /// The last resource that passed the checks in ChannelItem. OnHarvest reads it, so a channel
    /// must have set it before the finish event fires.
    /// </summary>
    private ResourceRegenerative targetResource;

    protected override void Start()
    {
        base.Start();
        canvas = ComponentManager<CanvasHelper>.Value;

        if (playerNetwork.IsLocalPlayer)
        {
            OnChannelFinished += OnHarvest;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnChannelFinished -= OnHarvest;
    }

    protected override bool Update()
    {
        base.Update();
        if (!playerNetwork.IsLocalPlayer)
        {
            return false;
        }

        // True when ChannelItem found a valid target this frame. On any other frame, progress
        // above zero resets the channel.
        bool harvestNotPermitted = false;

        if (isChanellingItem)
        {
            harvestNotPermitted = ChannelItem();
        }

        if (!harvestNotPermitted && currentItemChannelTime > 0f)
        {
            ResetItemChannel();
        }

        return true;
    }

    public virtual void OnHarvest()
    {
        if (!playerNetwork.IsLocalPlayer)
        {
            return;
        }
        // Readiness is checked again at finish time, since the resource's state may have changed
        // after the last channel frame.
        if (targetResource.IsReady)
        {
            Item_Base harvestedResource = targetResource.HarvestResource();

            playerNetwork.Inventory.AddItem(harvestedResource.UniqueName);

            // Remove durability for each successful harvest
            playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
        }
    }

    public override bool ChannelItem()
    {
        RaycastHit hit;

        if (Helper.HitAtCursor(out hit, toolUseRange, toolInteractableLayer))
        {
            if (hit.collider != null && hit.collider.CompareTag(toolInteractTag))
            {
                ResourceRegenerative resource = hit.transform.GetComponentInChildren<ResourceRegenerative>();
                if (resource != null && resource.IsReady && resource.IsHoldingRequiredCollectionItem)
                {
                    base.ChannelItem();
                    targetResource = resource;
                    canvas.SetAimSprite(AimSprite.Default);
                    return true;
                }
            }
        }
        else
        {
            base.ResetItemChannel();
        }

        return false;
    }
}
