using System;

public partial class QuestEventBase
{
	/// <summary>
	/// One item needed to interact: a quest item (held by everyone together) or an inventory item.
	/// </summary>
	[Serializable]
	public class InteractRequirementItem
	{
		public SO_QuestItem questItem;

		public Item_Base inventoryItem;

		public int amount = 1;

		public bool IsQuestItem
		{
			get
			{
				return questItem != null;
			}
		}

		public string GetRequirementText()
		{
			string itemName = string.Empty;
			if (IsQuestItem)
			{
				itemName = questItem.DisplayName;
			}
			else if (inventoryItem != null)
			{
				itemName = inventoryItem.settings_Inventory.DisplayName;
			}
			return amount > 1 ? itemName + " X" + amount.ToString() : itemName;
		}
	}
}
