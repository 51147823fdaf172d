/*
 * A placed bird's nest keeps fixed pools of egg and feather objects, and their counts are simply
 * how many are active. Laying activates the first N objects and deactivates the rest, while pickup
 * deactivates the first active one and gives the item only when the picker is the local player.
 * Looking at the nest shows a pickup prompt: the host picks up and broadcasts, while clients
 * message the host. The create message copies active flags to other clients.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

[RequireComponent(typeof(RaycastInteractable))]
public class BirdsNest : MonoBehaviour_Network, IRaycastable
{
	public GameObject[] eggs = null;
	public GameObject[] feathers = null;

	[SerializeField]
	private Item_Base eggItem = null;
	[SerializeField]
	private Item_Base featherItem = null;
	/// <summary>
	/// Holds placed nests; the add and remove calls check membership, so a nest never appears
	/// twice.
	/// </summary>
	public static List<BirdsNest> AllNests = new List<BirdsNest>();
	private Raft_Network network = null;

	private bool occupied = false;
	/// <summary>
	/// True when flagged or when any egg is present. The setter writes only the flag, so eggs keep
	/// it true after setting false.
	/// </summary>
	public bool Occuppied { get { return occupied || HasEgg; } set { occupied = value; } }
	public bool HasEgg { get { return EggCount > 0; } }
	/// <summary>
	/// Counts eggs active in the hierarchy, so a nest that is itself inactive reports zero.
	/// </summary>
	public int EggCount
	{
		get
		{
			int count = 0;
			foreach (GameObject o in eggs)
			{
				if (o.activeInHierarchy)
					count++;
			}
			return count;
		}
	}

	public bool HasFeather { get { return FeatherCount > 0; } }
	public int FeatherCount
	{
		get
		{
			int count = 0;
			foreach (GameObject o in feathers)
			{
				if (o.activeInHierarchy)
					count++;
			}
			return count;
		}
	}

	DisplayTextManager displayTextManager;
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (AllNests.Contains(this))
			AllNests.Remove(this);
	}
	public void OnBlockPlaced()
	{
		if (!AllNests.Contains(this))
			AllNests.Add(this);

		network = ComponentManager<Raft_Network>.Value;
		displayTextManager = ComponentManager<DisplayTextManager>.Value;
	}

	/// <summary>
	/// Replaces the current state instead of adding to it: with three slots and two feathers, the
	/// first two show and the third hides; zero or fewer clears all.
	/// </summary>
	public void LayFeather(int numberOfFeathers)
	{
		foreach (GameObject o in feathers)
		{
			if (numberOfFeathers > 0)
			{
				o.SetActive(true);
				numberOfFeathers--;
			}
			else
			{
				o.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Removes one feather, the first active one, and returns false when none remain.
	/// </summary>
	public bool PickupFeather(Network_Player player)
	{
		foreach (GameObject o in feathers)
		{
			if (o.activeInHierarchy)
			{
				o.SetActive(false);
				if (player != null && player.IsLocalPlayer)
				{
					player.Inventory.AddItem(featherItem.UniqueName, 1);
				}
				return true;
			}
		}
		return false;
	}

	public void LayEgg(int numberOfEggs)
	{
		foreach (GameObject o in eggs)
		{
			if (numberOfEggs > 0)
			{
				o.SetActive(true);
				numberOfEggs--;
			}
			else
			{
				o.SetActive(false);
			}
		}
	}

	public bool PickupEgg(Network_Player player)
	{
		foreach (GameObject o in eggs)
		{
			if (o.activeInHierarchy)
			{
				o.SetActive(false);
				if (player != null && player.IsLocalPlayer)
				{
					player.Inventory.AddItem(eggItem.UniqueName, 1);
				}
				return true;
			}
		}
		return false;
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Birdsnest(RGDType.Block_BirdsNest, GetComponent<Block>(), this);
	}

	public override void Serialize_Create()
	{
		AddMessage(new Message_Birdnest_Create(Messages.BirdsNest_Create, this));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.BirdsNest_Create:
				Message_Birdnest_Create create = msg as Message_Birdnest_Create;
				// Each loop is bounded by both arrays, so slots beyond the message's flags keep
				// their current state.
				for (int i = 0; i < eggs.Length; i++)
				{
					if (i < create.activeEggs.Length)
						eggs[i].SetActive(create.activeEggs[i]);
				}

				for (int i = 0; i < feathers.Length; i++)
				{
					if (i < create.activeFeathers.Length)
						feathers[i].SetActive(create.activeFeathers[i]);
				}
				return false;
			case Messages.BirdsNest_LayEgg:
				Message_Birdnest_Lay layEgg = msg as Message_Birdnest_Lay;
				LayEgg(layEgg.numberOfItems);
				return true;
			case Messages.BirdsNest_PickupEgg:
				Message_NetworkBehaviour_SteamID pickupEggMsg = msg as Message_NetworkBehaviour_SteamID;
				// On the host the picker is the message's sender, while on clients it is the
				// SteamID carried in the message.
				return PickupEgg(network.GetPlayerFromID(Raft_Network.IsHost ? remoteID : pickupEggMsg.SteamID));
			case Messages.BirdsNest_LayFeather:
				Message_Birdnest_Lay layFeather = msg as Message_Birdnest_Lay;
				LayFeather(layFeather.numberOfItems);
				return true;
			case Messages.BirdsNest_PickupFeather:
				Message_NetworkBehaviour_SteamID pickupFeatherMsg = msg as Message_NetworkBehaviour_SteamID;
				return PickupFeather(network.GetPlayerFromID(Raft_Network.IsHost ? remoteID : pickupFeatherMsg.SteamID));
			default: return false;
		}
	}

	public void OnIsRayed()
	{
		if (displayTextManager == null)
			return;

		// The prompt is hidden when nothing can be taken or the local player is out of reach.
		if ((!HasEgg && !HasFeather) || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
		{
			displayTextManager.HideDisplayTexts();
			return;
		}

		// Eggs take priority over feathers for both the label and the action.
		LocalizationParameters.itemX = HasEgg ? eggItem.settings_Inventory.DisplayName : featherItem.settings_Inventory.DisplayName;

		displayTextManager.ShowText(Helper.GetTerm("Game/PickUpX", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		if (MyInput.GetButtonDown("Interact"))
		{
			displayTextManager.HideDisplayTexts();

			if (HasEgg)
			{
				Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(Messages.BirdsNest_PickupEgg, this, network.GetLocalPlayer().steamID);

				if (Raft_Network.IsHost)
				{
					network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					PickupEgg(network.GetLocalPlayer());
				}
				else
				{
					network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
			else if (HasFeather)
			{
				Message_NetworkBehaviour_SteamID msg = new Message_NetworkBehaviour_SteamID(Messages.BirdsNest_PickupFeather, this, network.GetLocalPlayer().steamID);

				if (Raft_Network.IsHost)
				{
					network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					PickupFeather(network.GetLocalPlayer());
				}
				else
				{
					network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				}
			}
		}
	}

	public void OnRayEnter()
	{
	}

	public void OnRayExit()
	{
		if (displayTextManager != null)
			displayTextManager.HideDisplayTexts();
	}
}
