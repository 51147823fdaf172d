/*
 * While any player is inside, the host damages everyone in the area every tickInterval seconds.
 * damageOnEnter decides whether entering also causes a hit.
 */
using Steamworks;
using UnityEngine;

public class DamageArea_Tick : DamageArea
{
	[SerializeField]
	private bool damageOnEnter = true;

	[SerializeField]
	private float timer;

	[SerializeField]
	private float tickInterval = 1f;

	protected override void Update()
	{
		base.Update();
		if (!IsConsideredActive)
		{
			return;
		}
		if (Raft_Network.IsHost && playersInArea.ContainsItems())
		{
			timer += Time.deltaTime;
			// Example: with an interval of 1, the timer adds frame time, hits at 1 or more, and
			// resets to 0, dropping any leftover.
			if (timer >= tickInterval)
			{
				timer = 0f;
				Tick();
			}
		}
	}

	protected override void OnAddNewPlayer(Network_Player player)
	{
		if (damageOnEnter)
		{
			// When damageOnEnter is off, the whole base chain is skipped, not only the hit on
			// entry.
			base.OnAddNewPlayer(player);
		}
	}

	protected override void OnRemovePlayer(Network_Player player)
	{
		base.OnRemovePlayer(player);
		// The timer resets only when the area is empty and damageOnEnter is on. Otherwise it keeps
		// its progress for the next player.
		if (playersInArea.Count == 0 && damageOnEnter)
		{
			timer = 0f;
		}
	}

	private void Tick()
	{
		DamageEntitiesInArea();
	}
}
