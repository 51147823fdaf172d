/*
 * Fills one notebook row with the sprite and display name from the quest item's SOQuestItem,
 * tinting the name with the caller's colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NoteBook_QuestItem : MonoBehaviour
{
	[SerializeField]
	private Image itemImage;

	[SerializeField]
	private TextMeshProUGUI itemNameText;

	[SerializeField]
	private TextMeshProUGUI itemCountText;

	public void SetItem(QuestItem questItem, Color destinationColor)
	{
		itemImage.sprite = questItem.SOQuestItem.itemImage;
		itemNameText.text = questItem.SOQuestItem.DisplayName;
		itemNameText.color = destinationColor;
		// A count of 3 shows as X3.
		itemCountText.text = "X" + questItem.itemCount.ToString();
	}
}
