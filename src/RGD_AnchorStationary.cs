/*
 * Saves a stationary anchor block's anchor body placement and rotation, whether it is raised or
 * resting on the bottom, and its joint distance. RestoreAnchor rebuilds only a lowered anchor: it
 * pins the body in world space, drops it to the seabed if it was saved mid-drop, then reconnects
 * the rope and re-applies the joint distance.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_AnchorStationary : RGD_Block
{
    public SerializableVector3 AnchorPosition;
    public SerializableVector3 AnchorRotation;
    public bool anchorAtTop;
    public bool atBottom;
    public float jointDistance;

    public RGD_AnchorStationary(RGDType type, Block block, Anchor_Stationary anchor) : base(type, block)
    {
        this.AnchorPosition = new SerializableVector3(anchor.GetAnchorTransform().position);
        this.AnchorRotation = new SerializableVector3(anchor.GetAnchorTransform().eulerAngles);

        // The anchor counts as at the top only when it is neither on the bottom nor dropping.
        // Example: AtBottom false and DroppingAnchor true gives anchorAtTop false and atBottom
        // false.
        this.anchorAtTop = !anchor.AtBottom && !anchor.DroppingAnchor;
        this.atBottom = anchor.AtBottom;
        this.jointDistance = anchor.JointDistance;
    }

    public void RestoreAnchor(Anchor_Stationary anchor)
    {
        // A raised anchor needs nothing restored beyond the block itself.
        if (!this.anchorAtTop)
        {
            anchor.AtBottom = true;
            anchor.CanUse = true;
            anchor.DroppingAnchor = false;

            Rigidbody body = anchor.GetAnchorBody();
            // The body is made kinematic and unparented so physics does not move it and it stays
            // at its world position instead of following its old parent.
            body.isKinematic = true;
            body.transform.SetParent(null);
            body.transform.eulerAngles = this.AnchorRotation.Value;
            body.transform.position = this.AnchorPosition.Value;

            // An anchor saved while dropping is placed straight below its saved point, on the
            // first obstruction hit or at the ocean bottom height. Example: saved at y -3 with the
            // seabed hit at y -20, it lands at y -20.
            if (!this.atBottom)
            {
                RaycastHit hit;
                if (Physics.Raycast(body.transform.position, Vector3.down, out hit, float.MaxValue, (int)LayerMasks.MASK_Obstruction))
                {
                    body.transform.position = hit.point;
                }
                else
                {
                    body.transform.position = new Vector3(body.transform.position.x, GameManager.OceanBottom, body.transform.position.z);
                }
            }

            // The rope is reattached only after the body has its final position.
            anchor.Rope.SetPosition(0, body.transform);
            anchor.Rope.SetPosition(1, anchor.RopeConnectionPoint);
            anchor.JointDistance = this.jointDistance;
            if (anchor.remoteControlled)
            {
                anchor.anim.SetBool("Up", false);
            }

            // Only lowered anchors reach this call.
            ComponentManager<Raft>.Value.AddAnchor(false, null);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("AnchorPosition", AnchorPosition);
        info.AddValue("AnchorRotation", AnchorRotation);
        info.AddValue("AnchorAtTop", anchorAtTop);
        info.AddValue("AtBottom", atBottom);
        info.AddValue("JointDistance", jointDistance);
    }

    public RGD_AnchorStationary(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "AnchorPosition":
                    this.AnchorPosition = (SerializableVector3)entry.Value;
                    break;
                case "AnchorRotation":
                    this.AnchorRotation = (SerializableVector3)entry.Value;
                    break;
                case "AnchorAtTop":
                    // Direct casts here need the stored values to be exactly bool and float.
                    this.anchorAtTop = (bool)entry.Value;
                    break;
                case "AtBottom":
                    this.atBottom = (bool)entry.Value;
                    break;
                case "JointDistance":
                    this.jointDistance = (float)entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        
        this.AnchorPosition = new SerializableVector3();
        this.AnchorRotation = new SerializableVector3();
        // With no saved entry the anchor counts as raised, so RestoreAnchor changes nothing.
        this.anchorAtTop = true;
        this.atBottom = false;
        this.jointDistance = default(float);
    }
}
