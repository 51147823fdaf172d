using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * An AreaZone that keeps the list of players inside it, on every machine. Each frame (and on
 * CheckForPlayers) it adds the players who came in and drops those who left or are gone, calls
 * OnAddNewPlayer/OnRemovePlayer for each (DamageArea hurts on entry) and raises
 * OnPlayersInAreaChanged. IsConsideredActive is what the area's effect runs on: the area is
 * switched on (SetAreaActive) and not considered destroyed (DamageArea sets that on clients).
 */
public class AreaZone_PlayerCounter : AreaZone
{
	public List<Network_Player> playersInArea = new List<Network_Player>();

	public event Action OnPlayersInAreaChanged;

	[SerializeField] private bool areaActive = true;

	protected bool isConsideredDestroyed;

	private Raft_Network network;

	public bool IsConsideredActive => areaActive && !isConsideredDestroyed;

	public bool PlayersIsInArea => playersInArea.Count > 0;

	protected virtual void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
	}

	protected virtual void Update()
	{
		CheckForPlayers();
	}

	public void SetAreaActive(bool active)
	{
		areaActive = active;
	}

	public void CheckForPlayers()
	{
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		bool changed = false;
		for (int i = playersInArea.Count - 1; i >= 0; i--)
		{
			Network_Player player = playersInArea[i];
			if (player == null || GetNormalizedDistanceToPoint(player.transform.position) <= 0f)
			{
				playersInArea.RemoveAt(i);
				changed = true;
				if (player != null)
				{
					OnRemovePlayer(player);
				}
			}
		}
		if (network != null)
		{
			foreach (Network_Player player in network.remoteUsers.Values)
			{
				if (player != null && !playersInArea.Contains(player) && GetNormalizedDistanceToPoint(player.transform.position) > 0f)
				{
					playersInArea.Add(player);
					changed = true;
					OnAddNewPlayer(player);
				}
			}
		}
		if (changed)
		{
			OnPlayersInAreaChanged?.Invoke();
		}
	}

	public Network_Player GetLocalPlayerInArea()
	{
		foreach (Network_Player player in playersInArea)
		{
			if (player != null && player.IsLocalPlayer)
			{
				return player;
			}
		}
		return null;
	}

	// Called once a player has been added to playersInArea.
	protected virtual void OnAddNewPlayer(Network_Player player)
	{
	}

	// Called once a player has been removed from playersInArea.
	protected virtual void OnRemovePlayer(Network_Player player)
	{
	}
}
