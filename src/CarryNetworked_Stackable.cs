/*
 * Lets carried objects of one carry type stack on top of each other. A separate stackable collider
 * is turned on only while the local player holds a matching object, so that existing stacks become
 * aim targets. Picking up any piece of a stack passes the pickup to the topmost piece, found by
 * repeatedly querying each piece's occupyingGizmoBox. Dropping while aiming at a matching stack
 * sends a stack message, carrying the target's object index, instead of a position drop. The ghost
 * preview and the final placement both use localStackOffset in the top piece's space and copy its
 * rotation.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

// Token: 0x020004F3 RID: 1267
public class CarryNetworked_Stackable : CarryNetworked
{
	// Token: 0x060034F7 RID: 13559 RVA: 0x001969CA File Offset: 0x00194BCA
	protected override void Start()
	{
		base.Start();
		// The event subscriptions depend on stackableCollider existing; OnDestroy checks the same
		// condition so removal matches what was added.
		if (this.stackableCollider != null)
		{
			this.stackableCollider.enabled = false;
			if (this.network != null)
			{
				Network_Player localPlayer = this.network.GetLocalPlayer();
				if (localPlayer != null)
				{
					localPlayer.CarryingComponent.OnStartCarry += this.OnLocalPlayerStartCarryObject;
					localPlayer.CarryingComponent.OnStopCarry += this.OnLocalPlayerStopCarryObject;
				}
			}
		}
	}

	// Token: 0x060034F8 RID: 13560 RVA: 0x00196A08 File Offset: 0x00194C08
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.stackableCollider != null && this.network != null)
		{
			Network_Player localPlayer = this.network.GetLocalPlayer();
			if (localPlayer != null)
			{
				localPlayer.CarryingComponent.OnStartCarry -= this.OnLocalPlayerStartCarryObject;
				localPlayer.CarryingComponent.OnStopCarry -= this.OnLocalPlayerStopCarryObject;
			}
		}
	}

	// Token: 0x060034F9 RID: 13561 RVA: 0x00196A72 File Offset: 0x00194C72
	private void OnLocalPlayerStartCarryObject(Carry carryObject)
	{
		// Only objects of the same carry type become targets, and the piece actually being carried
		// keeps its collider off.
		if (carryObject != null && carryObject.carryObjectType == this.carryScript.carryObjectType && !this.carryScript.IsBeingCarried)
		{
			this.stackableCollider.enabled = true;
		}
	}

	// Token: 0x060034FA RID: 13562 RVA: 0x00196AAC File Offset: 0x00194CAC
	private void OnLocalPlayerStopCarryObject(Carry carryObject)
	{
		// Unlike the start handler, this does not check IsBeingCarried, so every matching
		// stackable turns its collider off when the drop happens.
		if (carryObject != null && carryObject.carryObjectType == this.carryScript.carryObjectType)
		{
			this.stackableCollider.enabled = false;
		}
	}

	// Token: 0x060034FB RID: 13563 RVA: 0x00196AB4 File Offset: 0x00194CB4
	public override bool StartCarry(Network_Player player)
	{
		// For a stack of A under B under C, picking up A resolves to C and calls C.StartCarry, so
		// only the top piece leaves the stack. If C is already being carried, A itself is picked
		// up.
		CarryNetworked_Stackable stackedObjectAboveStackableRecursive = this.GetStackedObjectAboveStackableRecursive(this);
		if (stackedObjectAboveStackableRecursive != null && stackedObjectAboveStackableRecursive != this && !stackedObjectAboveStackableRecursive.carryScript.IsBeingCarried)
		{
			return stackedObjectAboveStackableRecursive.StartCarry(player);
		}
		if (this.stackableCollider != null)
		{
			this.stackableCollider.enabled = false;
		}
		return base.StartCarry(player);
	}

	// Token: 0x060034FC RID: 13564 RVA: 0x00196B0C File Offset: 0x00194D0C
	protected override void OnStopCarry(Network_Player player, bool force)
	{
		// Unless the drop is forced, a placement refusal ends the drop without any network
		// message.
		if (!force && !this.AllowPlacement())
		{
			return;
		}
		CarryNetworked otherCarry = null;
		// Only the local player resolves a stack target from the cursor; for other players
		// otherCarry stays null and a position drop is used.
		if (player.IsLocalPlayer)
		{
			CarryNetworked_Stackable stackableAtCursor = this.GetStackableAtCursor();
			if (stackableAtCursor != null && stackableAtCursor.carryScript.carryObjectType == this.carryScript.carryObjectType)
			{
				// Aiming at any piece of a matching stack targets its top. A cursor on the bottom
				// of a three-high stack gives the third piece.
				CarryNetworked_Stackable stackedObjectAboveStackableRecursive = this.GetStackedObjectAboveStackableRecursive(stackableAtCursor);
				if (stackedObjectAboveStackableRecursive != null)
				{
					otherCarry = stackedObjectAboveStackableRecursive;
				}
				else
				{
					otherCarry = stackableAtCursor;
				}
			}
			// Without a stack target, a local player who is not grounded cannot drop the object.
			if (otherCarry == null && !player.PersonController.IsConsideredGrounded)
			{
				return;
			}
		}
		if (otherCarry != null)
		{
			Message_StopCarryStack message_StopCarryStack = new Message_StopCarryStack(Messages.StopCarryStack, this.network.NetworkIDManager, this.ObjectIndex, player.steamID, otherCarry);
			// The host applies the stack at once and relays the message to the others; a client
			// only sends it to the host.
			if (Raft_Network.IsHost)
			{
				this.StopCarryStack(player, otherCarry);
				this.network.RPC(message_StopCarryStack, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
			this.network.SendP2P(this.network.HostID, message_StopCarryStack, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		else
		{
			// With no stack target, the object falls back to a normal drop at a computed position.
			Vector3 dropPosition = this.GetDropPosition(player, force);
			Message_StopCarryPosition message_StopCarryPosition = new Message_StopCarryPosition(Messages.StopCarryItem, this.network.NetworkIDManager, this.ObjectIndex, player.steamID, dropPosition);
			if (Raft_Network.IsHost)
			{
				this.StopCarry(player, dropPosition);
				this.network.RPC(message_StopCarryPosition, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
			this.network.SendP2P(this.network.HostID, message_StopCarryPosition, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
	}

	// Token: 0x060034FD RID: 13565 RVA: 0x00196C58 File Offset: 0x00194E58
	protected override Vector3 GetNewGhostPosition(bool force)
	{
		// This is cleared on every call so that SetGhostRotation, which reads it afterwards,
		// follows the current aim.
		this.aimedAtStackable = null;
		CarryNetworked_Stackable stackableAtCursor = this.GetStackableAtCursor();
		if (stackableAtCursor != null && stackableAtCursor.carryScript.carryObjectType == this.carryScript.carryObjectType)
		{
			CarryNetworked_Stackable stackedObjectAboveStackableRecursive = this.GetStackedObjectAboveStackableRecursive(stackableAtCursor);
			if (stackedObjectAboveStackableRecursive != null)
			{
				this.aimedAtStackable = stackedObjectAboveStackableRecursive;
			}
			else
			{
				this.aimedAtStackable = stackableAtCursor;
			}
		}
		if (this.aimedAtStackable == null)
		{
			return base.GetNewGhostPosition(force);
		}
		// The offset is taken in the top piece's local space. An offset of (0, 0.5, 0) on an
		// unscaled, upright piece puts the ghost half a unit above its pivot.
		return this.aimedAtStackable.transform.TransformPoint(this.localStackOffset);
	}

	// Token: 0x060034FE RID: 13566 RVA: 0x00196CD3 File Offset: 0x00194ED3
	protected override void SetGhostRotation()
	{
		if (this.aimedAtStackable == null)
		{
			base.SetGhostRotation();
			return;
		}
		// Copies the top piece's world rotation, the same rotation that StopCarryStack gives the
		// placed object.
		this.currentGhost.transform.eulerAngles = this.aimedAtStackable.transform.eulerAngles;
	}

	// Token: 0x060034FF RID: 13567 RVA: 0x00196D0C File Offset: 0x00194F0C
	private bool StopCarryStack(Network_Player player, CarryNetworked other)
	{
		// Returns false when nothing is being carried or the target was not found. Deserialize
		// passes this result back to the network layer.
		if (this.carryScript == null || this.carryScript.carryingPlayer == null || other == null)
		{
			return false;
		}
		if (this.carryScript.body != null)
		{
			this.carryScript.body.isKinematic = true;
		}
		if (player.IsLocalPlayer)
		{
			// The ghost and shadow changes apply only on the carrier's own machine.
			this.SetGhostActiveStatus(false);
			base.SetShadowMode(true);
		}
		this.carryScript.StopCarrying(player);
		this.ListenToCharacterPerspectiveChange(player, false);
		if (this.objectToParent != null)
		{
			// Restores the original parent first, then sets position and rotation the same way the
			// ghost preview computed them.
			this.objectToParent.SetParentSafe(this.startingParent);
			this.objectToParent.position = other.transform.TransformPoint(this.localStackOffset);
			this.objectToParent.eulerAngles = other.transform.eulerAngles;
			if (this.changeScale)
			{
				this.objectToParent.localScale = Vector3.one;
			}
		}
		return true;
	}

	// Token: 0x06003500 RID: 13568 RVA: 0x00196DF4 File Offset: 0x00194FF4
	private CarryNetworked_Stackable GetStackedObjectAboveStackableRecursive(CarryNetworked_Stackable stackable)
	{
		CarryNetworked_Stackable stackedObjectAboveStackable = this.GetStackedObjectAboveStackable(stackable);
		CarryNetworked_Stackable carryNetworked_Stackable = stackedObjectAboveStackable;
		// The walk upward stops after 100 steps even if the overlaps keep returning pieces. The
		// result is the last non-null piece found, or null when nothing sits directly on the given
		// piece.
		int num = 100;
		while (carryNetworked_Stackable != null)
		{
			carryNetworked_Stackable = this.GetStackedObjectAboveStackable(carryNetworked_Stackable);
			if (carryNetworked_Stackable != null)
			{
				stackedObjectAboveStackable = carryNetworked_Stackable;
			}
			num--;
			if (num <= 0)
			{
				break;
			}
		}
		return stackedObjectAboveStackable;
	}

	// Token: 0x06003501 RID: 13569 RVA: 0x00196E34 File Offset: 0x00195034
	private CarryNetworked_Stackable GetStackedObjectAboveStackable(CarryNetworked_Stackable stackable)
	{
		// Takes the first stackable overlapping this piece's occupying box; which one is first
		// follows GetOverlaps' ordering.
		List<CarryNetworked_Stackable> overlaps = stackable.occupyingGizmoBox.GetOverlaps<CarryNetworked_Stackable>(-1, QueryTriggerInteraction.Ignore);
		if (overlaps != null && overlaps.Count > 0)
		{
			return overlaps[0];
		}
		return null;
	}

	// Token: 0x06003502 RID: 13570 RVA: 0x00196E60 File Offset: 0x00195060
	private CarryNetworked_Stackable GetStackableAtCursor()
	{
		RaycastHit raycastHit;
		if (Helper.HitAtCursor(out raycastHit, Player.UseDistance * 2f, LayerMasks.MASK_RaycastInteractable, QueryTriggerInteraction.UseGlobal))
		{
			CarryNetworked_Stackable componentInParent = raycastHit.collider.GetComponentInParent<CarryNetworked_Stackable>();
			// A hit on the carrier's own colliders is ignored. The result is also null when the
			// hit has no stackable parent.
			if (componentInParent != this)
			{
				return componentInParent;
			}
		}
		return null;
	}

	// Token: 0x06003503 RID: 13571 RVA: 0x00196EA0 File Offset: 0x001950A0
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type != Messages.StopCarryStack)
		{
			return base.Deserialize(msg, remoteID);
		}
		Message_StopCarryStack message_StopCarryStack = msg as Message_StopCarryStack;
		// The target object is looked up by the index in the message, and the carrying player by
		// its SteamID.
		CarryNetworked networkIDFromObjectIndex = NetworkIDManager.GetNetworkIDFromObjectIndex<CarryNetworked>(message_StopCarryStack.otherCarryObjectIndex);
		return this.StopCarryStack(this.network.GetPlayerFromID(message_StopCarryStack.SteamID), networkIDFromObjectIndex);
	}

	// Token: 0x04002E0D RID: 11789
	[SerializeField]
	private Vector3 localStackOffset;

	// Token: 0x04002E0E RID: 11790
	[SerializeField]
	private GizmoBox occupyingGizmoBox;

	// Token: 0x04002E0F RID: 11791
	[SerializeField]
	private Collider stackableCollider;

	// Token: 0x04002E10 RID: 11792
	private CarryNetworked_Stackable aimedAtStackable;
}
