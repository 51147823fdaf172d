/*
 * Drives one vending machine entry. It shows the required item and the output with their counts,
 * checks whether a player can pay, and on the host removes the payment. Quest items are shared
 * through QuestItemManager, while inventory items are checked and removed only for the local
 * player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VendingMachine_Element : MonoBehaviour
{
	private void Start()
	{
		if (this.interactRequirement != null)
		{
			this.SetUI(this.interactRequirement, this.itemExtract);
			return;
		}
		Debug.Log("Vending machine element does not have a requirement " + base.transform.name, base.gameObject);
	}

	public void SetUI(QuestEventBase.InteractRequirementItem requirement, QuestEventBase.InteractRequirementItem output)
	{
		if (requirement != null)
		{
			// Labels read "X" plus the amount, for example "X3". The requirement sprite always
			// comes from questItem.
			this.requirementLabel.text = "X" + requirement.amount.ToString();
			this.requirementImage.sprite = requirement.questItem.itemImage;
		}
		if (output != null)
		{
			// The output sprite comes from the quest item or from the inventory item's settings,
			// depending on IsQuestItem.
			this.outputImage.sprite = (output.IsQuestItem ? output.questItem.itemImage : output.inventoryItem.settings_Inventory.Sprite);
			this.outputCountLabel.text = "X" + output.amount.ToString();
		}
	}

	/// <summary>
	/// Returns true when there is no requirement. The inventory count is checked only for the local
	/// player, so for a remote player only the quest item condition can fail.
	/// </summary>
	public bool HasInteractRequirement(Network_Player player)
	{
		if (this.interactRequirement != null)
		{
			if (this.interactRequirement.questItem != null && !QuestItemManager.HasQuestItem(this.interactRequirement.questItem.questItemType, this.interactRequirement.amount))
			{
				return false;
			}
			if (this.interactRequirement.inventoryItem != null && player.IsLocalPlayer && player.Inventory.GetItemCount(this.interactRequirement.inventoryItem) < this.interactRequirement.amount)
			{
				return false;
			}
		}
		return true;
	}

	public void ConsumeRequiredItems(Network_Player player, QuestItemManager questItemManager)
	{
		if (Raft_Network.IsHost && this.interactRequirement != null)
		{
			if (this.interactRequirement.questItem != null)
			{
				// Quest items are removed by adding a negative amount, then the change is
				// broadcast to the other players.
				QuestItemManager.AddQuestItem(this.interactRequirement.questItem.questItemType, -this.interactRequirement.amount, false);
				questItemManager.SendModifiedQuestItemsMessage();
			}
			// Only the host's own inventory is touched here, because removal requires the player
			// to be local.
			if (this.interactRequirement.inventoryItem != null && player.IsLocalPlayer)
			{
				player.Inventory.RemoveItem(this.interactRequirement.inventoryItem.UniqueName, this.interactRequirement.amount);
			}
		}
	}

	private void RefreshUI()
	{
		this.SetUI(this.interactRequirement, this.itemExtract);
	}

	public InteractableButton_Networked networked_button;

	public QuestEventBase.InteractRequirementItem interactRequirement;

	public QuestEventBase.InteractRequirementItem itemExtract;

	[SerializeField]
	private TextMeshProUGUI requirementLabel;

	[SerializeField]
	private Image requirementImage;

	[SerializeField]
	private Image outputImage;

	[SerializeField]
	private TextMeshProUGUI outputCountLabel;
}
