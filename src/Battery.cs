/*
 * Models one battery slot on a charger: it holds at most one battery item, tracks its remaining
 * uses, lets the local player place or take a battery through a raycast prompt, and tints the
 * holder's emission by charge level. A host applies player actions locally and broadcasts them,
 * while a client only sends them on with SendP2P. Incoming battery messages are applied through
 * OnBatteryMessage. Only the host drains or adds uses, and it sends each new count to the other
 * players as a Battery_Update message. Inserting, taking or changing uses ends by refreshing the
 * holder lights, and On is forced off when the battery is removed or reaches zero uses.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
public class Battery : MonoBehaviour, IRaycastable
{
	private const int usesLostPerSecond = 1;
	/// <summary>
	/// Seconds of on time before the host removes one use, so a battery with 50 uses powers for 500
	/// seconds.
	/// </summary>
	private const float drainTime = 10f;

	/// <summary>
	/// Raised only when On actually changes value, not on every assignment.
	/// </summary>
	public System.Action OnStateChange;

	/// <summary>
	/// The charger compares this with Message_Battery.batteryIndex to decide which of its slots
	/// gets a message.
	/// </summary>
	[SerializeField] private int batteryIndex;
	public ItemObjectEnabler itemEnabler;
	[SerializeField] Renderer batteryHolderRenderer;
	/// <summary>
	/// Checked from green downward with strict comparisons, so every colour band is only reachable
	/// when green &gt; yellow &gt; orange.
	/// </summary>
	[SerializeField, Range(0, 1)] private float greenLimit;
	[SerializeField, Range(0, 1)] private float yellowLimit;
	[SerializeField, Range(0, 1)] private float orangeLimit;
	[SerializeField] private Color green;
	[SerializeField] private Color yellow;
	[SerializeField] private Color orange;
	[SerializeField] private Color red;
	[SerializeField] MonoBehaviour_ID_Network networkBehaviourID;
	[FMODUnity.EventRef]
	public string eventRef_placeBatteryManually;

	public MonoBehaviour_ID_Network NetworkMessageReciever => networkBehaviourID;

	private Network_Player localPlayer;

	private ItemInstance batteryInstance;
	/// <summary>
	/// An empty slot reads as zero charge, so callers never touch a null instance.
	/// </summary>
	public float NormalizedBatteryLeft => BatterySlotIsEmpty ? 0 : batteryInstance.NormalizedUses;
	/// <summary>
	/// Counts as empty both when no instance is held and when the held instance is not Valid.
	/// </summary>
	public bool BatterySlotIsEmpty => batteryInstance == null || !batteryInstance.Valid;

	/// <summary>
	/// A battery at 0 uses stays in the slot but cannot power anything.
	/// </summary>
	public bool CanGiveElectricity => !BatterySlotIsEmpty && batteryInstance.Uses > 0;

	public int BatteryUses => BatterySlotIsEmpty ? 0 : batteryInstance.Uses;

	private CanvasHelper canvas;
	private MaterialPropertyBlock mpb;
	private bool showingText;

	private bool on;
	private float timer;
	public bool On { 
		get => on;
		set { 
		// Only a real change is stored and announced, so setting the same value twice notifies
		// once.
		if(on != value) {
				on = value;
				OnStateChange?.Invoke();
			}
			}
	}

	public int MyProperty { get; set; }

	//There will be multiple (usually two) batteries on the Battery Charger, this is index is the index what index this battery has.
	public int BatteryIndex => batteryIndex;

	private void Awake()
	{
		// All models start hidden because the slot starts empty; Insert shows the matching model.
		itemEnabler.DeActivateAllModels();
	}

	private void Start()
	{
		canvas = ComponentManager<CanvasHelper>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;
		// Sets the holder colour for whatever state the slot has by now.
		UpdateBatteryHolderLights();
	}

	private void Update()
	{
		// Nothing runs until the local player exists, and the frame that finds it also returns
		// early.
		if(localPlayer == null)
        {
			localPlayer = ComponentManager<Network_Player>.Value;
			return;
        }

		// The timer only grows while the battery is on and charged, and it is not reset when it is
		// switched off, so partial time carries over.
		if(Raft_Network.IsHost && On && CanGiveElectricity)
        {
			timer += Time.deltaTime;
			if(timer >= drainTime)
            {
				timer = 0;
				// With Uses at 3, ten seconds of on time make it 2; at 1 it becomes 0 and Update
				// switches the battery off.
				Update(batteryInstance.Uses - 1);
				// Sends the count after the change, tagged with batteryIndex so the receiving
				// charger routes it to this slot.
				localPlayer.Network.RPC(new Message_Battery(Messages.Battery_Update, localPlayer.Network.NetworkIDManager, localPlayer.steamID, networkBehaviourID.ObjectIndex,
																	 batteryInstance.Uses, batteryIndex), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
	}

	/// <summary>
	/// Returns whether the message was applied; Insert and Take are ignored when the sender's id
	/// doesn't resolve to a known player.
	/// </summary>
	public bool OnBatteryMessage(Message_NetworkBehaviour msg)
	{
		if(localPlayer == null) localPlayer = ComponentManager<Network_Player>.Value;
		switch (msg.Type)
		{
			case Messages.Battery_Insert:
				{
					Message_Battery m = msg as Message_Battery;

					Network_Player player = localPlayer.Network.GetPlayerFromID(m.SteamID);
					if (player != null)
					{
						// Uses and item index come from the message, so every peer builds the same
						// instance.
						return Insert(player, m.batteryUsesLeft, m.batteryUniqueIndex);
					}
				}
				break;
			case Messages.Battery_Take:
				{
					Message_Battery m = msg as Message_Battery;
					Network_Player player = localPlayer.Network.GetPlayerFromID(m.SteamID);
					if (player != null)
					{
						return Take(player, m.batteryUsesLeft);
					}
				}
				break;
			case Messages.Battery_Update:
				{
					Message_Battery m = msg as Message_Battery;
					Update(m.batteryUsesLeft);
					return true;
                }
			case Messages.Battery_OnOff:
                {
					// An empty slot ignores on/off messages and falls through to return false.
					if (!BatterySlotIsEmpty)
					{
						Message_Battery_OnOff m = msg as Message_Battery_OnOff;
						// The host only switches on when the battery can give electricity, but
						// always accepts switching off.
						if (Raft_Network.IsHost)
                        {
							if (m.on && CanGiveElectricity)
							{
								On = true;
								return true;
							}
							else if (m.on == false)
							{
								On = false;
								return true;
                            }
							return false;
						}

						// Non-hosts adopt whatever the message says.
						On = m.on;
					}
                }
				break;
		}
		return false;
	}

	/// <summary>
	/// Host-only and needs charge; there is no floor, so removing 5 from 3 stores -2 and Update
	/// then switches the battery off.
	/// </summary>
	public bool RemoveBatteryUsesNetworked(int usesToRemove)
	{
		if (Raft_Network.IsHost && CanGiveElectricity)
		{
			Update(batteryInstance.Uses - usesToRemove);

			localPlayer.Network.RPC(new Message_Battery(Messages.Battery_Update, localPlayer.Network.NetworkIDManager, localPlayer.steamID, networkBehaviourID.ObjectIndex,
																 batteryInstance.Uses, batteryIndex), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unlike removal, this only needs a battery in the slot, so a fully drained battery can still
	/// be charged back up.
	/// </summary>
	public bool AddBatteryUsesNetworked(int usesToAdd)
	{
		if (Raft_Network.IsHost && !BatterySlotIsEmpty)
		{
			Update(batteryInstance.Uses + usesToAdd);

			localPlayer.Network.RPC(new Message_Battery(Messages.Battery_Update, localPlayer.Network.NetworkIDManager, localPlayer.steamID, networkBehaviourID.ObjectIndex,
																 batteryInstance.Uses, batteryIndex), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets the count on the held battery, switching it off at zero or below, and refreshes the
	/// lights even when the slot is empty.
	/// </summary>
	public void Update(int batteryUses)
	{
		if(!BatterySlotIsEmpty)
        {
			batteryInstance.Uses = batteryUses;
			if(batteryUses <= 0)
            {
				On = false;
            }
        }
		UpdateBatteryHolderLights();
	}

	/// <summary>
	/// Fails when the slot is occupied or no item has uniqueItemIndex; a null player, as from a
	/// save restore, takes nothing from any inventory.
	/// </summary>
	public bool Insert(Network_Player player, int batteryUses, int uniqueItemIndex = 176)
	{
		if (BatterySlotIsEmpty)
		{
			FMODUnity.RuntimeManager.PlayOneShotSafe(eventRef_placeBatteryManually, transform.position);

			if (player != null && player.IsLocalPlayer)
            {
				// Only the inserting player's own game removes the battery from their selected
				// hotbar slot; other peers just show it.
				localPlayer.Inventory.RemoveSelectedHotSlotItem(1);
			}
			Item_Base item = ItemManager.GetItemByIndex(uniqueItemIndex);
			if (item == null)
            {
				Debug.Log("Unable to find item with index " + uniqueItemIndex);
				return false;
            }
			batteryInstance = new ItemInstance(item, 1, batteryUses, "");
			itemEnabler.ActivateModel(item);
			UpdateBatteryHolderLights();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The taker receives batteryUsesLeft rather than the held count, so the number in the message
	/// decides what lands in the inventory; player must not be null here.
	/// </summary>
	public bool Take(Network_Player player, int batteryUsesLeft)
	{
		if (!BatterySlotIsEmpty)
		{
			if (player.IsLocalPlayer)
			{
				localPlayer.Inventory.AddItem(new ItemInstance(batteryInstance.baseItem, 1, batteryUsesLeft, ""), true);
			}
			// Switched off before the instance is cleared, so OnStateChange listeners still see
			// the battery in the slot.
			On = false;
			batteryInstance = null;
			itemEnabler.DeActivateAllModels();
			UpdateBatteryHolderLights();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the held instance or null; "this != null" uses Unity's comparison, which is false
	/// for a destroyed component, and Valid is not checked here, unlike BatterySlotIsEmpty.
	/// </summary>
	public ItemInstance GetIsBatteryValid()
	{
		if (this != null)
		{
			ItemInstance battery = GetBatteryInstance();
			if (battery != null)
			{
				return battery;
			}
		}
		return null;
	}
	public ItemInstance GetBatteryInstance()
	{
		return batteryInstance;
	}

	/// <summary>
	/// Called while the player's ray is on this object; a frame spent fetching the canvas or player
	/// shows no prompt.
	/// </summary>
	public void OnIsRayed()
	{
		if(canvas == null)
        {
			canvas = ComponentManager<CanvasHelper>.Value;
			return;
        }
        if (localPlayer == null)
        {
			localPlayer = ComponentManager<Network_Player>.Value;
			return;
		}

		// Prompts are hidden only if this battery was showing one, and only when a menu is open or
		// the player is out of reach.
		if (CanvasHelper.ActiveMenu != MenuType.None || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
		{
			if (showingText)
			{
				canvas.displayTextManager.HideDisplayTexts();
				showingText = false;
			}
			return;
		}

		if (BatterySlotIsEmpty)
		{
			Slot slot = localPlayer.Inventory.GetSelectedHotbarSlot();
			// The place prompt appears only when the selected hotbar item is one the model enabler
			// accepts.
			if(slot != null && slot.HasValidItemInstance() && itemEnabler.DoesAcceptItem(slot.itemInstance.baseItem))
			{
				Item_Base item = slot.GetItemBase();
				LocalizationParameters.itemX = item.settings_Inventory.DisplayName;
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PlaceItemX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
				showingText = true;
				if (MyInput.GetButtonDown("Interact"))
				{
					canvas.displayTextManager.HideDisplayTexts();
					showingText = false;
					Message_Battery m =
						new Message_Battery(Messages.Battery_Insert, localPlayer.Network.NetworkIDManager, localPlayer.steamID, networkBehaviourID.ObjectIndex,
													slot.itemInstance.Uses, batteryIndex, item.UniqueIndex);
					// The host inserts at once and broadcasts, while a client only sends the
					// message and leaves the slot unchanged here.
					if (Raft_Network.IsHost)
					{
						Insert(localPlayer, slot.itemInstance.Uses, item.UniqueIndex);
						localPlayer.Network.RPC(m, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					}
					else
					{
						localPlayer.SendP2P(m, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					}
				}
			}
		}
		else
		{
			LocalizationParameters.itemX = batteryInstance.settings_Inventory.DisplayName;
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
			showingText = true;
			if (MyInput.GetButtonDown("Interact"))
			{
				canvas.displayTextManager.HideDisplayTexts();
				showingText = false;
				Message_Battery m = new Message_Battery(Messages.Battery_Take, localPlayer.Network.NetworkIDManager, localPlayer.steamID, networkBehaviourID.ObjectIndex, 
															batteryInstance.Uses, batteryIndex);
				if (Raft_Network.IsHost)
				{
					Take(localPlayer, batteryInstance.Uses);
					localPlayer.Network.RPC(m, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
				else
				{
					localPlayer.SendP2P(m, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
	}

	public void OnRayEnter() { }
	/// <summary>
	/// Clears the prompt when the ray leaves.
	/// </summary>
	void IRaycastable.OnRayExit()
	{
		canvas.displayTextManager.HideDisplayTexts();
		showingText = false;
	}

	/// <summary>
	/// Uses a MaterialPropertyBlock so only this renderer's emission changes, not the shared
	/// material; with limits 0.75, 0.5 and 0.25, a level of 0.6 gives yellow and exactly 0.25 gives
	/// red.
	/// </summary>
	private void UpdateBatteryHolderLights()
	{
		if (batteryHolderRenderer == null)
		{
			return;
		}
		if (mpb == null)
		{
			mpb = new MaterialPropertyBlock();
		}
		batteryHolderRenderer.GetPropertyBlock(mpb);
		if (BatterySlotIsEmpty)
		{
			mpb.SetColor("_EmissionColor", Color.black);
		}
		else
		{
			float level = BatterySlotIsEmpty ? 0 : batteryInstance.NormalizedUses;
			Color c = red;

			if(level > greenLimit)
            {
				c = green;
			}else if(level > yellowLimit)
            {
				c = yellow;
			}else if (level > orangeLimit)
            {
				c = orange;
			}
			mpb.SetColor("_EmissionColor", c);
		}
		batteryHolderRenderer.SetPropertyBlock(mpb);
	}
}

/// <summary>
/// Carries a uses count, a slot index and an item index for battery insert, take and update
/// messages.
/// </summary>
[Serializable]
public class Message_Battery : Message_NetworkBehaviour_ID_SteamID
{
	public int batteryUsesLeft;
	public int batteryIndex;
	public int batteryUniqueIndex;

	public Message_Battery(Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID steamID, uint networkID_ObjectIndex, int batteryUsesLeft, int batteryIndex = 0, int batteryUniqueIndex = 176) : base(type, behaviour, networkID_ObjectIndex, steamID)
	{
		this.batteryUsesLeft = batteryUsesLeft;
		this.batteryIndex = batteryIndex;
		this.batteryUniqueIndex = batteryUniqueIndex;
	}
}

[Serializable]
public class Message_Battery_OnOff : Message_Battery
{
	public bool on;
	public Message_Battery_OnOff(Messages type, MonoBehaviour_Network behaviour, Steamworks.CSteamID steamID, uint networkID_ObjectIndex, int batteryUsesLeft, bool on) : base(type, behaviour, steamID, networkID_ObjectIndex, batteryUsesLeft, 176, 176)
	{
        this.on = on;
    }
}

/// <summary>
/// Save record for one slot, holding the uses count and the installed item's unique index.
/// </summary>
[Serializable]
public class RGD_Battery : SerializableBehaviour
{
	public int batteryUses;
	public int installedUniqueIndex;

	public RGD_Battery(int batteryUses)
	{
		installedUniqueIndex = 176;
		this.batteryUses = batteryUses;
	}

	/// <summary>
	/// An empty or missing battery leaves both fields at zero.
	/// </summary>
	public RGD_Battery(Battery battery)
	{
		if(battery == null || battery.BatterySlotIsEmpty)
        {
			return;
        }
		batteryUses = battery.BatteryUses;
		installedUniqueIndex = battery.GetBatteryInstance().UniqueIndex;
	}

	public void RestoreBattery(Battery battery)
	{
		// Goes through Insert with no player, so it does nothing if the slot is already filled.
		if(battery != null)
			battery.Insert(null, batteryUses, installedUniqueIndex);
	}

	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
	{
		base.GetObjectData(info, sc);

		info.AddValue("BatteryUses", batteryUses);
		// The item's unique index is stored under the "BatteryIndex" key, and the reading
		// constructor uses the same key.
		info.AddValue("BatteryIndex", installedUniqueIndex);
	}

	/// <summary>
	/// Reads entries by name and ignores unknown keys, so a missing key leaves that field untouched
	/// by this loop.
	/// </summary>
	public RGD_Battery(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
	{
		var e = info.GetEnumerator();
		while (e.MoveNext())
		{
			var entry = e.Current;
			switch (entry.Name)
			{
				case "BatteryUses":
					batteryUses = Helper.ObjToValue<int>(entry.Value);
					break;
				case "BatteryIndex":
					installedUniqueIndex = Helper.ObjToValue<int>(entry.Value);
					break;
			}
		}
	}

	/// <summary>
	/// Default record: no uses and an index of -1.
	/// </summary>
	protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
	{
		base.SetDefaults(sc);
		batteryUses = 0;
		installedUniqueIndex = -1;
	}
}
