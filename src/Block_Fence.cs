/*
 * Shows or hides connector knobs where fences meet. Overlap boxes at each end find neighbouring
 * fences. At each shared point, one knob is shown on the fence picked by knobPriority, and the
 * others are hidden. The same logic reruns from the remaining neighbours when a fence is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Block_Fence : Block
{
	[SerializeField]
	private int knobPriority;
	[SerializeField]
	private GizmoBox gizmoBoxLeft;
	[SerializeField]
	private GizmoBox gizmoBoxRight;
	public Transform knobLeft;
	public Transform knobRight;
	[SerializeField]
	private Collider currentFenceCollider;

	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		// On a loading host, the knob refresh is skipped entirely. Clients refresh only once the
		// world has been received.
		if (Raft_Network.IsHost && SaveAndLoad.IsGameLoading)
		{
			return;
		}
		if (Raft_Network.WorldHasBeenRecieved)
		{
			this.RefreshKnob(this.GetOverlappingFences(this.gizmoBoxLeft), this, this.gizmoBoxLeft.transform.position);
			this.RefreshKnob(this.GetOverlappingFences(this.gizmoBoxRight), this, this.gizmoBoxRight.transform.position);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.hasBeenPlaced && !GameManager.IsLeavingGame)
		{
			List<Block_Fence> list = this.GetOverlappingFences(this.gizmoBoxRight);
			if (list != null)
			{
				// The fence being destroyed may still be found by the overlap, so it is taken out
				// first. The first remaining neighbour then stands in as the new fence for the
				// refresh.
				list.Remove(this);
				if (list.Count > 0)
				{
					this.RefreshKnob(list, list[0], this.gizmoBoxRight.transform.position);
				}
			}
			list = this.GetOverlappingFences(this.gizmoBoxLeft);
			if (list != null)
			{
				list.Remove(this);
				if (list.Count > 0)
				{
					this.RefreshKnob(list, list[0], this.gizmoBoxLeft.transform.position);
				}
			}
		}
	}

	private List<Block_Fence> GetOverlappingFences(GizmoBox box)
	{
		IEnumerable<Collider> overlaps = box.GetOverlaps(false, LayerMasks.MASK_Block, 1f, QueryTriggerInteraction.UseGlobal);
		// Returns null rather than an empty list when no fence overlaps; every caller checks for
		// null. The fence component is read from the parent of the tagged collider.
		List<Block_Fence> list = null;
		foreach (Collider collider in overlaps)
		{
			if (collider != null && collider.CompareTag("BlockFence"))
			{
				Block_Fence component = collider.transform.parent.GetComponent<Block_Fence>();
				if (component != null)
				{
					if (list == null)
					{
						list = new List<Block_Fence>();
					}
					list.Add(component);
				}
			}
		}
		return list;
	}

	private void RefreshKnob(List<Block_Fence> otherFences, Block_Fence newFence, Vector3 knobPosition)
	{
		if (otherFences == null)
		{
			return;
		}
		Block_Fence block_Fence = null;
		foreach (Block_Fence block_Fence2 in otherFences)
		{
			block_Fence2.SetClosestKnobState(knobPosition, false);
			if (block_Fence2.ShouldBeKnobbed(newFence))
			{
				// Ties go to newFence. When several fences qualify, the last one in the list
				// decides the result.
				block_Fence = ((block_Fence2.knobPriority <= newFence.knobPriority) ? newFence : block_Fence2);
			}
		}
		if (block_Fence != null)
		{
			block_Fence.SetClosestKnobState(knobPosition, true);
		}
	}

	private void SetClosestKnobState(Vector3 position, bool state)
	{
		float num = Vector3.Distance(this.knobLeft.position, position);
		float num2 = Vector3.Distance(this.knobRight.position, position);
		// Equal distances choose the right knob.
		if (num < num2)
		{
			this.knobLeft.gameObject.SetActiveSafe(state);
			return;
		}
		this.knobRight.gameObject.SetActiveSafe(state);
	}

	private bool ShouldBeKnobbed(Block_Fence other)
	{
		if (other == null || other == this)
		{
			return false;
		}
		// The other fence's position is taken in this fence's local space, with z snapped to
		// multiples of 0.75. For example, z = 0.3 gives 0.4, which rounds to 0, so no knob is
		// needed. z = 0.8 gives about 1.07, which rounds to 1, giving 0.75, so a knob is needed.
		Vector3 vector = base.transform.InverseTransformPoint(other.transform.position);
		vector.z = Mathf.RoundToInt(vector.z / 0.75f) * 0.75f;
		return vector.z != 0f;
	}

	public override RGD Serialize_Save()
	{
		return new RGD_Block_Fence(RGDType.Block_Fence, this);
	}

	public override RGD_Block GetBlockCreationData()
	{
		return new RGD_Block_Fence(RGDType.Block_Fence, this);
	}
}
