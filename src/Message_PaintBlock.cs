/*
 * Carries one paint action for a block over the network. The constructor fills boi, ci, pci, ps
 * and pi from the block index, the two colors' unique indices, the side and the pattern index.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_PaintBlock : Message_NetworkBehaviour
{
	public Vector3 LocalLockedPivotPosition
	{
		// Stored in hundredths and truncated toward zero, so 1.237 is sent as 123 and reads back
		// as 1.23, and -0.555 reads back as -0.55.
		get
		{
			return new Vector3((float)x / 100f, (float)y / 100f, (float)z / 100f);
		}
		set
		{
			x = (int)(value.x * 100f);
			y = (int)(value.y * 100f);
			z = (int)(value.z * 100f);
		}
	}

	public int x;

	public int y;

	public int z;

	public uint boi;

	public uint ci;

	public uint pci;

	public int ps;

	public uint pi;

	public Message_PaintBlock(Messages type, MonoBehaviour_Network behaviour, uint blockObjectIndex, Vector3 position, SO_ColorValue color, SO_ColorValue patternColor, int paintSide, uint patternIndex)
		: base(type, behaviour)
	{
		LocalLockedPivotPosition = position;
		boi = blockObjectIndex;
		ci = color.uniqueColorIndex;
		pci = patternColor.uniqueColorIndex;
		ps = paintSide;
		pi = patternIndex;
	}
}
