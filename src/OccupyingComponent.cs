using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The space a block takes: its renderers (tinted as a ghost while building) and the box
/// colliders of its AdvancedCollision children, which test it against the blocks around it.
/// </summary>
public class OccupyingComponent : MonoBehaviour
{
	[HideInInspector]
	public Renderer[] renderers = new Renderer[0];
	[HideInInspector]
	public List<BoxCollider> allAdvBoxColliders = new List<BoxCollider>();

	private AdvancedCollision[] advancedCollisions = new AdvancedCollision[0];
	private Material[][] defaultMaterials = new Material[0][];

	private void Awake()
	{
		FindRenderers();
		advancedCollisions = GetComponentsInChildren<AdvancedCollision>(true);
		allAdvBoxColliders.Clear();
		foreach (AdvancedCollision advancedCollision in advancedCollisions)
		{
			allAdvBoxColliders.AddRange(advancedCollision.GetComponents<BoxCollider>());
		}
	}

	/// <summary> Collects the block's renderers again (parts may have left it) and their materials. </summary>
	public void FindRenderers()
	{
		List<Renderer> found = new List<Renderer>();
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			if (!(renderer is ParticleSystemRenderer) && !(renderer is LineRenderer))
			{
				found.Add(renderer);
			}
		}
		renderers = found.ToArray();
		defaultMaterials = new Material[renderers.Length][];
		for (int i = 0; i < renderers.Length; i++)
		{
			defaultMaterials[i] = renderers[i].sharedMaterials;
		}
	}

	public OverlappType IsCollidingWithOtherBlocks(SO_BlockCollisionMask mask, Block parentBlock)
	{
		BoxCollider[] ignore = allAdvBoxColliders.ToArray();
		OverlappType result = OverlappType.None;
		foreach (AdvancedCollision advancedCollision in advancedCollisions)
		{
			if (advancedCollision == null)
			{
				continue;
			}
			OverlappType overlapp = advancedCollision.IsOverlapping(ignore, mask, parentBlock);
			if (overlapp == OverlappType.Overlapp)
			{
				return overlapp;
			}
			if (overlapp == OverlappType.Overlapp_Same)
			{
				result = overlapp;
			}
		}
		return result;
	}

	/// <summary> Gives every material slot of every renderer the one material (ghost tint). </summary>
	public void SetNewMaterial(Material material)
	{
		foreach (Renderer renderer in renderers)
		{
			if (renderer == null)
			{
				continue;
			}
			Material[] materials = new Material[renderer.sharedMaterials.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				materials[i] = material;
			}
			renderer.sharedMaterials = materials;
		}
	}

	public void RestoreToDefaultMaterial()
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null)
			{
				renderers[i].sharedMaterials = defaultMaterials[i];
			}
		}
	}
}
