/*
 * Settings asset for placing objects: which prefab to use, surface alignment and offset, random
 * rotation and scale ranges, and custom rotation and scale values. HasValidPrefab and Prefab both
 * choose between the default prefab and the prefab array according to randomizePrefab.
 * CopySettings copies one asset's settings onto another.
 */
using UnityEngine;

public class SO_ObjectPlacement : ScriptableObject
{
	public int sortingOrder;
	public string assetName;

	[HideInInspector]
	public string tmpAssetName;

	public string parentName;

	public GameObject[] prefabs;

	public bool alignToNormal = true;

	public float offsetFromSurface;

	public bool randomizePrefab;

	public GameObject defaultPrefab;

	public bool manipulateRotation;

	public Vector3 minRotationOffset = Vector3.zero;

	public Vector3 maxRotationOffset = Vector3.zero;

	public bool manipulateScale;

	public bool uniformScale = true;

	public Vector3 minScale = Vector3.one;

	/// <summary>
	/// Per-axis scale defaults run from 1 to 2, while the uniform range defaults to 1–1, which
	/// gives no variation.
	/// </summary>
	public Vector3 maxScale = Vector3.one * 2f;

	public float minUniformScale = 1f;

	public float maxUniformScale = 1f;

	public float Custom_YRotation;

	public float Custom_ZRotation;

	public Vector3 Custom_Scale = Vector3.one;

	public bool HasValidPrefab
	{
		get
		{
			// With a default prefab and no randomizing, the array is never checked.
			if (this.defaultPrefab != null && !this.randomizePrefab)
			{
				return true;
			}
			// Otherwise validity rests on the array, which must be non-empty.
			if (this.prefabs == null || this.prefabs.Length < 1)
			{
				return false;
			}
			for (int i = 0; i < this.prefabs.Length; i++)
			{
				// A single null entry makes the set invalid, since Prefab may pick any slot.
				if (this.prefabs[i] == null)
				{
					return false;
				}
			}
			return true;
		}
	}

	public GameObject Prefab
	{
		get
		{
			if (this.randomizePrefab)
			{
				if (this.prefabs == null || this.prefabs.Length < 1)
				{
					return null;
				}
				// The upper bound is exclusive: 4 prefabs give index 0 to 3.
				return this.prefabs[UnityEngine.Random.Range(0, this.prefabs.Length)];
			}
			else
			{
				// Without randomizing, the default prefab is returned as it is, even when null.
				return this.defaultPrefab;
			}
		}
	}

	/// <summary>
	/// Copies every setting except sortingOrder, and copies the names only when copyName is set.
	/// </summary>
	public void CopySettings(SO_ObjectPlacement otherAsset, bool copyName)
	{
		if (copyName)
		{
			this.assetName = otherAsset.assetName;
			this.tmpAssetName = otherAsset.tmpAssetName;
		}
		this.parentName = otherAsset.parentName;
		// The array is shared by reference, so changing an element through one asset shows in the
		// other.
		this.prefabs = otherAsset.prefabs;
		this.alignToNormal = otherAsset.alignToNormal;
		this.offsetFromSurface = otherAsset.offsetFromSurface;
		this.randomizePrefab = otherAsset.randomizePrefab;
		this.defaultPrefab = otherAsset.defaultPrefab;
		this.manipulateRotation = otherAsset.manipulateRotation;
		this.minRotationOffset = otherAsset.minRotationOffset;
		this.maxRotationOffset = otherAsset.maxRotationOffset;
		this.manipulateScale = otherAsset.manipulateScale;
		this.uniformScale = otherAsset.uniformScale;
		this.minScale = otherAsset.minScale;
		this.maxScale = otherAsset.maxScale;
		this.minUniformScale = otherAsset.minUniformScale;
		this.maxUniformScale = otherAsset.maxUniformScale;
		this.Custom_YRotation = otherAsset.Custom_YRotation;
		this.Custom_ZRotation = otherAsset.Custom_ZRotation;
		this.Custom_Scale = otherAsset.Custom_Scale;
	}
}
