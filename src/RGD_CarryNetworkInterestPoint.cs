/*
 * Extends the carried-item record with the interest type the item was attached to, saved under
 * "InterestType". Restore first runs the base placement and carry restore, then reattaches the
 * item to that interest type.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data for CarryInteresPoints
/// </summary>
[System.Serializable]
public class RGD_CarryNetworkInterestPoint : RGD_CarryNetwork
{
    public ObjectOfInterestType interestTypeParent;

    public RGD_CarryNetworkInterestPoint(CarryNetworked_InterestPoint carried) : base(carried)
    {
        this.interestTypeParent = carried.currentInterestType;
    }

    public override void RestoreCarryNetworked(CarryNetworked item)
    {
        base.RestoreCarryNetworked(item);

        // attach to
        if(interestTypeParent != ObjectOfInterestType.None)
        {
            CarryNetworked_InterestPoint ip = item as CarryNetworked_InterestPoint;
            if (ip != null)
            {
                ip.AttachToInterest(this.interestTypeParent);
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
        // Serialize base class
        base.GetObjectData(info, sc);

		info.AddValue("InterestType", interestTypeParent);
    }

	public RGD_CarryNetworkInterestPoint(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Deserialize our object here.
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "InterestType":
					this.interestTypeParent = Helper.ObjToValue<ObjectOfInterestType>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		interestTypeParent = ObjectOfInterestType.None;
	}
}
