/*
 * Counts down a fuse once the object has landed, shrinking the fuse particle system's height as it
 * burns, then explodes. The explosion plays an effect and sound, damages nearby remote players,
 * swaps the ground visuals for fire and, after fireTime, cleans up and destroys itself. OnLand
 * must be called first; until then Update does nothing.
 */
using FMODUnity;
using Steamworks;
using System;
using UnityEngine;

public class Explosive : MonoBehaviour
{
	private void Update()
	{
		if (!this.hasLanded || this.hasExploded)
		{
			return;
		}
		this.timer += Time.deltaTime;
		// Fuse progress runs from 0 to 1; with fuseTime 3 and timer 1.5 it is 0.5, so the fuse is
		// drawn at half height.
		float num = Mathf.Clamp01(this.timer / this.fuseTime);
		Vector3 localScale = this.fuse.transform.localScale;
		localScale.y = Mathf.Lerp(1f, 0f, num);
		this.fuse.transform.localScale = localScale;
		if (num >= 1f)
		{
			this.Explode();
		}
	}

	public void OnLand()
	{
		this.groundCylinder.SetActiveSafe(true);
		this.hasLanded = true;
	}

	private void Explode()
	{
		this.hasExploded = true;
		// Detached so the explosion effect keeps playing after this object is destroyed.
		this.system.transform.SetParentSafe(null);
		this.system.Play();
		RuntimeManager.PlayOneShotSafe(this.eventRef_explode, base.transform.position);
		Raft_Network raft_Network = ComponentManager<Raft_Network>.Value;
		if (raft_Network != null && raft_Network.remoteUsers != null)
		{
			foreach (Network_Player network_Player in raft_Network.remoteUsers.Values)
			{
				if (!(network_Player == null))
				{
					Vector3 vector = network_Player.transform.position;
					// A player is hit only if higher than the explosive, within explosionRadius
					// and not blocked by the obstruction layers on a line from just above the
					// bomb.
					if (vector.y > base.transform.position.y && Vector3.Distance(base.transform.position, vector) <= this.explosionRadius)
					{
						if (!Physics.Linecast(base.transform.position + Vector3.up * 0.5f, vector, (int)LayerMasks.MASK_Obstruction))
						{
							network_Player.Stats.Damage(this.Damage, base.transform.position, Vector3.up, EntityType.Enemy, null);
						}
					}
				}
			}
		}
		this.groundParent.SetActiveSafe(false);
		this.fireParent.SetActiveSafe(true);
		base.Invoke("RemoveFire", this.fireTime);
	}

	private void RemoveFire()
	{
		this.fire.transform.SetParentSafe(base.transform.parent);
		this.fire.Stop(true);
		this.groundDecal.transform.SetParentSafe(base.transform.parent);
		UnityEngine.Object.Destroy(this.groundDecal, this.fireTime / 2f);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public float Damage
	{
		get
		{
			return this.damage * GameModeValueManager.GetCurrentGameModeValue().landmarkVariables.explosiveThrowerDamageMultiplier;
		}
	}

	public ParticleSystem system;

	public ParticleSystem fuse;

	public ParticleSystem fire;

	public float explosionRadius = 4f;

	public float damage = 15f;

	public float fireTime = 5f;

	public GameObject groundDecal;

	public GameObject groundCylinder;

	public GameObject fireParent;

	public GameObject groundParent;

	[EventRef]
	[SerializeField]
	private string eventRef_explode;

	private float timer;

	public float fuseTime = 3f;

	private bool hasLanded;

	private bool hasExploded;
}
