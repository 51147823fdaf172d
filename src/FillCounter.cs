using System;
using Steamworks;
using UnityEngine;

/// <summary>
/// An amount that fills up to maxAmount (a well's water). The host increments it for everyone
/// through the owning network behaviour (Messages.Increment).
/// </summary>
public class FillCounter : MonoBehaviour
{
	[SerializeField]
	private float maxAmount = 100f;
	[SerializeField]
	private MonoBehaviour_ID_Network networkBehaviourID;

	public Action OnIncrement;

	private float currentAmount;

	public float NormalizedAmount => maxAmount > 0f ? currentAmount / maxAmount : 0f;

	private void Awake()
	{
		if (networkBehaviourID == null)
		{
			networkBehaviourID = GetComponentInParent<MonoBehaviour_ID_Network>();
		}
	}

	public float GetCurrentAmount()
	{
		return currentAmount;
	}

	public void IncrementLocal(float amount)
	{
		currentAmount = Mathf.Clamp(currentAmount + amount, 0f, maxAmount);
		OnIncrement?.Invoke();
	}

	/// <summary> Host: increments and tells the clients. Client: asks the host, who relays it. </summary>
	public void IncrementNetworked(float amount)
	{
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		Message_Network_Increment message = new Message_Network_Increment(Messages.Increment, network.NetworkIDManager, networkBehaviourID.ObjectIndex, amount);
		if (Raft_Network.IsHost)
		{
			IncrementLocal(amount);
			network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public bool OnCounterModified(Message_Network_Increment msg)
	{
		if (msg == null)
		{
			return false;
		}
		IncrementLocal(msg.increment);
		return true;
	}
}
