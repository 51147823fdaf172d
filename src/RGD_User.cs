/*
 * Stores one player's save record (a Steam ID as a ulong, a world GUID string and an RGD_Player
 * snapshot) and writes and reads it as named serialization entries. ReSave replaces only the
 * player snapshot and keeps the ID and GUID from construction or load.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_User : SerializableBehaviour
{
	public RGD_User(string worldGuid, Network_Player player)
	{
		this.steamID = player.steamID.m_SteamID;
		this.worldGuid = worldGuid;
		this.rgdPlayer = new RGD_Player(player);
	}

	public void ReSave(Network_Player player)
	{
		this.rgdPlayer = new RGD_Player(player);
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("SteamID", this.steamID);
		info.AddValue("WorldGuid", this.worldGuid);
		info.AddValue("Player", this.rgdPlayer);
	}

	/// <summary>
	/// Entries are matched by name in any order, and unknown names are skipped. Each value is cast
	/// directly, so an entry stored as a different type throws InvalidCastException.
	/// </summary>
	public RGD_User(SerializationInfo info, StreamingContext sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SerializationEntry current = enumerator.Current;
			string name = current.Name;
			if (name != null)
			{
				if (!(name == "SteamID"))
				{
					if (!(name == "WorldGuid"))
					{
						if (name == "Player")
						{
							this.rgdPlayer = (RGD_Player)current.Value;
						}
					}
					else
					{
						this.worldGuid = (string)current.Value;
					}
				}
				else
				{
					this.steamID = (ulong)current.Value;
				}
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc = default(StreamingContext))
	{
		base.SetDefaults(sc);
		this.steamID = 0UL;
		this.worldGuid = "Default Guid";
		this.rgdPlayer = null;
	}

	public ulong steamID;

	public string worldGuid;

	public RGD_Player rgdPlayer;
}
