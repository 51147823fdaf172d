/*
 * Counts drying time on every peer for each placed wet brick, but only the host decides when
 * drying ends. When it does, it tells the other peers with Brick_Complete, and they switch over
 * through OnFinishedDrying. Once a brick is dry, looking at it shows a pickup prompt. On Interact,
 * the host picks the brick up and tells the others, while a client sends the request to the host.
 * A brick is registered in PlayerNetworkManager.allBricks when placement finishes and unregistered
 * when it is destroyed.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// A wet brick laid out to dry. After dryTimeSeconds the host dries it for everyone
/// (Brick_Complete); a dry brick is picked up with Interact (Brick_Pickup) and gives pickup.
/// PlayerNetworkManager keeps the list of bricks and handles both messages.
/// </summary>
public class Brick_Wet : Block, IRaycastable
{
	public float dryTimeSeconds = 60f;
	public Cost pickup;
	[SerializeField]
	private Renderer brickRenderer;
	[SerializeField]
	private Material dryMaterial;

	private bool dried;
	private bool completeSent;
	private bool showingText;

	public float Timer { get; set; }

	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		// The Contains check keeps the brick from being listed twice if placement finishes more
		// than once.
		if (!PlayerNetworkManager.allBricks.Contains(this))
		{
			PlayerNetworkManager.allBricks.Add(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		PlayerNetworkManager.allBricks.Remove(this);
	}

	private void Update()
	{
		if (!hasBeenPlaced || dried)
		{
			return;
		}
		Timer += Time.deltaTime;
		// Clients keep counting Timer but never dry on their own timer; they wait for the host's
		// message.
		if (Raft_Network.IsHost && !completeSent && Timer >= dryTimeSeconds)
		{
			completeSent = true;
			Network_Player localPlayer = ComponentManager<Network_Player>.Value;
			if (localPlayer != null)
			{
				localPlayer.Network.RPC(new Message_Brick(Messages.Brick_Complete, localPlayer.PlayerNetworkManager, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			// Target.Other leaves out the sender, so the host dries its own copy here.
			OnFinishedDrying();
		}
	}

	public void OnFinishedDrying()
	{
		dried = true;
		// Sets the timer to full, e.g. a client at 58 of 60 seconds reads 60 once the host's
		// message arrives.
		Timer = dryTimeSeconds;
		if (brickRenderer != null && dryMaterial != null)
		{
			brickRenderer.sharedMaterial = dryMaterial;
		}
	}

	void IRaycastable.OnIsRayed()
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		DisplayTextManager displayText = ComponentManager<DisplayTextManager>.Value;
		// Clears any prompt this brick put up before giving up.
		if (!dried || localPlayer == null || displayText == null || CanvasHelper.ActiveMenu != MenuType.None)
		{
			HideText();
			return;
		}
		LocalizationParameters.itemX = pickup.item.settings_Inventory.DisplayName;
		displayText.ShowText(Helper.GetTerm("Game/PickupItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		showingText = true;
		if (MyInput.GetButtonDown("Interact"))
		{
			HideText();
			PlayerNetworkManager manager = localPlayer.PlayerNetworkManager;
			Message_Brick message = new Message_Brick(Messages.Brick_Pickup, manager, this);
			// The host applies the pickup and tells the others itself; a client only asks the
			// host.
			if (Raft_Network.IsHost)
			{
				localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				manager.PickupWetBrick(this);
			}
			else
			{
				localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	void IRaycastable.OnRayEnter()
	{
	}

	void IRaycastable.OnRayExit()
	{
		HideText();
	}

	private void HideText()
	{
		// Only clears the shared display when this brick showed text, so leaving one brick does
		// not wipe another object's prompt.
		if (showingText && ComponentManager<DisplayTextManager>.Value != null)
		{
			ComponentManager<DisplayTextManager>.Value.HideDisplayTexts();
		}
		showingText = false;
	}

	public override RGD Serialize_Save()
	{
		// Saves a brick record only when the base block would save at all.
		return base.Serialize_Save() != null ? new RGD_Brick(RGDType.Block_Brick, this) : null;
	}
}
