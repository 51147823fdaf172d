/*
 * A paint colour: its unique index (sent over the network and saved; 0 is no paint), the colour on
 * blocks and on the menu button, and the paint items one coat costs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SO_ColorValue", menuName = "Color value")]
public class SO_ColorValue : ScriptableObject
{
	public uint uniqueColorIndex;
	public Color paintColor = Color.white;
	public Color buttonColor = Color.white;
	public List<Cost> PaintCost = new List<Cost>();

	public bool IsSameColor(SO_ColorValue other)
	{
		return other != null && other.uniqueColorIndex == uniqueColorIndex;
	}
}
