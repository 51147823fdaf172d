/*
 * Lets the local player launch a handheld firework and copies the launch to other players over the
 * network. Update shows the hand model and firework pose while no building block is held, and a
 * left click calls LaunchFireworkNetworked. That method picks a lifetime and builds a launch
 * message. The host spawns the firework itself and relays the message to the others, while a
 * client only sends it through its player. The message overload of LaunchFirework unpacks a
 * received message into the same spawn path.
 */
using System;
using UnityEngine;
using Steamworks;

// Token: 0x0200023F RID: 575
public class Firework_Hand : MonoBehaviour
{
	// Token: 0x06000E2E RID: 3630 RVA: 0x0005C55C File Offset: 0x0005A75C
	private void Update()
	{
		if (CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy)
		{
			return;
		}
		// The player is looked up lazily here and in both launch methods, so whichever runs first
		// fills it in.
		if (this.player == null)
		{
			this.player = base.GetComponentInParent<Network_Player>();
		}
		if (!this.player.IsLocalPlayer)
		{
			return;
		}
		// A held building block takes priority: the firework is only aimed and fired when no block
		// is selected or the selected block is inactive.
		if (this.player.BlockCreator.selectedBlock == null || !this.player.BlockCreator.selectedBlock.gameObject.activeInHierarchy)
		{
			this.fireworkHandModel.SetActiveSafe(true);
			this.player.Animator.SetAnimation(PlayerAnimation.Index_33_Firework, false);
			if (MyInput.GetButtonDown("LMB"))
			{
				// A colour index of -1 makes Firework.SetColor skip the lookup and use the
				// firework's default colour.
				this.LaunchFireworkNetworked(base.transform.position, this.player.Camera.transform.forward, true, -1);
				return;
			}
		}
		else
		{
			this.player.Animator.SetAnimation(PlayerAnimation.Index_1_Point, false);
			this.fireworkHandModel.SetActiveSafe(false);
		}
	}

	// Token: 0x06000E2F RID: 3631 RVA: 0x0005C668 File Offset: 0x0005A868
	public void LaunchFireworkNetworked(Vector3 startPosition, Vector3 startDirection, bool removeItemFromInventory, int colorValueIndex)
	{
		if (this.player == null)
		{
			this.player = base.GetComponentInParent<Network_Player>();
		}
		// With the cheat value set to 3, for example, the lifetime is drawn from 2.75 to 3.25
		// seconds instead of from the prefab interval.
		float num = this.fireworkPrefab.lifeTimeInterval.GetRandomValue();
		if (Cheat.FireworkLifeTime > 0f)
		{
			num = UnityEngine.Random.Range(Cheat.FireworkLifeTime - 0.25f, Cheat.FireworkLifeTime + 0.25f);
		}
		// Only the host issues an object index, and a client sends 0. The message stores values as
		// whole hundredths, so a lifetime of 1.237 s is sent as 123 and read back as 1.23.
		Message_Firework_Launch message_Firework_Launch = new Message_Firework_Launch(Messages.FireworkHand_Launch, this.player, startPosition, startDirection, num, removeItemFromInventory, colorValueIndex, Raft_Network.IsHost ? SaveAndLoad.GetUniqueObjectIndex() : 0U);
		if (Raft_Network.IsHost)
		{
			// Because the host reads its values back from the message, its firework uses the same
			// truncated values that other players receive.
			this.LaunchFirework(message_Firework_Launch.StartPosition, message_Firework_Launch.StartDirection, message_Firework_Launch.LifeTime, message_Firework_Launch.RemoveItemFromInventory, colorValueIndex, message_Firework_Launch.FireworkObjectIndex);
			this.player.Network.RPC(message_Firework_Launch, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return;
		}
		this.player.SendP2P(message_Firework_Launch, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	// Token: 0x06000E30 RID: 3632 RVA: 0x0005C730 File Offset: 0x0005A930
	public void LaunchFirework(Message_Firework_Launch msg)
	{
		this.LaunchFirework(msg.StartPosition, msg.StartDirection, msg.LifeTime, msg.RemoveItemFromInventory, msg.ColorValueIndex, msg.FireworkObjectIndex);
	}

	// Token: 0x06000E31 RID: 3633 RVA: 0x0005C75C File Offset: 0x0005A95C
	public void LaunchFirework(Vector3 startPosition, Vector3 startDirection, float lifeTime, bool removeItemFromInventory, int colorValueIndex, uint objectIndex)
	{
		// Instantiating runs Firework.Awake at once, so the launch force is applied before the
		// index, colour and lifetime below are set.
		Firework firework = UnityEngine.Object.Instantiate<Firework>(this.fireworkPrefab, startPosition, Quaternion.LookRotation(startDirection));
		firework.ObjectIndex = objectIndex;
		firework.SetColor(colorValueIndex);
		firework.lifeTime = lifeTime;
		// This registration is matched by NetworkIDManager.RemoveNetworkID in Firework.Explode.
		NetworkIDManager.AddNetworkID(firework, typeof(Firework));
		if (this.player == null)
		{
			this.player = base.GetComponentInParent<Network_Player>();
		}
		// On other players' machines this player is not local, so only the launching player's
		// inventory loses one item.
		if (removeItemFromInventory && this.player != null && this.player.IsLocalPlayer && this.player.Inventory != null)
		{
			this.player.Inventory.RemoveItem(this.itemToRemove.UniqueName, 1);
		}
	}

	// Token: 0x04000D9A RID: 3482
	public Firework fireworkPrefab;

	// Token: 0x04000D9B RID: 3483
	public Item_Base itemToRemove;

	// Token: 0x04000D9C RID: 3484
	[SerializeField]
	private GameObject fireworkHandModel;

	// Token: 0x04000D9D RID: 3485
	private Network_Player player;
}
