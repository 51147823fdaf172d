/*
 * Moves the local player to a respawn point if they are inside this region shortly after joining
 * or loading. A local player's initialization, and on the host a late world receipt, each schedule
 * a check three seconds later. The check takes the players from the area counter if it is active,
 * otherwise from a gizmo box overlap query. It then teleports the first local player it finds.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoPlayerSpawnRegion : MonoBehaviour
{
	private void Awake()
	{
		Raft_Network.OnPlayerInitialized += this.OnPlayerInitialized;
		if (Raft_Network.IsHost)
		{
			Raft_Network.OnWorldReceivedLate += this.OnWorldRecievedLate;
		}
	}

	private void OnDestroy()
	{
		Raft_Network.OnPlayerInitialized -= this.OnPlayerInitialized;
		if (Raft_Network.IsHost)
		{
			Raft_Network.OnWorldReceivedLate -= this.OnWorldRecievedLate;
		}
	}

	private void OnPlayerInitialized(Network_Player player)
	{
		if (player.IsLocalPlayer)
		{
			// Invoke finds the method by its name string, so the string must match the method name
			// exactly, spelling included.
			base.Invoke("TryToResetPlayetToRespawnPoint", 3f);
		}
	}

	private void OnWorldRecievedLate()
	{
		base.Invoke("TryToResetPlayetToRespawnPoint", 3f);
	}

	private void TryToResetPlayetToRespawnPoint()
	{
		List<Network_Player> playersInArea = this.GetPlayersInArea();
		// A null result means neither region object is active, and in that case nothing happens.
		if (playersInArea != null && playersInArea.ContainsItems<Network_Player>())
		{
			for (int i = 0; i < playersInArea.Count; i++)
			{
				Network_Player network_Player = playersInArea[i];
				if (!(network_Player == null) && network_Player.IsLocalPlayer)
				{
					network_Player.transform.position = this.respawnPoint.position;
					Debug.Log(network_Player.transform.name + " was inside of a NoPlayerSpawnRegion(" + base.gameObject.name + ") when loading game, moving player to respawn point");
					return;
				}
			}
		}
	}

	private List<Network_Player> GetPlayersInArea()
	{
		if (this.regionArea != null && this.regionArea.gameObject.activeInHierarchy)
		{
			this.regionArea.CheckForPlayers();
			return this.regionArea.playersInArea;
		}
		if (this.gizmoBox != null && this.gizmoBox.gameObject.activeInHierarchy)
		{
			// A layer mask of -1 includes every layer.
			return this.gizmoBox.GetOverlaps<Network_Player>(-1, QueryTriggerInteraction.UseGlobal);
		}
		return null;
	}

	[SerializeField]
	private Transform respawnPoint;

	[SerializeField]
	private AreaZone_PlayerCounter regionArea;

	[SerializeField]
	private GizmoBox gizmoBox;
}
