/*
 * Snapshot message that flattens the spawned items of every spawner into one RGD_FloatingItem
 * array. ObjectSpawnerManager.Deserialize walks that array and respawns each item on the spawner
 * whose UniqueIndex matches.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Message_SpawnerManager_Create : Message_NetworkBehaviour
{
	public Message_SpawnerManager_Create(Messages type, ObjectSpawnerManager manager) : base(type, manager)
	{
		List<RGD_FloatingItem> list = new List<RGD_FloatingItem>();
		foreach (ObjectSpawner objectSpawner in manager.spawners)
		{
			foreach (PickupItem_Networked pickupItem_Networked in objectSpawner.spawnedObjects)
			{
				// Destroyed items compare equal to null under Unity's overloaded equality, so they
				// are skipped here.
				if (!(pickupItem_Networked == null))
				{
					RGD_FloatingItem item = new RGD_FloatingItem(pickupItem_Networked);
					list.Add(item);
				}
			}
		}
		this.floatingItems = list.ToArray();
	}

	public RGD_FloatingItem[] floatingItems;
}
