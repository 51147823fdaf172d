using FMODUnity;
using Steamworks;
using UnityEngine;

/// <summary>
/// A buried treasure: a chest (pickupNetworked) under a dirt mound, dug up with excevationCount shovel digs.
/// Digging and moving the chest to the dug spot go through the host (TreasurePoint_Excevate, TreasurePoint_Move),
/// who applies them and relays them to everyone; a detector reveals it (TreasurePoint_Reveal). Created by the
/// TreasurePointManager, which passes the object indices; saved and sent to joining clients through GetSave.
/// </summary>
public class TreasurePoint : MonoBehaviour_ID_Network
{
	public int uniqueTreasureIndex;
	public int excevationCount = 3;
	public PickupItem_Networked pickupNetworked;
	[SerializeField]
	private TreasurePointDirt dirt;
	[SerializeField]
	[EventRef]
	private string eventRef_dugUp = string.Empty;

	[HideInInspector]
	public int currentExcevationProgress;
	[HideInInspector]
	public bool isRevealedViaDetector;

	private Raft_Network network;

	public bool IsBuried => this.currentExcevationProgress < this.excevationCount;

	public virtual void Initialize(uint objectIndex, uint objectIndexPickup, Transform parent)
	{
		this.network = ComponentManager<Raft_Network>.Value;
		base.ObjectIndex = objectIndex;
		NetworkIDManager.AddNetworkID(this, typeof(TreasurePoint));
		if (this.pickupNetworked != null)
		{
			this.pickupNetworked.ObjectIndex = objectIndexPickup;
			NetworkIDManager.AddNetworkID(this.pickupNetworked);
		}
		this.SetIsDugUp(false);
	}

	// The object index of what the treasure lies in; -1 for none (it is then placed under the manager).
	public virtual int GetParentObjectIndex()
	{
		return -1;
	}

	public virtual RGD_TreasurePoint_Networked GetSave()
	{
		return new RGD_TreasurePoint_Networked(this);
	}

	public override RGD Serialize_Save()
	{
		return new RGD_TreasurePoint(RGDType.TreasurePoint, RGDSortingOrder.TreasurePoints, this);
	}

	public void SetIsDugUp(bool dugUp)
	{
		this.currentExcevationProgress = dugUp ? this.excevationCount : 0;
		this.UpdateDugUpState();
	}

	public void ProgressExcevation(int amount, bool playEffects)
	{
		bool wasBuried = this.IsBuried;
		this.currentExcevationProgress = Mathf.Clamp(this.currentExcevationProgress + amount, 0, this.excevationCount);
		this.UpdateDugUpState();
		if (playEffects && wasBuried && !this.IsBuried)
		{
			RuntimeManager.PlayOneShotSafe(this.eventRef_dugUp, base.transform.position);
		}
	}

	public void SendNetworkProgressExcevation()
	{
		Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.TreasurePoint_Excevate, this.Network.NetworkIDManager, base.ObjectIndex);
		if (Raft_Network.IsHost)
		{
			this.ProgressExcevation(1, true);
			this.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			this.Network.SendP2P(this.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void SendNetworkReveal()
	{
		Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.TreasurePoint_Reveal, this.Network.NetworkIDManager, base.ObjectIndex);
		if (Raft_Network.IsHost)
		{
			this.isRevealedViaDetector = true;
			this.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			this.Network.SendP2P(this.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	// Moves the treasure to where it is being dug. Only the point is sent (the message carries one vector),
	// so the treasure keeps its rotation and the normal is not used.
	public void SendNetworkMoveChest(Vector3 point, Vector3 normal)
	{
		Message_NetworkBehaviour_ID_Vector3 message = new Message_NetworkBehaviour_ID_Vector3(Messages.TreasurePoint_Move, this.Network.NetworkIDManager, base.ObjectIndex, point);
		if (Raft_Network.IsHost)
		{
			this.MoveChest(point);
			this.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			this.Network.SendP2P(this.Network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void RemoveSelf()
	{
		if (this.pickupNetworked != null)
		{
			NetworkIDManager.RemoveNetworkID(this.pickupNetworked);
		}
		NetworkIDManager.RemoveNetworkID(this, typeof(TreasurePoint));
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.TreasurePoint_Excevate:
				this.ProgressExcevation(1, true);
				return true;
			case Messages.TreasurePoint_Move:
				Message_NetworkBehaviour_ID_Vector3 moveMessage = msg as Message_NetworkBehaviour_ID_Vector3;
				if (moveMessage != null)
				{
					this.MoveChest(moveMessage.Vector.Value);
					return true;
				}
				return false;
			case Messages.TreasurePoint_Reveal:
				this.isRevealedViaDetector = true;
				return true;
		}
		return base.Deserialize(msg, remoteID);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		NetworkIDManager.RemoveNetworkID(this, typeof(TreasurePoint));
	}

	private Raft_Network Network
	{
		get
		{
			if (this.network == null)
			{
				this.network = ComponentManager<Raft_Network>.Value;
			}
			return this.network;
		}
	}

	private void MoveChest(Vector3 point)
	{
		base.transform.position = point;
	}

	// Buried: the dirt shows and the chest cannot be picked up. Dug up: the dirt goes and the chest is free.
	private void UpdateDugUpState()
	{
		bool buried = this.IsBuried;
		if (this.pickupNetworked != null)
		{
			this.pickupNetworked.gameObject.SetActive(!buried);
		}
		if (this.dirt != null && !buried)
		{
			this.dirt.MarkAsRemoved();
			this.dirt.gameObject.SetActive(false);
		}
	}
}
