/*
 * Keeps a rope model in step with the rocket pickup for GameObject spawns. After pickup the rope
 * mirrors the pickup's active state. On restore the rope is only hidden, and only while the pickup
 * is still inactive.
 */
using UnityEngine;

public class PickupItem_Networked_CaravanRocket : PickupItem_Networked_SeparateModel
{
    [SerializeField]
    GameObject ropeModel;

    public override void HandleOnPickedUp()
    {
        base.HandleOnPickedUp();

        bool state = this.gameObject != null && this.gameObject.activeSelf;

        if (spawnType == ObjectSpawnType.GameObject)
            ropeModel.SetActiveSafe(state);
    }

    public override void OnRestored()
    {
        base.OnRestored();

        if (spawnType == ObjectSpawnType.GameObject)
        {
            if (!gameObject.activeSelf)
                ropeModel.SetActiveSafe(false);
        }
    }
}
