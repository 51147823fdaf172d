/*
 * Runs a networked vending machine that holds at most one purchased item in its hatch until
 * someone collects it. Button presses arrive as messages in Deserialize on every peer. The host
 * checks them in ButtonPress, charges the buyer's required items, records latestPurchase and
 * overwrites the message's success flag with the result. On a successful press, a product button
 * opens the hatch and updates the animator's coin and package parameters, while the hatch button
 * hands out the item and clears the purchase. A timed distance check shows the canvas only near
 * the local player.
 */
using UnityEngine;
using System;

using Object = UnityEngine.Object;
using UnityEngine.Networking;

using Steamworks;

using Sirenix.Serialization;

public class VendingMachine : MonoBehaviour_ID_Network
{
	public InteractableButton_Networked hatchButton;
	[SerializeField] private Animator animator;
	[SerializeField] private VendingMachine_Element[] vendingElements;
	[SerializeField] private float hideCanvasDistance = 10f; //Distance at which canvas is hidden
	[SerializeField] private TimerEventer checkPlayerDistanceTimer;
	[SerializeField] private GameObject canvasParent;

	private VendingMachine_Element latestPurchase;

	private InteractableButton_Network_Forwarder buttonForwarder;

	private Raft_Network network;
	private QuestItemManager questItemManager;

	/// <summary>
	/// Returns -1 when nothing waits in the hatch, the same value RestoreVendingMachine reads as no
	/// purchase.
	/// </summary>
	public int LatestPurchaseButtonIndex
	{
		get
		{
			if (latestPurchase != null)
			{
				return latestPurchase.networked_button.buttonIndex;
			}

			return -1;
		}
	}

	private void FindElements()
	{
		vendingElements = GetComponentsInChildren<VendingMachine_Element>(true);
	}

	private void Awake()
	{
		InteractableButton_Networked[] buttons = GetComponentsInChildren<InteractableButton_Networked>(true);
		// The forwarder is given every networked button under this machine, inactive ones
		// included, and receives each press message at the end of Deserialize.
		buttonForwarder = new InteractableButton_Network_Forwarder(buttons);
	}

	protected virtual void Start()
	{
		questItemManager = ComponentManager<QuestItemManager>.Value;
		network = ComponentManager<Raft_Network>.Value;
	}

	private void Update() 
	{
		if (checkPlayerDistanceTimer.DoUpdate(UnityEngine.Time.deltaTime))
		{
			canvasParent.SetActiveSafe(Helper.LocalPlayerIsWithinDistance(transform.position, hideCanvasDistance));
		}
	}

	private void AddTokensToAnimator(int amount)
	{
		if (animator != null)	
		{
			// Coins adds to the animator's current value rather than replacing it, so it
			// accumulates across purchases.
			int oldValue = animator.GetInteger("Coins");
			animator.SetInteger("Coins", oldValue + amount);
		}
	}

	/// <summary>
	/// A linear search by networked button index that returns null when no element uses that index.
	/// </summary>
	private VendingMachine_Element GetVendingMachineButton(int index)
	{
		foreach (VendingMachine_Element el in vendingElements)
		{
			if (el.networked_button.buttonIndex == index)
			{
				return el;
			}
		}

		return null;
	}

	private bool ButtonPress(int buttonIndex, CSteamID steamID)
	{
		if (buttonIndex < 0)
		{
			return false;
		}

		if (Raft_Network.IsHost)
		{
			VendingMachine_Element element = GetVendingMachineButton(buttonIndex);
			Network_Player player = network.GetPlayerFromID(steamID);
			// The hatch press is accepted only while a purchase is waiting, and a product press
			// only while none is, so a second purchase is refused until the first is collected.
			// Example: after buying at button 2, pressing button 3 returns false without charging
			// anything.
			if ((buttonIndex == hatchButton.buttonIndex) && (player != null) && (latestPurchase != null))
			{
				return true;
			}
			else if ((element != null) && (player != null) && (latestPurchase == null))
			{	
				// Items are taken on the host before the press is sent back as successful; if the
				// buyer lacks them, nothing is charged and the press is rejected.
				if (element.HasInteractRequirement(player))
				{
					element.ConsumeRequiredItems(player, questItemManager);			
					latestPurchase = element;
					return true;
				}
			} 
		}
		return false;
	}

	//Called on all clients, Message recieved on all clients
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.InteractableButtonPress:
				Message_InteractableButtonPress buttonMsg = msg as Message_InteractableButtonPress;
				if (buttonMsg.success)
				{
					//Validate request
					if (Raft_Network.IsHost)
					{
						//Update success field depending on validation
						buttonMsg.success = ButtonPress(buttonMsg.buttonIndex, buttonMsg.SteamID);
					}

					//If validated, everybody reacts to successful interact
					if (buttonMsg.success)
					{
						// Clients act on the host's decision carried in success. If the player is
						// not found locally, the state update is skipped, but the message is still
						// forwarded below.
						Network_Player player = network.GetPlayerFromID(buttonMsg.SteamID);

						if (player != null)
						{
							//Update state
							if (buttonMsg.buttonIndex == hatchButton.buttonIndex)
							{
								PickupVendingHatch(player);
							}
							else
							{
								VendingMachine_Element element = GetVendingMachineButton(buttonMsg.buttonIndex);
								if (element != null)
								{
									hatchButton.gameObject.SetActiveSafe(true);
									// Clients copy the purchase from the broadcast so that their
									// hatch and Package flag match the host's, and a later hatch
									// press can pay out on their side.
									if (!Raft_Network.IsHost)
									{
										//Host already has this reference, rest are needed for the host to loot later
										latestPurchase = element;
									}

									// The coin animation grows by the requirement's amount, so a
									// purchase costing 3 tokens adds 3 to Coins.
									AddTokensToAnimator(element.interactRequirement.amount);
									if (animator != null)
									{
										animator.SetBool("Package", latestPurchase != null);
									}


                                    // achievement checks
                                    if (element.interactRequirement != null && element.interactRequirement.questItem != null && element.interactRequirement.questItem.questItemType == QuestItemType.Tangaroa_Token)
                                    {
										AchievementHandler.AddPlayerTokenSpendTangaroa(element.interactRequirement.amount);
                                    }
                                }
							}
						}
					}
				}
				buttonForwarder.HandleMessage(buttonMsg);

				return true;			
				
			default:
				return base.Deserialize(msg, remoteID);
		}
	}

	private void PickupVendingHatch(Network_Player interactPlayer)
	{
		if (latestPurchase == null || interactPlayer == null)
		{
			Helper.LogBuild("Failed to loot vendingmachine hatch, latest purchase or interacting player was null");
			return;
		}

		//Host updates state
		if (Raft_Network.IsHost)
		{
			// Quest items are granted by the host through QuestItemManager. Inventory items are
			// added below, only on the collecting player's own machine.
			if (latestPurchase.itemExtract.IsQuestItem)
			{
				QuestItemManager.AddQuestItem(latestPurchase.itemExtract.questItem.questItemType, latestPurchase.itemExtract.amount, true);
			}
		}	

		if (interactPlayer.IsLocalPlayer)
		{
			//Update player UI
			if (latestPurchase != null)
			{
				if (!latestPurchase.itemExtract.IsQuestItem)
				{
					interactPlayer.Inventory.AddItem(latestPurchase.itemExtract.inventoryItem.UniqueName, latestPurchase.itemExtract.amount);	
				}
			}
		}

		//Destroy current package if its still there
		latestPurchase = null;		
		hatchButton.gameObject.SetActiveSafe(false);
		if (animator != null)
		{
			animator.SetBool("Package", false);
		}
	}

	#region Save

	public void RestoreVendingMachine(RGD_LandmarkItem_VendingMachine rgd_vending)
	{
		// Only the pending purchase is restored, found by its button index; an index that matches
		// no element leaves the hatch hidden.
		if (rgd_vending.lastPurchaseButtonIndex != -1)
		{
			VendingMachine_Element element = GetVendingMachineButton(rgd_vending.lastPurchaseButtonIndex);
			if (element != null)
			{
				latestPurchase = element;
				hatchButton.gameObject.SetActiveSafe(true);
			}
		}

		if (animator != null)
		{
			animator.SetBool("Package", latestPurchase != null);
		}
	}

	#endregion
}
