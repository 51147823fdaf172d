using System;
using Steamworks;
using UnityEngine;

/// <summary>
/// A liquid tank of a machine (fuel, water, honey, compost, ...). The host owns its amount and
/// sends changes through the owning network behaviour (Message_Tank). A player holding an item
/// with a fuel value for the tank's filtration type pours it in with Interact.
/// </summary>
public class Tank : MonoBehaviour, IRaycastable
{
	public enum HarvestSetting
	{
		FULL,
		PARTIAL,
		NONE
	}

	public int tankID;
	public float maxCapacity = 10f;
	public FuelValue_FiltrationType tankFiltrationType;
	public HarvestSetting harvestSetting = HarvestSetting.NONE;
	public float minimumHarvestAmount = 1f;
	[SerializeField]
	private MonoBehaviour_ID_Network networkBehaviourID;

	public Action OnTankAmountChange;

	[HideInInspector]
	public float previousTankAmount;
	private float currentTankAmount;
	private bool showingText;

	public float CurrentTankAmount => currentTankAmount;
	public float NormalizedTankAmount => maxCapacity > 0f ? currentTankAmount / maxCapacity : 0f;
	public bool IsFull => currentTankAmount >= maxCapacity;

	protected virtual void Awake()
	{
		if (networkBehaviourID == null)
		{
			networkBehaviourID = GetComponentInParent<MonoBehaviour_ID_Network>();
		}
	}

	public bool IsConsideredHarvestable()
	{
		switch (harvestSetting)
		{
			case HarvestSetting.FULL:
				return IsFull;
			case HarvestSetting.PARTIAL:
				return currentTankAmount >= minimumHarvestAmount;
			default:
				return currentTankAmount > 0f;
		}
	}

	public void SetTankAmount(float amount)
	{
		previousTankAmount = currentTankAmount;
		currentTankAmount = Mathf.Clamp(amount, 0f, maxCapacity);
		OnTankAmountChange?.Invoke();
	}

	public virtual void ModifyTank(Network_Player player, float amount)
	{
		SetTankAmount(currentTankAmount + amount);
	}

	/// <summary> Host: changes the tank and tells the clients. Client: asks the host, who relays it to everyone. </summary>
	public void ModifyTankRPC(float amount, Network_Player player = null)
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		Message_Tank message = CreateMessage(Messages.Tank, player != null ? player : localPlayer, amount);
		if (Raft_Network.IsHost)
		{
			ModifyTank(player, amount);
			localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	/// <summary> Host only: sends the tank's amount to the clients (to the one player if given). </summary>
	public void SendTankSetValueMessage(Network_Player player = null)
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		if (!Raft_Network.IsHost || localPlayer == null)
		{
			return;
		}
		Message_Tank message = CreateMessage(Messages.Tank_SetValue, localPlayer, currentTankAmount);
		if (player != null && !player.IsLocalPlayer)
		{
			localPlayer.Network.SendP2P(player.steamID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public bool OnTankModifyMessage(Message_Tank msg)
	{
		if (msg == null)
		{
			return false;
		}
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		ModifyTank(localPlayer == null ? null : localPlayer.Network.GetPlayerFromID(msg.SteamID), msg.amount);
		return true;
	}

	public void OnTankSetValueMessage(Message_Tank msg)
	{
		if (msg != null)
		{
			SetTankAmount(msg.amount);
		}
	}

	/// <summary> True when the item in the local player's hand can be filled from this tank. </summary>
	public bool PlayerHandItemIsAcceptedOutput()
	{
		return GetHandFuelValue() != null;
	}

	/// <summary> True when the tank holds at least what the item in the local player's hand takes. </summary>
	public bool HasEnoughFuelComparedToHandItem()
	{
		SO_FuelValue fuelValue = GetHandFuelValue();
		return fuelValue != null && currentTankAmount >= fuelValue.fuelValue;
	}

	private SO_FuelValue GetHandFuelValue()
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		ItemInstance handItem = localPlayer == null ? null : localPlayer.Inventory.GetSelectedHotbarItem();
		if (handItem == null || handItem.baseItem == null)
		{
			return null;
		}
		return LiquidFuelManager.GetFilteredFuelValueSoFromItem(handItem.baseItem, tankFiltrationType);
	}

	private Message_Tank CreateMessage(Messages type, Network_Player player, float amount)
	{
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		return new Message_Tank(type, network.NetworkIDManager, networkBehaviourID.ObjectIndex, player != null ? player.steamID : network.LocalSteamID, tankID, amount);
	}

	void IRaycastable.OnIsRayed()
	{
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		SO_FuelValue fuelValue = GetHandFuelValue();
		DisplayTextManager displayText = ComponentManager<DisplayTextManager>.Value;
		if (localPlayer == null || displayText == null || CanvasHelper.ActiveMenu != MenuType.None || fuelValue == null || IsFull)
		{
			HideText();
			return;
		}
		LocalizationParameters.itemX = fuelValue.itemType.settings_Inventory.DisplayName;
		displayText.ShowText(Helper.GetTerm("Game/PlaceItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		showingText = true;
		if (MyInput.GetButtonDown("Interact"))
		{
			HideText();
			localPlayer.Inventory.RemoveItem(fuelValue.itemType.UniqueName, 1);
			ModifyTankRPC(fuelValue.fuelValue, localPlayer);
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
		if (showingText && ComponentManager<DisplayTextManager>.Value != null)
		{
			ComponentManager<DisplayTextManager>.Value.HideDisplayTexts();
		}
		showingText = false;
	}
}
