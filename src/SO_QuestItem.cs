/*
 * Quest item asset with a destination type, item type, image and a localization term for its name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestItem", menuName = "Raft/Quest/QuestItem")]
public class SO_QuestItem : ScriptableObject
{
	public string DisplayName
	{
		get
		{
			if (string.IsNullOrEmpty(this.displayTerm))
			{
				// A missing term is built from the enum name and stored, so DisplayTerm is filled
				// only after DisplayName has been read.
				this.displayTerm = "QuestItem/" + this.questItemType.ToString();
			}
			return Helper.GetTerm(this.displayTerm, false);
		}
	}

	public string DisplayTerm
	{
		get
		{
			return this.displayTerm;
		}
	}

	public ChunkPointType destinationType;

	public QuestItemType questItemType;

	public Sprite itemImage;

	[SerializeField]
	private string displayTerm;
}
