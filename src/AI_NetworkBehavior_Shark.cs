#pragma warning disable 0618
using UnityEngine;
using UnityEngine.Assertions;
using Steamworks;


public class AI_NetworkBehavior_Shark : AI_NetworkBehaviour_Animal
{
	public AI_StateMachine_Shark stateMachineShark;

	bool networkIsParentedToRaft;
	bool networkIsBiting;

	public override void OnRestoreFinished(RGD_AI_NetworkBehaviour rgdNetworkBehaviour)
	{
		base.OnRestoreFinished(rgdNetworkBehaviour);
		stateMachineShark.RefreshHPShader();
	}

	protected override void UpdateRemoteclient()
	{
		LerpMovement(networkPosition, networkIsParentedToRaft);
		LerpRotation(networkEuler);
	}

	protected override void LerpRotation(Vector3 eulerAngles)
	{
		stateMachineAnimal.transform.rotation = Quaternion.Lerp(stateMachineAnimal.transform.rotation, Quaternion.Euler(networkEuler), Time.deltaTime * rotationLerpSpeed);
	}

	public override void Serialize_Update_Animal()
	{
		AddMessage(new Message_NewShark_Update(Messages.AINetworkBehaviourUpdate, Network.NetworkIDManager, ObjectIndex, stateMachineShark, stateMachineShark.biteRaftState.isBitingRaft || stateMachineShark.biteBaitState.isBitingRaft));
	}

	public override RGD Serialize_Save()
	{
		return new RGD_AI_NetworkBehaviour(this);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.AINetworkBehaviourUpdate:

				base.Deserialize(msg, remoteID);
				Message_NewShark_Update newMsg = msg as Message_NewShark_Update;

				stateMachineShark.animController.SetBool("BitingRaft", newMsg.Biting);
				if(newMsg.Biting && !networkIsBiting)
				{
					stateMachineShark.biteRaftState.DoBiteSoundAndParticles();
				}
				if (newMsg.IsParentedToRaft && !networkIsParentedToRaft)
				{
					stateMachineShark.transform.SetParent(stateMachineShark.lockedPivot);
				}
				else if(!newMsg.IsParentedToRaft && networkIsParentedToRaft) //Unparent because shark is no longer biting
				{
					stateMachineShark.transform.SetParent(null);
				}
				networkIsBiting = newMsg.Biting;
				networkIsParentedToRaft = newMsg.IsParentedToRaft;
				return false;

			default:
				return base.Deserialize(msg, remoteID);
		}
		
	}
}

[System.Serializable]
public class Message_NewShark_Update : Message_Animal_Update
{
	public bool b; public bool Biting { get { return b; } set { b = value; } }
	public bool p; public bool IsParentedToRaft { get { return p; } set { p = value;} }
	public Message_NewShark_Update(Messages type, MonoBehaviour_Network behaviour, uint objectIndex, AI_StateMachine_Animal stateMachine, bool isBiting): base(type, behaviour, objectIndex, stateMachine)
	{
		Biting = isBiting;
		IsParentedToRaft = stateMachine.transform.ParentedToRaft();
		if (IsParentedToRaft)
			Position = new SerializableVector3(stateMachine.transform.localPosition);
		else
			Position = new SerializableVector3(stateMachine.transform.position);
		Euler = new SerializableVector3(stateMachine.transform.rotation.eulerAngles);
	}
}
