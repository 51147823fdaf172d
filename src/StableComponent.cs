/*
 * Checks whether a block counts as stable by counting how many of its gizmo boxes overlap block
 * colliders, and compares that count to a required number that is normalized in the editor.
 */
using UnityEngine;

//This component is attached to a block, to indicate if a block can be placed or not
//Used for determining whether the block will float or sink when over the sea(block will turn red if not able to be placed)
public class StableComponent : MonoBehaviour {
	public bool requireAll;

	public int requiredHitCount = 1;
	public GizmoBox[] requiredGizmoColliders;

	/// <summary>
	/// Example with 3 boxes: a count of 5 becomes 3, and a count of 0 becomes 1. requireAll forces
	/// the count to 3, and an empty list forces it to 0. This runs only in the editor, so at
	/// runtime the serialized value is used.
	/// </summary>
	private void OnValidate() {
		if(requiredGizmoColliders == null || requiredGizmoColliders.Length == 0) {
			this.requiredHitCount = 0;
			return;
		}

		if(requireAll) {
			this.requiredHitCount = this.requiredGizmoColliders.Length;
		}

		if(this.requiredHitCount > requiredGizmoColliders.Length) {
			this.requiredHitCount = requiredGizmoColliders.Length;
		}

		if(this.requiredHitCount < 1) {
			this.requiredHitCount = 1;
		}
	}

	public bool IsStable() {
		// A count of 0, which is what an empty gizmo list produces, is stable without any overlap
		// test.
		if(requiredHitCount == 0) {
			return true;
		}

		int overlapCount = GetOverlapCount();

		if(this.requireAll) {
			return overlapCount == this.requiredGizmoColliders.Length;
		}

		return overlapCount >= this.requiredHitCount;
	}

	private int GetOverlapCount() {
		int num = 0;

		foreach(GizmoBox gizmoBox in requiredGizmoColliders) {
			if(gizmoBox.IsColliding(false, LayerMasks.MASK_Block, 0.99f)) {
				num++;
			}
		}

		return num;
	}
}
