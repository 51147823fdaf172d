/*
 * When selected, finds the first block prefab (index 0) of the held buildable item. If that prefab
 * carries a CookingTable_Recipe_UI, its recipe is shown on this item's own recipe display. A
 * missing item, prefab or component ends the call quietly.
 */
using UnityEngine;

public class CookingTableRecipeComponent : MonoBehaviour
{
    [SerializeField]
    private CookingTable_Recipe_UI recipeUI;

    private Network_Player playerNetwork;

    public void OnSelect()
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        Item_Base currentItemInHand = playerNetwork.PlayerItemManager.useItemController.GetCurrentItemInHand();
        if (currentItemInHand == null)
        {
            return;
        }

        Block blockPrefab = currentItemInHand.settings_buildable.GetBlockPrefab(0);
        if (blockPrefab == null)
        {
            return;
        }

        CookingTable_Recipe_UI component = blockPrefab.GetComponent<CookingTable_Recipe_UI>();
        if (component == null)
        {
            return;
        }

        recipeUI.ShowRecipe(component.Recipe);
    }
}
