using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Contains data for a throwable anchor
/// </summary>
[Serializable]
public class RGD_AnchorThrowable : RGD_Block
{
    public SerializableVector3 AnchorPosition;
    public SerializableVector3 AnchorRotation;
    public bool hasBeenThrown;
    public bool fullyAnchored;

    /// <summary>
    /// Constructor for throwable anchor RGD. Collects all relevant data from the passed anchor
    /// </summary>
    /// <param name="type">The type of the RGD</param>
    /// <param name="block">The block that is an anchor</param>
    /// <param name="anchorStand">The throwable anchor stand for this anchor</param>
    public RGD_AnchorThrowable(RGDType type, Block block, Anchor_Throwable_Stand anchorStand) : base(type, block)
    {
        hasBeenThrown = anchorStand.HasThrownAnchor;
        fullyAnchored = anchorStand.FullyAnchored;
        if (hasBeenThrown || fullyAnchored)
        {
            Transform thrownAnchor = anchorStand.GetThrownAnchor();
            AnchorPosition = new SerializableVector3(thrownAnchor.transform.position);
            AnchorRotation = new SerializableVector3(thrownAnchor.transform.eulerAngles);
        }
    }
    /// <summary>
    /// Restores the anchor based on the RGD's data
    /// </summary>
    /// <param name="block">The block that is the throwable anchor's connection</param>
    /// <param name="anchorStand">The throwable anchors anchor stand</param>
    public void RestoreAnchorThrowable(Block block, Anchor_Throwable_Stand anchorStand)
    {
        if (hasBeenThrown)
        {
            GameObject pickupModel = anchorStand.PickupModel;
            pickupModel.SetActive(true);

            //Deparent the throwable anchor from the block to prevent it from moving with the raft
            pickupModel.transform.SetParent(null);

            //Reset rotation and position
            pickupModel.transform.eulerAngles = AnchorRotation.Value;
            pickupModel.transform.position = AnchorPosition.Value;

            //Set position of anchor based on anchoring state
            if (!fullyAnchored)
            {
                if (Physics.Raycast(pickupModel.transform.position, Vector3.down, out var hit, float.MaxValue, (int)LayerMasks.MASK_Obstruction))
                {
                    pickupModel.transform.position = hit.point;
                }
                else
                {
                    pickupModel.transform.position = new Vector3(pickupModel.transform.position.x, GameManager.OceanBottom, pickupModel.transform.position.z);
                }
            }

            //Readd data
            anchorStand.FullyAnchored = true;
            anchorStand.block = block;
            anchorStand.block.canBeRemoved = false;
            anchorStand.HasThrownAnchor = true;
            anchorStand.Rope.SetPosition(0, anchorStand.RopeConnectionTransform);
            anchorStand.Rope.SetPosition(1, pickupModel.transform);

            //Tell the raft to update its anchor items
            ComponentManager<Raft>.Value.AddAnchor(false, null);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("AnchorPosition", AnchorPosition);
        info.AddValue("AnchorRotation", AnchorRotation);
        info.AddValue("HasBeenThrown", hasBeenThrown);
        info.AddValue("FullyAnchored", fullyAnchored);
    }

    public RGD_AnchorThrowable(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                case "AnchorPosition":
                    AnchorPosition = (SerializableVector3)current.Value;
                    break;
                case "AnchorRotation":
                    AnchorRotation = (SerializableVector3)current.Value;
                    break;
                case "HasBeenThrown":
                    hasBeenThrown = (bool)current.Value;
                    break;
                case "MaxHealth":
                case "FullyAnchored":
                    fullyAnchored = (bool)current.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        AnchorPosition = new SerializableVector3();
        AnchorRotation = new SerializableVector3();
        hasBeenThrown = false;
        fullyAnchored = false;
    }
}
