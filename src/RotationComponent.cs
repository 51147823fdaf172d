using Steamworks;
using UnityEngine;

/// <summary>
/// Turns a part (a firework block, a challenge pipe) around one local axis and keeps the turn in
/// step over the network. Messages go to targetTrackedNetworkID, which hands them back to
/// Deserialize.
/// </summary>
public class RotationComponent : MonoBehaviour
{
	public Transform rotationTransform;
	public Vector3 rotationAxis = Vector3.up;
	public bool invertRotation;
	[SerializeField]
	protected MonoBehaviour_ID_Network targetTrackedNetworkID;

	protected Raft_Network network;
	protected Network_Player localPlayer;

	protected virtual void Awake()
	{
		if (rotationTransform == null)
		{
			rotationTransform = transform;
		}
	}

	protected virtual void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;
	}

	public void Rotate(float degrees)
	{
		rotationTransform.Rotate(rotationAxis, degrees, Space.Self);
	}

	/// <summary> Turns here and sends the turn: the host to the clients, a client to the host. </summary>
	public void RotateNetworked(float degrees)
	{
		Rotate(degrees);
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		Message_RotationComponentRotate message = new Message_RotationComponentRotate(Messages.RotationComponentRotate, network.NetworkIDManager, targetTrackedNetworkID.ObjectIndex, degrees);
		if (Raft_Network.IsHost)
		{
			network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void SetRotation(Vector3 localEuler)
	{
		rotationTransform.localEulerAngles = localEuler;
	}

	public RGD_RotationComponent GetSaveData()
	{
		return new RGD_RotationComponent(this);
	}

	/// <summary>
	/// Rotate and SetRotation are applied (and relayed by the host). A rotation request reaching
	/// the host is answered with the current rotation.
	/// </summary>
	public virtual bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.RotationComponentRotate:
				Rotate((msg as Message_RotationComponentRotate).Rotation);
				return true;
			case Messages.RotationComponentSetRotation:
				SetRotation((msg as Message_RotationComponentSetRotation).Euler);
				return true;
			case Messages.RotationComponentRequestRotation:
				if (Raft_Network.IsHost && network != null)
				{
					Message_RotationComponentSetRotation answer = new Message_RotationComponentSetRotation(Messages.RotationComponentSetRotation, network.NetworkIDManager, targetTrackedNetworkID.ObjectIndex, rotationTransform.localEulerAngles);
					network.SendP2P(remoteID, answer, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
				return false;
		}
		return false;
	}
}
