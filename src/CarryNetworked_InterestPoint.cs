/*
 * Extends the networked carry so an object can also be dropped into a slot, an
 * ObjectOfInterestTracker of one of validDropTypes under the cursor. While the player aims at such
 * a slot, the ghost snaps to its position and rotation. Dropping there parents the object to the
 * ObjectManager transform for that type and records the type in currentInterestType; otherwise the
 * base drop applies. The host applies slot drops and broadcasts them, while a client sends them to
 * the host and Deserialize applies them.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class CarryNetworked_InterestPoint : CarryNetworked
{
	[SerializeField]
	private List<ObjectOfInterestType> validDropTypes = new List<ObjectOfInterestType>();

	[HideInInspector]
	public ObjectOfInterestType currentInterestType;

	[HideInInspector]
	public ObjectOfInterestTracker aimedAtInterestPoint;

	/// <summary>
	/// Clears the recorded slot as soon as a carry is requested.
	/// </summary>
	protected override void OnStartCarry(Network_Player player)
	{
		base.OnStartCarry(player);
		currentInterestType = ObjectOfInterestType.None;
	}

	protected override void OnStopCarry(Network_Player player, bool force)
	{
		ObjectOfInterestTracker objectOfInterestTracker = RaycastForInterestPoint();
		// Only an empty slot, one with no children, takes the object.
		if (objectOfInterestTracker != null && objectOfInterestTracker.transform.childCount == 0)
		{
			if (eventRef_stopCarry != string.Empty)
			{
				// The sound plays here because StopCarryInterest plays none.
				PlayOneShot(eventRef_stopCarry, objectOfInterestTracker.transform.position);
			}
			Message_StopCarryObjectInterest message = new Message_StopCarryObjectInterest(Messages.StopCarryItemInterest, network.NetworkIDManager, ObjectIndex, player.steamID, objectOfInterestTracker.trackType);
			if (Raft_Network.IsHost)
			{
				// The host broadcasts only drops it could apply.
				if (!StopCarryInterest(player, objectOfInterestTracker.trackType))
				{
					return;
				}
				network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		else
		{
			if (!force && !AllowPlacement())
			{
				return;
			}
			Vector3 dropPosition = GetDropPosition(player, force);
			Message_StopCarryPosition message2 = new Message_StopCarryPosition(Messages.StopCarryItem, network.NetworkIDManager, ObjectIndex, player.steamID, dropPosition);
			if (Raft_Network.IsHost)
			{
				if (!StopCarry(player, dropPosition))
				{
					return;
				}
				network.RPC(message2, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				network.SendP2P(network.HostID, message2, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		// Done here because StopCarryInterest does not hide the ghost; a client hides it when
		// sending the request, and the early returns above skip it.
		if (player.IsLocalPlayer)
		{
			SetGhostActiveStatus(active: false);
			SetShadowMode(castShadows: true);
		}
	}

	/// <summary>
	/// Also stores the aimed slot so SetGhostRotation can match its rotation in the same frame.
	/// </summary>
	protected override Vector3 GetNewGhostPosition(bool force)
	{
		aimedAtInterestPoint = RaycastForInterestPoint();
		if (aimedAtInterestPoint != null)
		{
			return aimedAtInterestPoint.transform.position;
		}
		return base.GetNewGhostPosition(force);
	}

	protected override void SetGhostRotation()
	{
		if (aimedAtInterestPoint != null)
		{
			currentGhost.transform.eulerAngles = aimedAtInterestPoint.transform.eulerAngles;
		}
		else
		{
			base.SetGhostRotation();
		}
	}

	/// <summary>
	/// Puts the object straight into the slot for the given type with no carrier involved; does
	/// nothing if that slot's transform is not found.
	/// </summary>
	public void AttachToInterest(ObjectOfInterestType interestType)
	{
		if (carryScript == null)
		{
			return;
		}
		Transform objectOfInterest = ObjectManager.GetObjectOfInterest(interestType);
		if (objectOfInterest == null)
		{
			return;
		}
		currentInterestType = interestType;
		if (carryScript.body != null)
		{
			carryScript.body.isKinematic = true;
		}
		if (objectToParent != null)
		{
			objectToParent.SetParentSafe(objectOfInterest);
			objectToParent.localPosition = (objectToParent.localEulerAngles = Vector3.zero);
		}
	}

	/// <summary>
	/// Unlike StopCarry, keeps the body kinematic and zeroes local position and rotation under the
	/// slot, so the object sits fixed at the slot's origin.
	/// </summary>
	private bool StopCarryInterest(Network_Player player, ObjectOfInterestType interestType)
	{
		if (player == null || carryScript == null || carryScript.carryingPlayer == null)
		{
			return false;
		}
		Transform objectOfInterest = ObjectManager.GetObjectOfInterest(interestType);
		if (objectOfInterest == null)
		{
			return false;
		}
		currentInterestType = interestType;
		if (carryScript.body != null)
		{
			carryScript.body.isKinematic = true;
		}
		carryScript.StopCarrying(player);
		ListenToCharacterPerspectiveChange(player, value: false);
		if (objectToParent != null)
		{
			objectToParent.SetParentSafe(objectOfInterest);
			objectToParent.localPosition = (objectToParent.localEulerAngles = Vector3.zero);
		}
		return true;
	}

	/// <summary>
	/// Uses twice the use distance and the interactable mask. A maxYDiffToInteract of 0 means no
	/// height limit; otherwise, with a limit of 1.5, a player at y 3 and a hit at y 0.5 differ by
	/// 2.5 and the slot is rejected.
	/// </summary>
	private ObjectOfInterestTracker RaycastForInterestPoint()
	{
		if (Helper.HitAtCursor(out var hitInfo, Player.UseDistance * 2f, LayerMasks.MASK_RaycastInteractable, QueryTriggerInteraction.UseGlobal))
		{
			ObjectOfInterestTracker tracker = hitInfo.collider.GetComponent<ObjectOfInterestTracker>();
			if (tracker != null && validDropTypes.Contains(tracker.trackType))
			{
				if (tracker.maxYDiffToInteract != 0f && Mathf.Abs(network.GetLocalPlayer().transform.position.y - hitInfo.point.y) > tracker.maxYDiffToInteract)
				{
					return null;
				}
				return tracker;
			}
		}
		return null;
	}

	public override RGD_CarryNetwork GetSaveData()
	{
		return new RGD_CarryNetworkInterestPoint(this);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.StopCarryItemInterest:
		{
			Message_StopCarryObjectInterest message_StopCarryObjectInterest = msg as Message_StopCarryObjectInterest;
			// Same sender rule as the base IsSentBy: on the host, the named player must be the
			// peer that sent the message.
			if (message_StopCarryObjectInterest == null || (Raft_Network.IsHost && message_StopCarryObjectInterest.SteamID != remoteID))
			{
				return false;
			}
			return StopCarryInterest(network.GetPlayerFromID(message_StopCarryObjectInterest.SteamID), message_StopCarryObjectInterest.interestType);
		}
		default:
			return base.Deserialize(msg, remoteID);
		}
	}
}
