/*
 * The hook on its line (Hook_Plastic). The Throwable beside it throws the head with the left mouse
 * button. While the head lies in the water and the button is held, the line pulls it back along the
 * water towards the player; back at the hand, the floating items the head's ItemCollector caught come
 * into the inventory (the collector hands them on through the host, as an item net does) and the hook
 * is in the hand again. With the hook in hand, the button on an item tagged "PickupHook" at the cursor
 * collects that item as a pickup instead of throwing, and counts it. Seagull looks for a Hook on the
 * throwables near it to know a hook is coming.
 * The local player tells the others of the throw and of the head's place (host: RPC; client: to the
 * host, which sends it on); their copies of the player move the hook the same way.
 */
using Steamworks;
using UnityEngine;

public class Hook : MonoBehaviour
{
	[SerializeField]
	private Throwable throwable;

	[SerializeField]
	private ItemCollector itemCollector;

	[SerializeField]
	private float pullSpeed = 4f;

	/// <summary>
	/// How near the hand the pulled head is taken back into it.
	/// </summary>
	[SerializeField]
	private float pickupDistance = 1.5f;

	private const float UpdateInterval = 0.1f;

	private Network_Player playerNetwork;

	private float updateTimer;

	private void Awake()
	{
		throwable.Action_OnThrow += OnThrow;
	}

	private void Start()
	{
		playerNetwork = GetComponentInParent<Network_Player>();
	}

	private void Update()
	{
		if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
		{
			return;
		}
		bool free = CanvasHelper.ActiveMenu == MenuType.None && !PlayerItemManager.IsBusy;
		if (throwable.InHand)
		{
			// Aimed at a hookable item, the button takes it and the hook stays in the hand.
			PickupItem hookable = free ? playerNetwork.GetMineableItemAtCursor() : null;
			throwable.IsLocked = hookable != null;
			if (hookable != null && MyInput.GetButtonDown("LMB"))
			{
				playerNetwork.PickupScript.PickupItem(hookable);
				AchievementHandler.AddPlayerHookCount();
			}
			return;
		}
		if (free && throwable.InWater && MyInput.GetButton("LMB"))
		{
			Transform head = throwable.throwableObject;
			Vector3 hand = new Vector3(transform.position.x, head.position.y, transform.position.z);
			head.position = Vector3.MoveTowards(head.position, hand, pullSpeed * Time.deltaTime);
			if (Vector3.Distance(head.position, hand) <= pickupDistance)
			{
				BringBack();
				return;
			}
		}
		updateTimer -= Time.deltaTime;
		if (updateTimer <= 0f)
		{
			updateTimer = UpdateInterval;
			Send(new Message_ThrowableUpdate(Messages.ThrowableUpdate, playerNetwork, throwable), EP2PSend.k_EP2PSendUnreliable);
		}
	}

	private void BringBack()
	{
		itemCollector.AddCollectedItemsToPlayer(playerNetwork);
		throwable.PickupThrowable(true);
		throwable.ResetCanThrow();
		Send(new Message_ThrowableUpdate(Messages.ThrowableUpdate, playerNetwork, throwable), EP2PSend.k_EP2PSendReliable);
	}

	private void OnThrow()
	{
		if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
		{
			return;
		}
		updateTimer = UpdateInterval;
		Send(new Message_Throw(Messages.Throw, playerNetwork, playerNetwork.CameraTransform.forward * throwable.throwForce), EP2PSend.k_EP2PSendReliable);
	}

	private void Send(Message message, EP2PSend sendType)
	{
		if (Raft_Network.IsHost)
		{
			playerNetwork.Network.RPC(message, Target.Other, sendType, NetworkChannel.Channel_Game);
		}
		else
		{
			playerNetwork.SendP2P(message, sendType, NetworkChannel.Channel_Game);
		}
	}

	/// <summary>
	/// Another player's throw or hook place, on this machine's copy of that player (the host sends
	/// on what it returns true for).
	/// </summary>
	public bool Deserialize(Message_NetworkBehaviour msg)
	{
		if (playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}
		if (playerNetwork.IsLocalPlayer)
		{
			return false;
		}
		switch (msg.Type)
		{
			case Messages.Throw:
				throwable.Throw((msg as Message_Throw).Force);
				return true;
			case Messages.ThrowableUpdate:
				Message_ThrowableUpdate update = msg as Message_ThrowableUpdate;
				if (update.inHand)
				{
					throwable.PickupThrowable(true);
				}
				else
				{
					throwable.throwableObject.position = update.GetPosition();
					if (!throwable.InWater)
					{
						throwable.LookForWaterHitRemoteClient();
					}
				}
				return true;
		}
		return false;
	}
}
