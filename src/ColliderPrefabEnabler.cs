/*
 * A sphere trigger gives blocks near it their collider prefab while they stay inside and removes
 * it when they leave. A list of attached blocks lets HideCollider strip them all at once. The
 * instance registers itself in ComponentManager on Awake.
 */
using I2.Loc;
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ColliderPrefabEnabler : MonoBehaviour
{
	[SerializeField]
	private SphereCollider collider;

	private void Awake()
	{
		ComponentManager<ColliderPrefabEnabler>.Value = this;
	}

	public void SetColliderSizeFromThirdpersonState(bool isInThirdperson)
	{
		if (isInThirdperson)
		{
			// The radius defaults are 3.5 in first person and 10 in third person.
			this.collider.radius = this.sphereThirdpersonRadius;
			return;
		}
		this.collider.radius = this.sphereFirstpersonRadius;
	}

	public void HideCollider()
	{
		if (this.collider != null)
		{
			this.collider.enabled = false;
		}
		this.DisableAllActiveColliderPrefabs();
	}

	public void ShowCollider()
	{
		// Once re-enabled, the trigger's stay callbacks attach prefabs again to blocks inside it.
		if (!this.collider.enabled)
		{
			this.collider.enabled = true;
		}
	}

	public void AttachColliderPrefab(Block block)
	{
		// OnTriggerStay calls this repeatedly, but a block that already has an active prefab is
		// skipped, so each block gets only one instance. A null block, such as a collider outside
		// any block, does nothing.
		if (block != null && block.activeColliderPrefab == null && block.colliderPrefab != null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(block.colliderPrefab);
			gameObject.SetActiveSafe(false);
			if (gameObject != null)
			{
				block.activeColliderPrefab = gameObject.transform;
				block.activeColliderPrefab.SetParent(block.transform);
				// The instance sits exactly on the block with unit scale. Its children are
				// switched on only for blocks that have already been placed.
				block.activeColliderPrefab.localPosition = block.activeColliderPrefab.localEulerAngles = Vector3.zero;
				block.activeColliderPrefab.localScale = Vector3.one;
				block.activeColliderPrefab.gameObject.SetActive(true);
				if (block.stableComponent == null)
				{
					block.stableComponent = block.GetComponentInChildren<StableComponent>();
				}
				if (block.hasBeenPlaced && block.activeColliderPrefab.transform.childCount > 0)
				{
					for (int i = 0; i < block.activeColliderPrefab.transform.childCount; i++)
					{
						Transform child = block.activeColliderPrefab.transform.GetChild(i);
						if (child != null)
						{
							child.gameObject.SetActiveSafe(true);
						}
					}
				}
			}
			// Destroyed blocks are pruned before each add so the list does not grow with dead
			// entries.
			this.attachedColliderBlocks.RemoveAll((Block b) => b == null);
			this.attachedColliderBlocks.Add(block);
		}
	}

	public void DetachColliderPrefab(Block block)
	{
		if (block != null && block.activeColliderPrefab != null)
		{
			UnityEngine.Object.Destroy(block.activeColliderPrefab.gameObject);
			block.activeColliderPrefab = null;
			this.attachedColliderBlocks.Remove(block);
		}
	}

	private void DisableAllActiveColliderPrefabs()
	{
		// Detach removes entries from the list, so the loop runs over a copy. The final Clear also
		// drops blocks that had no active prefab.
		foreach (Block block in this.attachedColliderBlocks.ToArray())
		{
			this.DetachColliderPrefab(block);
		}
		this.attachedColliderBlocks.Clear();
	}

	private void OnTriggerStay(Collider other)
	{
		this.AttachColliderPrefab(other.transform.GetComponentInParent<Block>());
	}

	private void OnTriggerExit(Collider other)
	{
		this.DetachColliderPrefab(other.transform.GetComponentInParent<Block>());
	}

	[SerializeField]
	private float sphereFirstpersonRadius = 3.5f;
	[SerializeField]
	private float sphereThirdpersonRadius = 10f;
	private List<Block> attachedColliderBlocks = new List<Block>();
}
