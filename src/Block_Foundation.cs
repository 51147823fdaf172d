/*
 * A foundation block whose Reinforced flag swaps it between a default and an armoured mesh and
 * material. It saves through its own RGD type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Steamworks;

public class Block_Foundation : Block
{
	[SerializeField]
	private bool reinforced;
	[SerializeField]
	private MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	[SerializeField]
	private Mesh defaultMesh;
	public Mesh armoredMesh;
	[SerializeField]
	private Material defaultMaterial;
	[SerializeField]
	private Material armoredMaterial;

	public override bool Reinforced
	{
		get
		{
			return this.reinforced;
		}
		// Only the setter updates the visuals. Writing the field directly leaves the mesh and
		// material unchanged.
		set
		{
			this.reinforced = value;
			this.OnReinforcedToggle(value);
		}
	}

	private void OnReinforcedToggle(bool value)
	{
		if (value)
		{
			this.meshFilter.sharedMesh = this.armoredMesh;
			this.meshRenderer.sharedMaterial = this.armoredMaterial;
			return;
		}
		this.meshFilter.sharedMesh = this.defaultMesh;
		this.meshRenderer.sharedMaterial = this.defaultMaterial;
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Block_Foundation(RGDType.Block_Foundation, this);
	}

	public override RGD_Block GetBlockCreationData()
	{
		return new RGD_Block_Foundation(RGDType.Block_Foundation, this);
	}
}
