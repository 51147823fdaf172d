/*
 * Records where a carried networked item is and who holds it: position and Euler angles split into
 * six floats, the item's object index, and the carrying player's Steam ID. Saving reads these from
 * the item's transform and carry script. RestoreCarryNetworked writes them back and, when a Steam
 * ID was stored, starts the carry again with the matching player from Raft_Network. The restore is
 * virtual so subclasses can add to it.
 */
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// General use base class for getting data from all <see cref="CarryNetworked"/> objects
/// </summary>
[System.Serializable]
public class RGD_CarryNetwork : SerializableBehaviour
{
	/// <summary>
	/// Position is kept in x, y, z and Euler angles in q, w, e; the Position and Euler properties
	/// pack and unpack these so each can be written as a plain float.
	/// </summary>
	[SerializeField]
	private float x;
	[SerializeField]
	private float y;
	[SerializeField]
	private float z;
	[SerializeField]
	private float q;
	[SerializeField]
	private float w;
	[SerializeField]
	private float e;
	[SerializeField]
	private uint oi;
	[SerializeField]
	private ulong steamID;

	public Vector3 Position {
		get {
			return new Vector3(x, y, z);
		}
		set {
			x = value.x;
			y = value.y;
			z = value.z;
		}
	}

	public Vector3 Euler {
		get {
			return new Vector3(q, w, e);
		}
		set {
			q = value.x;
			w = value.y;
			e = value.z;
		}
	}

	public uint ItemObjectIndex {
		get {
			return oi;
		}
		set {
			oi = value;
		}
	}

    public RGD_CarryNetwork(CarryNetworked item)
    {
		Position = item.transform.position;
		Euler = item.transform.eulerAngles;
		ItemObjectIndex = item.ObjectIndex;
		var player = item.carryScript.carryingPlayer;
		// While a player carries the item, its own transform is ignored: the rotation is saved as
		// zero and the position as the player's feet, along with the player's Steam ID. With no
		// carrier, steamID stays 0.
		if (player != null) {
			Euler = Vector3.zero;
			Position = player.FeetPosition;
			steamID = player.steamID.m_SteamID;
		}
	}
    public virtual void RestoreCarryNetworked(CarryNetworked item)
    {
		if(item != null)
		{
			item.transform.position = Position;
			item.transform.eulerAngles = Euler;
			item.ObjectIndex = ItemObjectIndex;
			// A Steam ID of 0 means the item was not being carried, so no carry is started.
			if (steamID != 0) {
				item.StartCarry(ComponentManager<Raft_Network>.Value.GetPlayerFromID(new Steamworks.CSteamID(steamID)));
			}
		}
		else
		{
			Debug.LogError("Can't restore RGD_CarryItem because CarryNetworked reference is null");
		}
    }

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		// Serialize thing.
		info.AddValue("X", x);
		info.AddValue("Y", y);
		info.AddValue("Z", z);
		info.AddValue("Q", q);
		info.AddValue("W", w);
		info.AddValue("E", e);
		info.AddValue("OI", ItemObjectIndex);
		info.AddValue("SID", steamID);
	}

	public RGD_CarryNetwork(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Deserialize our object here.
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "X":
					this.x = Helper.ObjToValue<float>(v.Value);
					break;
				case "Y":
					this.y = Helper.ObjToValue<float>(v.Value);
					break;
				case "Z":
					this.z = Helper.ObjToValue<float>(v.Value);
					break;
				case "Q":
					this.q = Helper.ObjToValue<float>(v.Value);
					break;
				case "W":
					this.w = Helper.ObjToValue<float>(v.Value);
					break;
				case "E":
					this.e = Helper.ObjToValue<float>(v.Value);
					break;
				case "OI":
					this.ItemObjectIndex = Helper.ObjToValue<uint>(v.Value);
					break;
				case "SID":
					steamID = Helper.ObjToValue<ulong>(v.Value);
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		Position = Vector3.zero;
		Euler = Vector3.zero;
		ItemObjectIndex = 0;
		steamID = 0;
	}
}
