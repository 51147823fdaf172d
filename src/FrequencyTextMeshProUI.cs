/*
 * At start, writes the matching frequency type's RecieverFrequency text to a UI TextMeshPro label.
 * If several entries match, the last one wins; if none match, the text is left unchanged.
 */
using Steamworks;
using TMPro;
using UnityEngine;

public class FrequencyTextMeshProUI : MonoBehaviour
{
	[SerializeField]
	public ChunkPointType frequencyType = ChunkPointType.Landmark_RadioTower;

	[SerializeField]
	private TextMeshProUGUI frequencyText;

	private void Start()
	{
		RecieverFrequency[] allFrequencies = RecieverFrequency.AllFrequencies;
		foreach (RecieverFrequency recieverFrequency in allFrequencies)
		{
			if (recieverFrequency.chunkPointType == frequencyType)
			{
				frequencyText.text = recieverFrequency.ToString();
			}
		}
	}
}
