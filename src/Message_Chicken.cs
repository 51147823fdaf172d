/*
 * Network messages for chickens: one announces a single laid egg, the other carries a snapshot of
 * several eggs. RestoreEggs replays that snapshot through ObjectManager.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Message_Chicken_LayEgg : Message_NetworkBehaviour_ID {

	/// <summary>
	/// Stored relative to the raft so the egg lands at the same spot on every peer.
	/// </summary>
	public SerializableVector3 localRaftPosition;
	public uint eggObjectIndex;

	public Message_Chicken_LayEgg(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Vector3 localRaftPosition, uint eggObjectIndex) : base(type, behaviour, networkID_ObjectIndex) {
		this.localRaftPosition = new SerializableVector3(localRaftPosition);
		this.eggObjectIndex = eggObjectIndex;
	}

}

[System.Serializable]
public class Message_ChickenEggs : Message_NetworkBehaviour {

	public RGD_Chicken_Eggs rgdChickenEggs;

	public Message_ChickenEggs(Messages type, MonoBehaviour_Network behaviour, PickupItem_Networked[] eggs) : base(type, behaviour) {
		rgdChickenEggs = new RGD_Chicken_Eggs(eggs);
	}

	/// <summary>
	/// Logs and stops when there is no ObjectManager, returns quietly on an empty list and skips
	/// null entries; each remaining egg is recreated with its saved index.
	/// </summary>
	public void RestoreEggs() {
		ObjectManager manager = ComponentManager<ObjectManager>.Value;
		if (manager == null) {
			Debug.LogError("Can't restore eggs because object manager is null");
			return;
		}
		if (!rgdChickenEggs.rgdEggs.ContainsItems()) {
			return;
		}
		foreach (RGD_Egg gdEgg in rgdChickenEggs.rgdEggs) {
			if (gdEgg != null) {
				manager.Object_Chicken.LayEgg(gdEgg.localRaftPosition.Value, gdEgg.eggObjectIndex);
			}
		}
	}

}
