/*
 * Sinks a floating raft landmark when a player touches it and keeps peers in step. A touching
 * client sends a request to the host. The host broadcasts a start-sinking message, sinks locally,
 * then sends pose ticks while sinking, which clients smooth toward. OnLandmarkReset refloats the
 * raft and re-arms the trigger.
 */
using Steamworks;
using UnityEngine;

public class RaftLandmark : MonoBehaviour_NetworkTick
{
	[SerializeField]
	private WaterFloatDravelin2 waterFloatScript;

	public Sink sinkScript;

	[SerializeField]
	private float positionLerpSpeed = 5f;

	[SerializeField]
	private float rotationLerpSpeed = 10f;

	private Raft_Network network;

	private Vector3 networkPosition;

	private Quaternion networkRotation;

	private bool triggedSinking;

	public void OnSpawn()
	{
		if (network == null)
		{
			network = Object.FindObjectOfType<Raft_Network>();
		}
		// Clients seed their targets from the current pose so smoothing does not pull toward zero
		// before the first update arrives.
		if (!Raft_Network.IsHost)
		{
			networkPosition = base.transform.position;
			networkRotation = base.transform.rotation;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// triggedSinking makes the trigger act once until the next reset or sink.
		if (triggedSinking || !(other.transform.tag == "Player"))
		{
			return;
		}
		triggedSinking = true;
		if (!(network == null))
		{
			Message_NetworkBehaviour message_NetworkBehaviour = new Message_NetworkBehaviour(Messages.RaftLandmark_StartSinking, this);
			if (Raft_Network.IsHost)
			{
				network.RPC(message_NetworkBehaviour, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				StartSinking();
			}
			else
			{
				// A client only sends the request to the host and does not sink locally here.
				network.SendP2P(network.HostID, message_NetworkBehaviour, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	private void Update()
	{
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		if (!Raft_Network.IsHost)
		{
			UpdateRemoteClient();
		}
		else
		{
			UpdateLocalClient();
		}
	}

	private void UpdateRemoteClient()
	{
		if (sinkScript.Sinking && !(base.transform == null))
		{
			// The lerp factor is speed times deltaTime. At 5 and 60 fps, each frame closes about
			// 8% of the remaining gap.
			base.transform.position = Vector3.Lerp(base.transform.position, networkPosition, positionLerpSpeed * Time.deltaTime);
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, networkRotation, rotationLerpSpeed * Time.deltaTime);
		}
	}

	private void UpdateLocalClient()
	{
		if (sinkScript.Sinking)
		{
			// The host sends pose ticks only while sinking.
			UpdateNetworkTick();
		}
	}

	public void OnLandmarkReset()
	{
		waterFloatScript.setToSurface = true;
		sinkScript.Sinking = false;
		triggedSinking = false;
	}

	public void StartSinking(bool playParticles = true)
	{
		triggedSinking = true;
		sinkScript.Sinking = true;
		waterFloatScript.setToSurface = false;
		if (!Raft_Network.IsHost)
		{
			// Clients reset their targets to the current pose so the lerp starts in place.
			networkPosition = base.transform.position;
			networkRotation = base.transform.rotation;
		}
	}

	public override void Serialize_Update()
	{
		AddMessage(new Message_RaftLandmark_Update(Messages.RaftLandmark_Update, this, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.RaftLandmark_Update:
		{
			Message_RaftLandmark_Update message_RaftLandmark_Update = msg as Message_RaftLandmark_Update;
			networkPosition = message_RaftLandmark_Update.Position.Value;
			networkRotation = Quaternion.Euler(message_RaftLandmark_Update.Euler.Value);
			return true;
		}
		case Messages.RaftLandmark_StartSinking:
			StartSinking();
			return true;
		default:
			// Unknown message types return false; the base Deserialize is not called.
			return false;
		}
	}
}
