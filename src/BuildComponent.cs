/*
 * Turns the player's block creator on when this item is selected and off when it is deselected.
 * OnSelect resolves the player and block creator lazily. For the local player only, it then
 * activates the creator and sets it to build the held item's unique name. OnDeSelect hides the
 * ghost block and deactivates the creator, and needs playerNetwork already set by Start or
 * OnSelect.
 */
using UnityEngine;

public class BuildComponent : MonoBehaviour
{
    private BlockCreator blockCreator;

    private Network_Player playerNetwork;

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    public void OnSelect()
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        if (blockCreator == null)
        {
            blockCreator = playerNetwork.BlockCreator;
        }

        if (!playerNetwork.IsLocalPlayer)
        {
            return;
        }

        if (!blockCreator.gameObject.activeInHierarchy)
        {
            blockCreator.gameObject.SetActive(true);
        }

        Item_Base currentItemInHand = playerNetwork.PlayerItemManager.useItemController.GetCurrentItemInHand();
        blockCreator.SetBlockTypeToBuild(currentItemInHand.UniqueName);
    }

    public void OnDeSelect()
    {
        if (playerNetwork.IsLocalPlayer && blockCreator != null)
        {
            blockCreator.SetGhostBlockVisibility(false);
            blockCreator.gameObject.SetActive(false);
        }
    }
}
