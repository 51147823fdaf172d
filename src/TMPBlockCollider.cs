/*
 * Once the block is placed, deletes the colliders it needed only while being placed.
 */
using UnityEngine;

public class TMPBlockCollider: MonoBehaviour, IBlockPlaced {
    [SerializeField]
    public Collider[] collidersToRemove;

    private void RenameColliders() {
        if(this.collidersToRemove == null || this.collidersToRemove.Length == 0) {
            return;
        }

        int index = 0;

        for(int i = 0; i < this.collidersToRemove.Length; i++) {
            Collider collider = this.collidersToRemove[i];

            if(collider == null) {
                continue;
            }

            // Nulls are skipped without using up a number. Example: [a, null, c] is named 0 and 1.
            collider.name = "TMP BlockCollider " + index;

            index++;
        }
    }

    void IBlockPlaced.OnBlockPlacedInterface() {
        if(this.collidersToRemove != null && this.collidersToRemove.Length != 0) {
            foreach(Collider collider in this.collidersToRemove) {
                if(collider != null) {
                    // The whole GameObject holding each collider is destroyed, not only the
                    // collider component, so these colliders should sit on objects of their own.
                    Destroy(collider.gameObject);
                }
            }
        }
    }
}
