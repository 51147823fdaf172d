/*
 * Network behaviour for animals. The host sends position, rotation and any fired animator triggers
 * each tick, and remote players store the received pose and ease toward it every frame. Death
 * messages either remove the animal or switch it to decay, and pickup messages go to the
 * channeling component. Saving depends on the spawner link: free animals save through
 * Serialize_Save and spawner-owned ones through Create_SaveData, both only while alive.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class AI_NetworkBehaviour_Animal : AI_NetworkBehaviour
{
	[SerializeField] float positionLerpSpeed = 1f;
	[SerializeField] protected float rotationLerpSpeed = 1f;

	[HideInInspector] public Vector3 networkPosition;
	protected Vector3 networkEuler;

	protected AI_StateMachine_Animal stateMachineAnimal;
	
	protected override void Awake() 
	{
		base.Awake();
		stateMachineAnimal = GetComponent<AI_StateMachine_Animal>();
		// Starting from the current pose keeps a remote copy from sliding toward the origin before
		// its first update arrives.
		this.networkPosition = stateMachineAnimal.transform.position;
		this.networkEuler = stateMachineAnimal.transform.eulerAngles;

	}

	protected override void UpdateRemoteclient ()
	{
		base.UpdateRemoteclient();

		LerpMovement(networkPosition, false);
		LerpRotation(networkEuler);
	}

	public override void Initialize(Vector3 spawnPosition, float scaleSize)
	{
		base.Initialize(spawnPosition, scaleSize);
		this.networkPosition = spawnPosition;
		if (stateMachineAnimal.animController != null && scaleSize != 1f)
		{
			// Smaller animals animate faster: scale 0.5 gives a modifier of 2, and scale 20 gives
			// 0.05, which the clamp raises to 0.1.
			stateMachineAnimal.animController.SetFloat("VelocityModifier", Mathf.Clamp(1f/scaleSize, .1f, 10f));
		}
	}

	/// <summary>
	/// Each frame this closes a fraction of the remaining gap equal to deltaTime times
	/// positionLerpSpeed; local mode is used for poses held relative to a parent.
	/// </summary>
	protected virtual void LerpMovement(Vector3 position, bool localPosition)
	{
		if (localPosition)
			stateMachineAnimal.transform.localPosition = Vector3.Lerp(stateMachineAnimal.transform.localPosition, position, Time.deltaTime * positionLerpSpeed);
		else
			stateMachineAnimal.transform.position = Vector3.Lerp(stateMachineAnimal.transform.position, position, Time.deltaTime * positionLerpSpeed);
	}
	protected virtual void LerpRotation(Vector3 eulerAngles)
	{
		// A living animal with a model turns only the model and leaves the root rotation alone,
		// while a dead animal or one without a model turns the whole transform.
		if (networkEntity.IsDead || stateMachineAnimal.movement.model == null)
		{
			stateMachineAnimal.transform.rotation = Quaternion.Lerp(stateMachineAnimal.transform.rotation, Quaternion.Euler(this.networkEuler), Time.deltaTime * rotationLerpSpeed);
		}
		else
		{
			Quaternion quaternion = Quaternion.Lerp(stateMachineAnimal.movement.model.rotation, Quaternion.Euler(this.networkEuler), Time.deltaTime * rotationLerpSpeed);
			stateMachineAnimal.movement.model.rotation = quaternion;
		}
	}

	public override RGD Serialize_Save()
	{
		// Free-roaming live animals save with the world, and spawner-owned ones are left out here.
		if(!ConnectedToSpawner && !networkEntity.IsDead)
			return new RGD_AI_NetworkBehaviour(this);
		return null;
	}

	public override RGD_AI_NetworkBehaviour Create_SaveData()
	{
		// This is the reverse of Serialize_Save: only live spawner-owned animals return data here.
		if (ConnectedToSpawner && !networkEntity.IsDead)
			return new RGD_AI_NetworkBehaviour(this);
		return null;
	}

	public override void Serialize_CreateFromIDManager(List<Message_NetworkBehaviour> msgs)
	{
		base.Serialize_CreateFromIDManager(msgs);
		// Spawner-owned animals are not announced here.
		if (!ConnectedToSpawner)
			msgs.Add(new Message_CreateAINetworkBehaviour(Messages.CreateAINetworkBehaviour, this.Network.NetworkIDManager, ComponentManager<Network_Host_Entities>.Value.ObjectIndex, this.stateMachineAnimal.transform.position, this, null));
	}

	public override void Serialize_Update()
	{
		base.Serialize_Update();
		// Only the host sends the pose and triggers; clients only receive them.
		if(Raft_Network.IsHost)
		{
			Serialize_Update_Animal();
			CheckSendAnimationTriggers();
		}
	}

	public virtual void Serialize_Update_Animal()
	{
		this.AddMessage(new Message_Animal_Update(Messages.AINetworkBehaviourUpdate, network.NetworkIDManager, ObjectIndex, stateMachineAnimal));
	}

	public void CheckSendAnimationTriggers()
	{
		string[] triggers = null;
		// An animal without an animator sends no triggers.
		if (stateMachineAnimal.animController != null)
			triggers = stateMachineAnimal.animController.GetTriggers();

		if (triggers != null)
		{ 
			// An empty list sends nothing, and triggers go reliably to every other player so a
			// fired animation is not lost.
			if (triggers.Length > 0)
			{
				Message_Animal_AnimTriggers triggerMessage = new Message_Animal_AnimTriggers(Messages.AINetworkAnimatorUpdate, network.NetworkIDManager, ObjectIndex, triggers);
				network.RPC(triggerMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.AINetworkBehaviourUpdate:

				Message_Animal_Update newMsg = msg as Message_Animal_Update;

				this.networkPosition = newMsg.Position;
				this.networkEuler = newMsg.Euler;

				// The pose is stored for the per-frame easing rather than applied at once.
				newMsg.OnDeserialize(stateMachineAnimal);
				return false;

			case Messages.AINetworkAnimatorUpdate:

				string[] triggers = (msg as Message_Animal_AnimTriggers).anim_triggers;
				if (triggers != null)
				{
					for (int i = 0; i < triggers.Length; i++)
					{
						stateMachineAnimal.animController.SetTrigger(triggers[i]);
					}
				}
				return false;

			case Messages.SetIDBehaviourDead:

				Message_SetIDBehaviourDead deadMessage = msg as Message_SetIDBehaviourDead;
				// The animal is destroyed at once if the message asks for it or if it has no decay
				// state to enter.
				if (deadMessage.removeInstantly || stateMachineAnimal.decayState == null)
				{
					GameObject.Destroy(stateMachineAnimal.gameObject);
				}
				else
				{
					stateMachineAnimal.ChangeState(stateMachineAnimal.decayState);
				}
				return true;

			case Messages.PickupChannel:

				if(pickupItemChanneling == null)
				{
					Debug.Log("Pickup channeling was null, probably something wrong on " + transform.name);
					return false;
				}

				return pickupItemChanneling.HandleNetworkMessageDeserialze(msg as Message_PickupChannel);
				
			default:
				return base.Deserialize(msg, remoteID);
		}
	}
}
