/*
 * Lets the local player hold Interact on an object to take its yield a batch at a time, kept in
 * step over the network. Pickup's raycast calls OnIsRayed every frame while the object is aimed
 * at; pressing starts a channel, and releasing or looking away cancels it. Each time pickupTime
 * seconds pass, one tick is taken: the host applies it and broadcasts it, while a client sends it
 * to the host. Only the collecting player's machine adds items to an inventory; other peers just
 * lower the yield count. The last item can instead pick up the whole object through Pickup.
 */
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
[RequireComponent(typeof(YieldHandler))]
public class PickupChanneling : MonoBehaviour, IRaycastable
{
	[Range(1f, 5f)]
	[SerializeField]
	private int itemsTakenPerTick = 1;

	/// <summary>
	/// Seconds of holding per tick.
	/// </summary>
	public float pickupTime = 1f;

	[SerializeField]
	private MonoBehaviour_ID_Network networkBehaviourID;

	/// <summary>
	/// Passed as forcePickup when the last yield goes through the pickup script, so canBePickedUp
	/// is bypassed.
	/// </summary>
	[SerializeField]
	private bool forcePickupLastYield = true;

	public bool triggerHandAnimation = true;

	public PlayerAnimation playerAnimation = PlayerAnimation.None;

	public bool functionWithoutYield;

	public PickupItem pickupItem;

	[SerializeField]
	private Collider pickupCollider;

	[SerializeField]
	[Tooltip("Child arrows are searched under this, leave null for no arrow check")]
	private Transform arrowParent;

	/// <summary>
	/// When true, the last item is taken by picking up pickupItem through the player's Pickup
	/// instead of collecting from the yield handler.
	/// </summary>
	[SerializeField]
	private bool collectLastYieldFromPickupScript;

	protected Network_Player player;

	private CanvasHelper canvasHelper;

	/// <summary>
	/// Yield count when the channel began; it scales the ring so one fill spans the whole stack
	/// rather than one tick.
	/// </summary>
	private int channelStartItemCount;

	private float currentChannelProgress;

	private float lastPickupTime;

	private bool isPickingUp;

	public YieldHandler YieldHandler
	{
		get
		{
			return pickupItem.yieldHandler;
		}
	}

	public int ItemsRemaining
	{
		get
		{
			if (YieldHandler != null)
			{
				return YieldHandler.Yield.Count;
			}
			return 0;
		}
	}

	public bool HasYield
	{
		get
		{
			// functionWithoutYield keeps the object channelable even with nothing left.
			return ItemsRemaining > 0 || functionWithoutYield;
		}
	}

	private void Awake()
	{
		if (pickupCollider == null)
		{
			pickupCollider = GetComponent<Collider>();
		}
		if (networkBehaviourID == null)
		{
			networkBehaviourID = GetComponentInParent<MonoBehaviour_ID_Network>();
		}
	}

	private void Start()
	{
		canvasHelper = ComponentManager<CanvasHelper>.Value;
		// The local player from ComponentManager; network callbacks receive the collecting player
		// as a parameter instead.
		player = ComponentManager<Network_Player>.Value;
	}

	public void OnRayEnter()
	{
	}

	public void OnIsRayed()
	{
		if (MyInput.GetButtonDown("Interact"))
		{
			InitiateChannel();
		}
		else if (MyInput.GetButtonUp("Interact"))
		{
			CancelChannel();
		}
		// Progress runs only while yield remains; running out mid-hold cancels the channel.
		if (isPickingUp)
		{
			if (HasYield)
			{
				ProgressChannel(Time.deltaTime);
			}
			else
			{
				CancelChannel();
			}
		}
	}

	public void OnRayExit()
	{
		CancelChannel();
	}

	public void RemoveYield(Network_Player player)
	{
		// On the collecting player's machine, each item of the tick goes to their inventory; the
		// final item either comes from the yield handler or triggers RemoveLastObject, and the
		// ring is reset.
		if (player.IsLocalPlayer)
		{
			for (int i = 0; i < itemsTakenPerTick; i++)
			{
				if (ItemsRemaining > 1)
				{
					YieldHandler.CollectYield(player);
				}
				else
				{
					if (!collectLastYieldFromPickupScript)
					{
						YieldHandler.CollectYield(player);
					}
					else
					{
						RemoveLastObject(player, forcePickupLastYield);
					}
					UpdateUIChannelRing(0f);
					break;
				}
			}
			return;
		}
		// On other peers the same number of items is only removed from the yield, so counts stay
		// in step without granting anything.
		for (int j = 0; j < itemsTakenPerTick; j++)
		{
			YieldHandler.RemoveYield();
		}
	}

	public void RemoveLastObject(Network_Player player, bool forcePickup)
	{
		if (pickupItem == null)
		{
			Debug.Log("Add pickup item ref on", base.gameObject);
		}
		// Goes through Pickup.PickupItemByType so the object is removed the same way as a direct
		// pickup, then collects any arrows under arrowParent.
		player.PickupScript.PickupItemByType(pickupItem, forcePickup);
		PickupChildArrows(player);
	}

	public bool HandleNetworkMessageDeserialze(Message_PickupChannel msg)
	{
		// The host applies the tick only if yield is left and returns whether it did; a client
		// always applies what the host sent and returns false.
		if (Raft_Network.IsHost)
		{
			if (HasYield)
			{
				TakeItemFromYield(player.Network.GetPlayerFromID(msg.SteamID));
				return true;
			}
			return false;
		}
		TakeItemFromYield(player.Network.GetPlayerFromID(msg.SteamID));
		return false;
	}

	public void RestoreYield(int toYieldAmount)
	{
		YieldHandler.RestoreYield(toYieldAmount);
	}

	public void SetPickupColliderState(bool state)
	{
		if (pickupCollider != null)
		{
			pickupCollider.enabled = state;
		}
	}

	protected virtual void InitiateChannel()
	{
		channelStartItemCount = ItemsRemaining;
		// Treated as 1 so the fill calculation has a non-zero stack size when channeling without
		// yield.
		if (channelStartItemCount == 0 && functionWithoutYield)
		{
			channelStartItemCount = 1;
		}
		currentChannelProgress = 0f;
		lastPickupTime = 0f;
		isPickingUp = true;
		// A custom animation hides the held item; CancelChannel reselects the hotbar slot to bring
		// it back.
		if (player != null && playerAnimation != PlayerAnimation.None)
		{
			player.PlayerItemManager.HideItemInHand();
			player.Animator.SetAnimation(playerAnimation, false);
		}
	}

	protected virtual void ProgressChannel(float time)
	{
		currentChannelProgress += time;
		// The ring fills over pickupTime × startCount / perTick seconds; for example, pickupTime 1
		// with six items at two per tick gives 3 s, so after 1.5 s the ring is at 0.5.
		int num = Mathf.Clamp(itemsTakenPerTick, 0, channelStartItemCount);
		float num2 = currentChannelProgress / (pickupTime * ((float)channelStartItemCount / (float)num));
		HandleChannelProgress();
		if (num2 != 0f)
		{
			UpdateUIChannelRing(num2);
		}
	}

	protected virtual void CancelChannel()
	{
		isPickingUp = false;
		currentChannelProgress = 0f;
		lastPickupTime = 0f;
		UpdateUIChannelRing(currentChannelProgress);
		if (canvasHelper != null)
		{
			canvasHelper.ResetLoadAndAimCircleAnimationPulse();
		}
		if (player != null && playerAnimation != PlayerAnimation.None)
		{
			player.Inventory.hotbar.ReselectCurrentSlot();
		}
	}

	private void HandleChannelProgress()
	{
		// At most one tick per frame; lastPickupTime jumps to the current progress, so any time
		// held beyond pickupTime is not carried over.
		if (currentChannelProgress - lastPickupTime >= pickupTime)
		{
			lastPickupTime = currentChannelProgress;
			TakeItemNetworked();
		}
	}

	private void TakeItemNetworked()
	{
		Message_PickupChannel msg = new Message_PickupChannel(Messages.PickupChannel, player.Network.NetworkIDManager, player.steamID, networkBehaviourID.ObjectIndex);
		// The host applies the tick at once and relays it to the other peers; a client only sends
		// the request to the host and changes nothing locally here.
		if (Raft_Network.IsHost)
		{
			TakeItemFromYield(player);
			player.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			player.SendP2P(msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private void TakeItemFromYield(Network_Player player)
	{
		RemoveYield(player);
		if (player.IsLocalPlayer)
		{
			if (canvasHelper != null)
			{
				canvasHelper.SetLoadCircleAnimationPulse();
				canvasHelper.SetAimCircleAnimationPulse();
			}
		}
		else
		{
			// When another player takes a tick, this object's progress and last-tick time both
			// move by pickupTime. The gap checked by HandleChannelProgress stays the same, but the
			// ring advances by one tick's share, for example 0.25 with four items at one per tick.
			currentChannelProgress += pickupTime;
			lastPickupTime += pickupTime;
		}
		if (triggerHandAnimation)
		{
			player.Animator.SetAnimation(PlayerAnimation.Trigger_GrabItem, false);
		}
	}

	private void AddItemToInventory()
	{
		if ((bool)player && (bool)player.Inventory && YieldHandler != null)
		{
			YieldHandler.CollectYield(player);
		}
	}

	private void UpdateUIChannelRing(float normalizedFill)
	{
		if (canvasHelper != null)
		{
			canvasHelper.SetLoadCircle(normalizedFill);
		}
	}

	private void PickupChildArrows(Network_Player player)
	{
		// Only the local player collects arrows, and each is force-picked-up.
		if (!(arrowParent == null) && !(player == null) && player.IsLocalPlayer)
		{
			Arrow[] componentsInChildren = arrowParent.GetComponentsInChildren<Arrow>();
			if (componentsInChildren == null)
			{
				return;
			}
			Arrow[] array = componentsInChildren;
			foreach (Arrow arrow in array)
			{
				if (arrow != null)
				{
					player.PickupScript.PickupItem(arrow.pickupItem.PickupItem, true);
				}
			}
		}
	}
}
