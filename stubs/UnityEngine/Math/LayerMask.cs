// Stand-in for UnityEngine.LayerMask (a 32-bit layer set) with a fixed table of the game's layer names, and the Space enum.
using System;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	[Serializable]
	public struct LayerMask
	{
		// Unity's built-in layers, then the named layers the game's scripts ask for.
		private static readonly string[] layerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"LocalPlayer", "Item", "DropItem", "Anchor", "Ragdoll", "Block", "BuildQuad", "BlockCreatorOverlap",
			"RaycastInteractable", "HandCamera", "Player", "Obstruction", "Terrain", "DomesticRaftCollision", "DomesticLandmarkCollision", "ZiplineCollision",
			"", "", "", "", "", "", "", ""
		};

		private int m_Mask;

		public int value
		{
			get => m_Mask;
			set => m_Mask = value;
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return Array.IndexOf(layerNames, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
