/*
 * On landmark reset, only the host respawns the shed's snowmobile over the network. Saving uses a
 * shed-specific record.
 */
using UnityEngine;

public class LandmarkItem_SnowmobileShed : LandmarkItem
{
	[SerializeField]
	private SnowmobileShed shed;

	public override void OnLandmarkReset()
	{
		base.OnLandmarkReset();
		if (Raft_Network.IsHost)
		{
			shed.SpawnSnowmobileNetwork();
		}
	}

	public override RGD_LandmarkItem GetSave()
	{
		return new RGD_LandmarkItem_SnowmobileShed(this);
	}
}
