/*
 * Owns at most one snowmobile per shed and keeps it in step across peers. The host spawns it with
 * fresh object and behaviour indices and broadcasts them, so every peer instantiates a copy with
 * matching indices. Saves restore it through the same creation path. When the snowmobile raises
 * its reset event, the host moves it back to the spawn point and tells the other peers, while a
 * client asks the host instead. Deserialize applies the spawn and reset messages that arrive from
 * other peers.
 */
using System;
using UnityEngine;
using FMODUnity;
using Object = UnityEngine.Object;

public class SnowmobileShed : MonoBehaviour_ID_Network
{
	private Raft_Network _network;

	[SerializeField]
	private Snowmobile snowmobilePrefab;

	[SerializeField]
	private Transform snowmobileParent;

	[SerializeField]
	private Transform spawnPoint;

	[EventRef]
	[SerializeField]
	private string eventRef_respawn;

	public Snowmobile spawnedSnowmobile;

	/// <summary>
	/// Resolved on first use and then cached in the backing field.
	/// </summary>
	private Raft_Network Network
	{
		get
		{
			if (_network == null)
			{
				_network = ComponentManager<Raft_Network>.Value;
			}
			return _network;
		}
	}

	private void OnSnowmobileReset(Snowmobile snowmobile, bool viaWater)
	{
		if (snowmobile == spawnedSnowmobile)
		{
			// The bool travels as an integer, 1 for water and 0 otherwise, matching the == 1 test
			// in Deserialize.
			int num = (viaWater ? 1 : 0);
			Message_NetworkBehaviour_ID_Int message_NetworkBehaviour_ID_Int = new Message_NetworkBehaviour_ID_Int(Messages.SnowmobileShed_Reset, Network.NetworkIDManager, base.ObjectIndex, num);
			// The host broadcasts only when a snowmobile actually existed to reset. A client only
			// sends the request here.
			if (Raft_Network.IsHost)
			{
				if (ResetSnowmobileToShed(viaWater))
				{
					Network.RPC(message_NetworkBehaviour_ID_Int, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
			else
			{
				Network.SendP2P(Network.HostID, message_NetworkBehaviour_ID_Int, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		if (viaWater)
		{
			AchievementHandler.UnlockAchievement(AchievementType.ach_snowmobileIsNotABoat);
		}
	}

	public void SpawnSnowmobileNetwork()
	{
		if (Raft_Network.IsHost)
		{
			// The snowmobile is created before the RPC because the message reads its new indices.
			// Other peers reuse those indices.
			CreateSnowmobile(SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex(), spawnPoint.position, spawnPoint.rotation);
			Network.RPC(new Message_Snowmobile_Spawn(Messages.SnowmobileShed_Spawn, Network.NetworkIDManager, base.ObjectIndex, spawnedSnowmobile.ObjectIndex, spawnedSnowmobile.BehaviourIndex), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void Restore(RGD_Snowmobile rgdSnowmobile)
	{
		if (rgdSnowmobile != null)
		{
			// A zero position is treated as having no saved placement, so the spawn point is used.
			// Otherwise the saved spot is raised one unit, so (10, 0, 5) becomes (10, 1, 5).
			bool flag = rgdSnowmobile.Position == Vector3.zero;
			CreateSnowmobile((uint)rgdSnowmobile.mobileObjectIndex, (uint)rgdSnowmobile.mobileBehaviourIndex, flag ? spawnPoint.position : (rgdSnowmobile.Position + Vector3.up), flag ? spawnPoint.rotation : Quaternion.Euler(rgdSnowmobile.Rotation));
			spawnedSnowmobile.RestoreSeats(rgdSnowmobile);
		}
	}

	private void CreateSnowmobile(uint objectIndex, uint behaviourIndex, Vector3 position, Quaternion rotation)
	{
		// Replacing rather than adding keeps one snowmobile per shed, so a repeated spawn message
		// or restore leaves no second copy.
		if (spawnedSnowmobile != null)
		{
			DestroySnowmobile();
		}
		spawnedSnowmobile = Object.Instantiate(snowmobilePrefab, position, rotation, snowmobileParent);
		spawnedSnowmobile.ObjectIndex = objectIndex;
		spawnedSnowmobile.BehaviourIndex = behaviourIndex;
		NetworkIDManager.AddNetworkID(spawnedSnowmobile, typeof(Snowmobile));
		NetworkIDManager.AddNetworkIDTick(spawnedSnowmobile);
		spawnedSnowmobile.OnSnowmobileReset += new Action<Snowmobile, bool>(OnSnowmobileReset);
	}

	private void DestroySnowmobile()
	{
		if (spawnedSnowmobile != null)
		{
			Object.Destroy(spawnedSnowmobile.gameObject);
			spawnedSnowmobile = null;
		}
	}

	/// <summary>
	/// Returns false when there is no snowmobile, which the host uses to skip broadcasting. The
	/// respawn sound plays where the snowmobile was, before it is moved.
	/// </summary>
	private bool ResetSnowmobileToShed(bool viaWater = false)
	{
		if (spawnedSnowmobile != null)
		{
			RuntimeManager.PlayOneShotSafe(eventRef_respawn, spawnedSnowmobile.transform.position);
			spawnedSnowmobile.MakeAllPlayersLeave();
			spawnedSnowmobile.transform.position = spawnPoint.position;
			spawnedSnowmobile.transform.rotation = spawnPoint.rotation;
			spawnedSnowmobile.ResetToDefaults();
			spawnedSnowmobile.transform.SetParentSafe(snowmobileParent);
			spawnedSnowmobile.PlayImpactSound(1f, false);
			if (viaWater)
			{
				AchievementHandler.UnlockAchievement(AchievementType.ach_snowmobileIsNotABoat);
			}
			return true;
		}
		return false;
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.SnowmobileShed_Spawn:
		{
			Message_Snowmobile_Spawn message_Snowmobile_Spawn = msg as Message_Snowmobile_Spawn;
			CreateSnowmobile(message_Snowmobile_Spawn.mobileObjectIndex, message_Snowmobile_Spawn.mobileBehaviourIndex, spawnPoint.position, spawnPoint.rotation);
			return false;
		}
		case Messages.SnowmobileShed_Reset:
		{
			// A message of another class leaves the flag false, so the reset is treated as not via
			// water.
			Message_NetworkBehaviour_ID_Int message_NetworkBehaviour_ID_Int = msg as Message_NetworkBehaviour_ID_Int;
			bool flag = false;
			if (message_NetworkBehaviour_ID_Int != null)
			{
				flag = message_NetworkBehaviour_ID_Int.IntegerValue == 1;
			}
			// The host returns whether a reset happened. Other peers apply the reset and return
			// false.
			if (Raft_Network.IsHost)
			{
				return ResetSnowmobileToShed(flag);
			}
			ResetSnowmobileToShed(flag);
			return false;
		}
		default:
			return base.Deserialize(msg, remoteID);
		}
	}
}
