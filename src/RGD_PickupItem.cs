/*
 * Snapshots a pickup item: its network object index, a record of its item instance, and its world
 * position and Euler rotation stored as six separate floats. Every field carries OptionalField
 * with VersionAdded 2, so data without these fields can still be read, leaving them at their
 * defaults.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_PickupItem
{
    [OptionalField(VersionAdded = 2)]
    public uint itemObjectIndex;
    [OptionalField(VersionAdded = 2)]
    public RGD_ItemInstance rgdInstance;
    [OptionalField(VersionAdded = 2)]
    [SerializeField]
    private float xPos;
    [OptionalField(VersionAdded = 2)]
    [SerializeField]
    private float yPos;
    [OptionalField(VersionAdded = 2)]
    [SerializeField]
    private float zPos;
    [OptionalField(VersionAdded = 2)]
    [SerializeField]
    private float xRot;
    [OptionalField(VersionAdded = 2)]
    [SerializeField]
    private float yRot;
    [OptionalField(VersionAdded = 2)]
    [SerializeField]
    private float zRot;

    /// <summary>
    /// Vector3 is split into three floats for storage; the private setters mean only the
    /// constructor writes them.
    /// </summary>
    public Vector3 Position
    {
        get => new Vector3(xPos, yPos, zPos);
        private set
        {
            xPos = value.x;
            yPos = value.y;
            zPos = value.z;
        }
    }

    public Vector3 Rotation
    {
        get => new Vector3(xRot, yRot, zRot);
        private set
        {
            xRot = value.x;
            yRot = value.y;
            zRot = value.z;
        }
    }

    public RGD_PickupItem(PickupItem pickupItem)
    {
        // A null pickup leaves every field at its default: zero indices and coordinates and a null
        // instance record.
        if (pickupItem == null)
            return;

        this.rgdInstance = new RGD_ItemInstance(pickupItem.itemInstance);

        this.Position = pickupItem.transform.position;
        // eulerAngles gives world rotation in degrees, and Rotation returns it unchanged.
        this.Rotation = pickupItem.transform.eulerAngles;

        this.itemObjectIndex = pickupItem.networkID.ObjectIndex;
    }
}
