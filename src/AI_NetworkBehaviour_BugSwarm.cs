/*
 * On the host, a timer with a slightly random period is advanced in UpdateHost and, each time it
 * fires, deals 5 damage to the closest player within damageRadius units of the swarm.
 */
using System;
using UnityEngine;
using SoundPair = Sound_DepthSelector.SoundPair;

public class AI_NetworkBehaviour_BugSwarm : AI_NetworkBehaviour_Animal
{
	private TimerEventer damageTimer;

	public float damageRadius = 5;
	public float damageFrequency = 10;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(damageTimer != null)
        {
			// The handler is cleared on destroy so the timer can no longer call back.
			damageTimer.OnTimerReached = null;
			damageTimer = null;
        }	
	}

    protected override void Start()
    {
        base.Start();
		if (Raft_Network.IsHost)
		{
			// Up to a second either way keeps swarms out of step: a frequency of 10 becomes
			// anything from 9 to 11.
			damageTimer = new TimerEventer(damageFrequency + UnityEngine.Random.Range(-1f, 1f));
			damageTimer.OnTimerReached += DamageClosestPlayer;
		}
	}

    protected override void UpdateHost()
    {
        base.UpdateHost();
		if(damageTimer != null)
			damageTimer.DoUpdate(Time.deltaTime);
    }

	private void DamageClosestPlayer()
	{
		Network_Player closestPlayer = Helper.ClosestPlayerToPoint(transform.position, damageRadius, false, false);
		if(closestPlayer != null)
        {
			network.hostNetwork.DamageEntity(closestPlayer.Stats, transform, 5f, closestPlayer.transform.position, Vector3.up, EntityType.Enemy, null);
        }
	}
}
