/*
 * Serializable data for one pie slice of the color wheel: its name, its slice position and one
 * color value per ring.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ColorCollection
{
	[Header("Element name")]
	public string name;

	[Header("In which order in the circle, 0 is bottom, CCW")]
	public int order;

	[Header("Colors are sorted dark to bright, i.e assign dark colors first")]
	public List<SO_ColorValue> colorValues = new List<SO_ColorValue>();
}
