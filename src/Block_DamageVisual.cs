/*
 * Swaps a block's mesh to reflect its damage level, driven by the block's health-change event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System;

[Serializable]
public class DamageConnection
{
	[Range(0f, 1f)]
	public float damagePercent;
	public Mesh mesh;
}

[RequireComponent(typeof(Block))]
public class Block_DamageVisual : MonoBehaviour
{
	[SerializeField]
	private DamageConnection[] damageConnections;
	[SerializeField]
	private MeshFilter meshFilter;

	public void OnHealthChange(Block block)
	{
		if (!block.Reinforced)
		{
			// The first entry in array order whose threshold is at or below the health wins. With
			// thresholds 1.0, 0.5, 0.0 and health 0.7, the 0.5 mesh is chosen. If no entry
			// matches, the mesh stays as it was.
			for (int i = 0; i < this.damageConnections.Length; i++)
			{
				if (this.damageConnections[i].damagePercent <= block.NormalizedHealth)
				{
					this.meshFilter.sharedMesh = this.damageConnections[i].mesh;
					break;
				}
			}
		}
	}

	private void Awake()
	{
		base.GetComponent<Block>().Action_OnHealthChange += new Action<Block>(this.OnHealthChange);
	}
}
