/*
 * Network messages that carry a domestic animal's rare material index, tamed flag, resource
 * readiness and per-update raft parenting and starving state.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Message_RareMaterial : Message_NetworkBehaviour_ID {

	/// <summary>
	/// -1 means no RareMaterial component; RestoreMaterial then does nothing.
	/// </summary>
	public int rareMaterialIndex;

	public Message_RareMaterial(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, RareMaterial rareMaterial) : base(type, behaviour, networkID_ObjectIndex) {
		if (rareMaterial != null) {
			rareMaterialIndex = (int)rareMaterial.randomizer.lastRandomizedIndex;
		} else {
			rareMaterialIndex = -1;
		}
	}

	public void RestoreMaterial(RareMaterial rareMaterial) {
		if (rareMaterialIndex != -1 && rareMaterial != null) {
			rareMaterial.AssignSpecificMaterial((uint)rareMaterialIndex);
		}
	}

}

[System.Serializable]
public class Message_Domestic_Create : Message_NetworkBehaviour_ID_SteamID {

	/// <summary>
	/// Besides this flag, the create message carries the carrier's SteamID through its base class.
	/// </summary>
	public bool isTamed;

	public Message_Domestic_Create(Messages type,
		MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, AI_NetworkBehaviour_Domestic domesticAnimal, ulong steamID) :
		base(type, behaviour, networkID_ObjectIndex, steamID) {
		isTamed = domesticAnimal.IsTamed;
	}

}
[System.Serializable]
public class Message_Domestic_Resource_Create : Message_NetworkBehaviour_ID {

	public bool isResourceReady;

	public Message_Domestic_Resource_Create(Messages type,
		MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, AI_NetworkBehaviour_Domestic_Resource resourceBehaviour) :
		base(type, behaviour, networkID_ObjectIndex) {
		isResourceReady = resourceBehaviour.Resource.IsReady;
	}

}

[System.Serializable]
public class Message_Domestic_Update : Message_Animal_Update {

	/// <summary>
	/// p backs ParentedToRaft and a backs Anim_Starving.
	/// </summary>
	public bool p;
	public bool a;

	public bool ParentedToRaft {
		get {
			return p;
		}
		set {
			p = value;
		}
	}

	public bool Anim_Starving {
		get {
			return a;
		}
		set {
			a = value;
		}
	}

	public Message_Domestic_Update(Messages type, MonoBehaviour_Network behaviour,
		AI_StateMachine_Animal stateMachine, uint networkID_ObjectIndex) :
		base(type, behaviour, networkID_ObjectIndex, stateMachine) {
		ParentedToRaft = stateMachine.transform.ParentedToRaft();

		// A raft-parented animal sends its local position, otherwise its world position. The
		// receiver parents itself the same way before it lerps.
		if (ParentedToRaft) {
			Position = new SerializableVector3(stateMachine.transform.localPosition);
		} else {
			Position = new SerializableVector3(stateMachine.transform.position);
		}

		Anim_Starving = stateMachine.animController.GetBool("Starving");
	}

	public override void OnDeserialize(AI_StateMachine_Animal stateMachineAnimal) {
		base.OnDeserialize(stateMachineAnimal);

		// Applied after the base call so the starving pose follows the rest of the animal update.
		stateMachineAnimal.animController.SetBool("Starving", Anim_Starving);
	}

}
