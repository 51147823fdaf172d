/*
 * Sets off an explosion at a point offset from the bomb. On the host it damages players in range
 * who have line of sight to that point. On every machine it shakes the camera for a local player
 * within cameraShakeRadius and plays the explosion sound at that point.
 */
using System.Collections.Generic;
using UnityEngine;

public class VasagatanBomb : MonoBehaviour
{
	[SerializeField]
	private Vector3 explosionOffset = Vector3.zero;

	[SerializeField]
	private int explosionDamage = 10;

	[SerializeField]
	private float explosionRadius = 1f;

	[SerializeField]
	private float cameraShakeRadius = 1f;

	[SerializeField]
	private SO_CameraShaker cameraShakeSettings;

	[SerializeField]
	[FMODUnity.EventRef]
	public string eventRef_explosion;

	private ScreenEffectManager screenEffectManager;

	/// <summary>
	/// explosionOffset is in the bomb's local axes, so (0, 1, 2) lands 2 units along its forward
	/// and 1 along its up, however the bomb is rotated.
	/// </summary>
	public Vector3 ExplosionPosition => base.transform.position + base.transform.forward * explosionOffset.z + base.transform.up * explosionOffset.y + base.transform.right * explosionOffset.x;

	private void Awake()
	{
		screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(ExplosionPosition, 0.5f);
		Gizmos.DrawWireSphere(ExplosionPosition, explosionRadius);
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(ExplosionPosition, cameraShakeRadius);
	}

	public void Animation_Explosion()
	{
		Network_Host networkManager = ComponentManager<Network_Host>.Value;
		// Damage runs only on the host so each hit is applied once; the shake and sound below run
		// regardless.
		if (Raft_Network.IsHost && networkManager != null)
		{
			List<Network_Player> list = Helper.PlayersWithinRange(ExplosionPosition, explosionRadius);
			if (list.ContainsItems())
			{
				foreach (Network_Player item in list)
				{
					if (Helper.HasVisionToPlayer(item, ExplosionPosition))
					{
						networkManager.DamageEntity(item.Stats, null, explosionDamage, item.transform.position, Vector3.up, EntityType.Environment);
					}
				}
			}
		}
		if (screenEffectManager != null && cameraShakeSettings != null && Helper.LocalPlayerIsWithinDistance(ExplosionPosition, cameraShakeRadius))
		{
			screenEffectManager.ShakeCamera(cameraShakeSettings);
		}
		FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_explosion, ExplosionPosition);
	}
}
