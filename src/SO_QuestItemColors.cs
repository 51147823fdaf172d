/*
 * Maps a quest destination type to a display color.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestItemColors", menuName = "Raft/Quest/QuestItemColors")]
public class SO_QuestItemColors : ScriptableObject
{
	public Color GetQuestItemColorFromDestination(ChunkPointType destinationType)
	{
		// None returns the default color without scanning the entries.
		if (destinationType == ChunkPointType.None)
		{
			return this.defaultColor;
		}
		foreach (DestinationColorConnection destinationColorConnection in this.destinationColorConnections)
		{
			if (destinationColorConnection.destinationType == destinationType)
			{
				return destinationColorConnection.color;
			}
		}
		// The first matching entry wins. Magenta means the type has no entry.
		return Color.magenta;
	}

	public DestinationColorConnection[] destinationColorConnections;

	public Color defaultColor;
}
