/*
 * A character selection tab with a lock state. When not interactable, it shows a lock image, hides
 * the label and swaps every mesh renderer under its tab to a locked material; unlocking restores
 * the original materials. The renderers and their original shared materials are collected once, on
 * the first SetInteractability call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabButton_Character : TabButton
{
	[SerializeField]
	private Image lockedImage;

	[SerializeField]
	private Material lockedMaterial;

	public SkinnedMeshRenderer bodyMesh;

	public SkinnedMeshRenderer[] hairMeshes;

	private Renderer[] renderers;

	private MaterialRendConnection[] materialConnections = new MaterialRendConnection[0];

	private bool hasInitializedRenderers;

	[SerializeField]
	private Color lockHighlightColor = Color.white;

	[SerializeField]
	private Color lockNormalColor = Color.white;

	public override void OnPointerEnter()
	{
		base.OnPointerEnter();
		lockedImage.color = lockHighlightColor;
	}

	public override void OnPointerExit(bool forceExit = false)
	{
		base.OnPointerExit(forceExit);
		// Uses the same condition as the base class, so the lock image reverts together with the
		// other colours.
		if (forceExit || tabGroup.SelectedTabButton != this)
		{
			lockedImage.color = lockNormalColor;
		}
	}

	public override void SetInteractability(bool interactable)
	{
		base.SetInteractability(interactable);
		text.gameObject.SetActiveSafe(interactable);
		lockedImage.gameObject.SetActiveSafe(!interactable);
		InitializeRenderers();
		if (!interactable)
		{
			MaterialRendConnection[] array = materialConnections;
			for (int i = 0; i < array.Length; i++)
			{
				array[i].SetMaterial(lockedMaterial);
			}
		}
		else
		{
			MaterialRendConnection[] array = materialConnections;
			for (int i = 0; i < array.Length; i++)
			{
				array[i].RestoreMaterials();
			}
		}
	}

	/// <summary>
	/// The flag is set before collecting, so renderers added under the tab later are never picked
	/// up. Originals are stored as sharedMaterials, so restoring brings back the shared assets.
	/// </summary>
	private void InitializeRenderers()
	{
		if (hasInitializedRenderers)
		{
			return;
		}
		hasInitializedRenderers = true;
		System.Collections.Generic.List<Renderer> list = new System.Collections.Generic.List<Renderer>();
		list.AddRange(tab.GetComponentsInChildren<MeshRenderer>(includeInactive: true));
		list.AddRange(tab.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive: true));
		renderers = list.ToArray();
		if (renderers != null && renderers.Length != 0)
		{
			materialConnections = new MaterialRendConnection[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				materialConnections[i].renderer = renderers[i];
				materialConnections[i].originalMaterials = materialConnections[i].renderer.sharedMaterials;
			}
		}
	}
}
