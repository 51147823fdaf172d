/*
 * Manages a model kept apart from the pickup object. A Prefab pickup destroys the model along with
 * itself, while a GameObject pickup shows or hides the model to match its own active state after
 * pickup and on restore. Other spawn types leave the model untouched.
 */
using UnityEngine;

/// <summary>
/// If one real model is used as the visualization for pickups, use this script
/// to manage the model state
/// </summary>
public class PickupItem_Networked_SeparateModel : PickupItem_Networked
{
    [SerializeField]
    GameObject separateModel;

    public override void HandleOnPickedUp()
    {
        base.HandleOnPickedUp();

        // Read after the base call, so for GameObject spawns it is already false once the base has
        // deactivated the object.
        bool state = this.gameObject != null && this.gameObject.activeSelf;
        switch (spawnType)
        {
            case ObjectSpawnType.Prefab:
                {
                    Destroy(separateModel);
                }
                break;

            case ObjectSpawnType.GameObject:
                {
                    separateModel.SetActiveSafe(state);
                }
                break;
        }
    }

    public override void OnRestored()
    {
        base.OnRestored();

        switch (spawnType)
        {
            case ObjectSpawnType.GameObject:
                {
                    separateModel.SetActiveSafe(gameObject.activeSelf);
                }
                break;
        }
    }
}
