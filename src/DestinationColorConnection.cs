/*
 * Serializable pairing of a destination type with a color, read by SO_QuestItemColors.
 */
using System;
using UnityEngine;

[Serializable]
public class DestinationColorConnection
{
	public ChunkPointType destinationType;

	public Color color;
}
