using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/*
 * A domestic animal that grows a resource to harvest (a llama's wool, a goat's milk). On the host
 * the resource regrows while the animal is tamed and fed; whoever harvests it, or the host once it
 * has regrown, sends the new count (ResourceRegenerativeChange), which the host passes on to
 * everyone. A player who joins learns whether it is ready (CreateDomesticResource).
 */
public class AI_NetworkBehaviour_Domestic_Resource : AI_NetworkBehaviour_Domestic
{
	[SerializeField] private ResourceRegenerative resource;

	public ResourceRegenerative Resource => resource;

	protected override void Start()
	{
		base.Start();
		resource.OnIsNotReady += SendResourceChange;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		resource.OnIsNotReady -= SendResourceChange;
	}

	protected override void UpdateHost()
	{
		base.UpdateHost();
		if (networkEntity.IsDead || !IsDomestic || resource.IsReady)
		{
			return;
		}
		resource.RegenResource(Time.deltaTime);
		if (resource.IsReady)
		{
			SendResourceChange();
		}
	}

	private void SendResourceChange()
	{
		Message_NetworkBehaviour_ID_Float msg = new Message_NetworkBehaviour_ID_Float(Messages.ResourceRegenerativeChange, Network.NetworkIDManager, ObjectIndex, resource.GetRegenCount());
		if (Raft_Network.IsHost)
		{
			Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			Network.SendP2P(Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override void Serialize_CreateFromIDManager(List<Message_NetworkBehaviour> msgs)
	{
		base.Serialize_CreateFromIDManager(msgs);
		if (!ConnectedToSpawner)
		{
			msgs.Add(new Message_Domestic_Resource_Create(Messages.CreateDomesticResource, Network.NetworkIDManager, ObjectIndex, this));
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.ResourceRegenerativeChange:
				// Set without the ready events, so the change is not sent back; the host passes it on.
				resource.SetRegenCount((msg as Message_NetworkBehaviour_ID_Float).floatValue, false);
				return true;

			case Messages.CreateDomesticResource:
				resource.SetRegenCount((msg as Message_Domestic_Resource_Create).isResourceReady ? resource.resource.originRegenTime : 0f, false);
				return false;
		}
		return base.Deserialize(msg, remoteID);
	}
}
